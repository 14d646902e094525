using UnityEngine;

/// <summary>
/// The lobby's debug panel; it keeps the menu it belongs to.
/// </summary>
public class DebugControllerScript : MonoBehaviour
{
	[HideInInspector]
	public MenuControllerScript MenuController;

	public void DebugControllerInit(MenuControllerScript Delegate)
	{
		MenuController = Delegate;
	}
}
