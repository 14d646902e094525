using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot tile in the slots list.
/// </summary>
public class PreviewImageScript : MonoBehaviour
{
	//Assotiate ref
	public MenuControllerScript Delegate;

	//Slot properties
	public Button IconButton;
	public Image IconImage;
	public Image LockImage;

	public Image CreditsImage = null;


	public Text SlotName;
	public SlotStoreFileMibevel SlotInfo;

	#region Interface callbacks

	//Called by the click on the buton
	public void IconPressed()
	{
		// Delegate must be set; OnSlotClick only plays the click sound.
		Delegate.OnSlotClick(this,SlotInfo);
	}

	#endregion

	#region Downloaded asset package control

	
	public void SetVisibleControls()
	{
	}

	#endregion
}
