using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Compares the app's version with the minimum versions the server gave: below the required one
/// the update-required panel shows, below the recommended one the update-recommended panel.
/// </summary>
public class UpdateControllerScript : MonoBehaviour
{
	[HideInInspector]
	public MenuControllerScript MenuController;

	public GameObject UpdateRequiredPanel = null;
	public Text UpdateRequiredText = null;
	public GameObject UpdateRecommendedPanel = null;
	public Text UpdateRecommendedText = null;

	public void InitUpdateController(MenuControllerScript Delegate)
	{
		MenuController = Delegate;
	}

	public void CheckVersion()
	{
		bool IsRequired = CompareVersions(Application.version, UserManager.Instance.RequiredMinVersion) < 0;
		bool IsRecommended = !IsRequired && CompareVersions(Application.version, UserManager.Instance.RecommendedMinVersion) < 0;

		UpdateRequiredPanel.SetActive(IsRequired);
		UpdateRecommendedPanel.SetActive(IsRecommended);
		if (IsRequired)
			UpdateRequiredText.text = UserManager.Instance.UpdateRequiredText;
		if (IsRecommended)
			UpdateRecommendedText.text = UserManager.Instance.UpdateRecommendedText;
	}

	/// <summary>
	/// Compares dotted versions part by part as numbers: "1.10" is above "1.9", "1.0" equals "1".
	/// </summary>
	private int CompareVersions(string _Version, string _MinVersion)
	{
		string[] Parts = (_Version ?? "0").Split('.');
		string[] MinParts = (_MinVersion ?? "0").Split('.');
		for (int i = 0; i < Math.Max(Parts.Length, MinParts.Length); i++)
		{
			int Part = 0, MinPart = 0;
			if (i < Parts.Length) int.TryParse(Parts[i], out Part);
			if (i < MinParts.Length) int.TryParse(MinParts[i], out MinPart);
			if (Part != MinPart)
				return Part.CompareTo(MinPart);
		}
		return 0;
	}
}
