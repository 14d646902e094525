/*
 * Walks a player through identity verification for an Aadhaar or PAN card and sends the result to
 * the backend. Each time the object is enabled, Init clears the entered values and opens the
 * ID-number popup for the ID type chosen elsewhere. From there the flow goes: ID number, then
 * name, then a choice of camera or gallery, then the card images, then a preview. Each confirmed
 * image is stored as a Base64 PNG in a single AddKycData object. OnSubmitDetails serialises that
 * object to JSON and posts it, and OnServerResponseFound shows the reply and closes the panel.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Ludo2
{
    public class KYCVerification : MonoBehaviour
    {
        /// <summary>
        /// OnSelectID casts a plain int to this enum, so 0 selects Aadhaar and 1 selects PAN.
        /// </summary>
        public enum IDType
        {
            Aadhaar = 0,
            PAN
        }

        /// <summary>
        /// Each value is also the index of its panel in screens, so SelectID is 0 and Preview is 4.
        /// </summary>
        private enum KYCScreen
        {
            SelectID = 0,
            FieldPopup,
            CaptureType,
            CaptureScreen,
            Preview
        }

        public IDType idType = IDType.Aadhaar;

        /// <summary>
        /// The panels must be assigned in the same order as KYCScreen, because ShowScreen picks a
        /// panel by casting the enum to an index.
        /// </summary>
        public GameObject[] screens;

        [Header("Field Popup...")]
        public Text fieldHeading;

        public InputField fieldInput;
        /// <summary>
        /// The field popup is used twice: first for the ID number (false), then for the holder's
        /// name (true).
        /// </summary>
        public bool isEnteringName = false;

        [Header("Capture Screen...")]
        public Text captureHeading;

        public Text captureBtText;
        public RawImage capturedImage;
        public GameObject hideCapture;
        public Button continueButton;

        [Header("Preview Screen...")]
        public Text previewIDNumber;

        public Text previewIDName;
        public Text previewIDLabel;
        public Text photoLabelText;
        public RawImage front;
        public RawImage back;

        public Image img;

        private string idNumber = "";
        private string idName = "";
        private string imageName = "";

        public bool useCamera = false;

        /// <summary>
        /// Counts confirmed Aadhaar images: 0 means the front is next, 1 means the back is next,
        /// and 2 moves the flow on to the preview.
        /// </summary>
        [SerializeField]
        private int adharImgIndex = 0;

        [SerializeField]
        private int fieldEnterIndex = 0;


        /// <summary>
        /// Filled either by the camera right away or by the gallery callback later, and read when
        /// Continue encodes the image and when the preview is shown.
        /// </summary>
        private Texture2D adharFrontTex = null, adharBackTex = null , panTex = null;

        private AddKycData updateKYCData;

        private PlayerPersonalDetails playerPersonalDetails;


        /// <summary>
        /// These keys go into imageName before a gallery load, so OnImageLoadedFromGallary knows
        /// which texture slot to fill.
        /// </summary>
        private const string ADHAR_FRONT = "aadhaar_front";
        private const string ADHAR_BACK = "aadhaar_back";
        private const string PAN_FRONT = "pan_front";

        public static KYCVerification instance;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
        }

        private void OnEnable()
        {
            // Player details are fetched on every enable, so the mobile number matches the current
            // player each time the panel opens.
            playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
            Init();
        }

        /// <summary>
        /// Resets the typed values and the Aadhaar image step so the flow restarts. The textures
        /// and imageName are not cleared here and are overwritten as new images arrive.
        /// </summary>
        private void Init()
        {
            idNumber = "";
            idName = "";
            adharImgIndex = 0;
            isEnteringName = false;
            // This opens the field popup in number-entry mode, because isEnteringName was just set
            // to false.
            OnSelectID(GlobalGameManager.instance.selectId);

            // A new payload is created on every enable, so image data from an earlier session is
            // never sent again.
            updateKYCData = new AddKycData();
            updateKYCData.userId = GlobalGameManager.instance.GetPlayerPersonalDetails().userId??"";
            updateKYCData.mobile = playerPersonalDetails.mobileNo;
            
        }

        /// <summary>
        /// Activates only the panel for the given screen, then runs that screen's setup.
        /// </summary>
        private void ShowScreen(KYCScreen type)
        {
            for (int i = 0; i < screens.Length; i++)
            {
                screens[i].SetActive(i == (int)type ? true : false);
            }

            // The camera is stopped whenever another screen is shown. Moving from the capture
            // screen back to itself, as for the Aadhaar back side, leaves it running.
            if (type != KYCScreen.CaptureScreen)
            {
                if(WebCamera.instance != null)
                    WebCamera.instance.StopCamera();
            }

            switch (type)
            {
                case KYCScreen.SelectID:
                    break;
                case KYCScreen.FieldPopup:
                    InitFieldPopup(idType);
                    break;
                case KYCScreen.CaptureType:
                    // The panel needs a direct child named "Heading" that has a Text component.
                    screens[(int)type].transform.Find("Heading").GetComponent<Text>().text = "Choose how to submit your " + idType.ToString() + " card";
                    break;
                case KYCScreen.CaptureScreen:
                    InitCaptureScreen(idType);
                    break;
                case KYCScreen.Preview:
                    InitPreviewScreen(idType);
                    break;
            }
        }

       

        /// <summary>
        /// The popup is cleared and relabelled on every entry, so the ID number never carries over
        /// into the name field.
        /// </summary>
        private void InitFieldPopup(IDType type)
        {
            fieldInput.text = "";
            if (isEnteringName)
            {
                fieldHeading.text = type == IDType.Aadhaar ? "Please enter your name as shown on your Aadhaar Card" : "Please enter your name as shown on your PAN Card";
                fieldInput.contentType = InputField.ContentType.Standard;
                fieldInput.placeholder.GetComponent<Text>().text = "Enter Name";
            }
            else
            {
                fieldHeading.text = type == IDType.Aadhaar ? "Please Enter Your 12 Digit Aadhaar Number" : "Please Enter Your PAN Number";
                // Aadhaar input is limited to whole numbers. PAN input allows letters and digits.
                fieldInput.contentType = type == IDType.Aadhaar ? InputField.ContentType.IntegerNumber : InputField.ContentType.Alphanumeric;
                fieldInput.placeholder.GetComponent<Text>().text = "Enter ID Number";
            }
        }

        private void InitCaptureScreen(IDType type)
        {
            capturedImage.texture = null;
            hideCapture.SetActive(true);
            continueButton.interactable = false;
            if (useCamera)
            {
                captureBtText.text = "Capture New Image";
                // The camera starts only for the first image. For the Aadhaar back side it is
                // still running from the front capture.
                if (adharImgIndex == 0)
                {
                    WebCamera.instance.StartCamera();
                }
            }
            else
            {
                captureBtText.text = "Upload New Image";
                // In gallery mode the live camera preview object is hidden.
                screens[(int)KYCScreen.CaptureScreen].transform.Find("Camera/Preview").gameObject.SetActive(false);
            }

            switch (type)
            {
                case IDType.Aadhaar:
                    // For example, useCamera false with adharImgIndex 1 gives "Upload back side of
                    // your Aadhaar Card".
                    captureHeading.text = (useCamera ? "Capture " : "Upload ") + (adharImgIndex == 0 ? "front " : "back ") + "side of your Aadhaar Card";
                    break;
                case IDType.PAN:
                    captureHeading.text = (useCamera ? "Capture " : "Upload ") + "front side of your PAN Card";
                    break;
            }
        }

        private void InitPreviewScreen(IDType type)
        {
            previewIDNumber.text = idNumber;
            previewIDName.text = idName;
            previewIDLabel.text = (type == IDType.Aadhaar ? "Aadhaar No. :-" : "PAN No. :-");
            photoLabelText.text = type == IDType.Aadhaar ? "Aadhaar Front :-" : "PAN Frontl";

            // Only Aadhaar has a back image, so the back photo slot is shown for Aadhaar alone.
            screens[(int)KYCScreen.Preview].transform.Find("Photos/Back").gameObject.SetActive(type == IDType.Aadhaar);
            if (type == IDType.Aadhaar)
            {
                front.texture = adharFrontTex;
                back.texture = adharBackTex;
            }
            else
            {
                front.texture = panTex;
            }
        }

        /// <summary>
        /// Also used as a UI callback. The default argument 0 selects Aadhaar.
        /// </summary>
        public void OnSelectID(int id = 0)
        {
            idType = (IDType)id;
            ShowScreen(KYCScreen.FieldPopup);
        }

        public void OnFieldSubmit()
        {
            //Validate the input
            bool isValid = false;
            // A name only has to be non-empty. ID numbers must pass the format check in Utility
            // for the chosen card type.
            if (isEnteringName)
            {
                isValid = fieldInput.text.Length > 0;
            }
            else
            {
                isValid = idType == IDType.Aadhaar ? Utility.IsValidAdharNo(fieldInput.text) : Utility.IsValidPanNo(fieldInput.text);
            }


            if (!isValid)
            {
                if (isEnteringName)
                {
                    MainMenuController.instance.ShowMessage("Please enter valid name.");
                }else
                {
                    MainMenuController.instance.ShowMessage("Please enter valid " + idType.ToString() + " number.");
                }
                
                return;
            }

            //Store the ID number
            if (isEnteringName)
            {
                idName = fieldInput.text;
                //Move to the next screen
                ShowScreen(KYCScreen.CaptureType);
            }
            else
            {
                idNumber = fieldInput.text;
                // After a valid number, the same popup reopens in name mode. A valid name then
                // moves on to choosing the capture method.
                isEnteringName = true;
                ShowScreen(KYCScreen.FieldPopup);
            } 
                
        }
        public void OnSelectCaptureType(bool isCamera)
        {
            useCamera = isCamera;
            ShowScreen(KYCScreen.CaptureScreen);
        }

        /// <summary>
        /// A camera capture fills the texture at once. A gallery load only starts a request, and
        /// the texture arrives later in OnImageLoadedFromGallary.
        /// </summary>
        public void OnClickOnCapture()
        {
            
            Texture2D tex = null;
            switch (idType)
            {
                case IDType.Aadhaar:
                    if (adharImgIndex == 0)
                    {
                        if (useCamera)
                        {
                            WebCamera.instance.TakePic(out adharFrontTex);
                            tex = adharFrontTex;
                        }
                        else
                        {
                            LoadImageFromGallery(ADHAR_FRONT);
                        }

                    }
                    else
                    {
                        if (useCamera)
                        {
                            WebCamera.instance.TakePic(out adharBackTex);
                            tex = adharBackTex;
                        }
                        else
                        {
                            LoadImageFromGallery(ADHAR_BACK);
                        }
                    }
                    break;
                case IDType.PAN:
                    if (useCamera)
                    {
                        WebCamera.instance.TakePic(out panTex);
                        tex = panTex;
                    }
                    else
                    {
                        LoadImageFromGallery(PAN_FRONT);
                    }
                    break;
            }
            // The preview and Continue button are enabled here only for the camera. The gallery
            // callback enables them itself when the image arrives.
            if (useCamera)
            {
                capturedImage.texture = tex;
                continueButton.interactable = true;
                hideCapture.SetActive(false);
            }
        }

        /// <summary>
        /// Encodes the current image as a Base64 PNG in the payload, then moves to the next step.
        /// </summary>
        public void OnClickOnContinue()
        {
            switch (idType)
            {
                case IDType.Aadhaar:
                    if (adharImgIndex == 0)
                    {
                        updateKYCData.aadharFrontImg = System.Convert.ToBase64String(adharFrontTex.EncodeToPNG());
                    }
                    else
                    {
                        updateKYCData.aadharBackImg = System.Convert.ToBase64String(adharBackTex.EncodeToPNG());
                    }

                    // Tracing Aadhaar: the front sets the index to 1 and reopens the capture
                    // screen for the back. The back sets it to 2, which is greater than 1, so the
                    // preview opens.
                    adharImgIndex++;

                    if (adharImgIndex > 1)
                    {
                        ShowScreen(KYCScreen.Preview);
                    }
                    else
                    {
                        ShowScreen(KYCScreen.CaptureScreen);
                    }
                    Debug.LogError(adharImgIndex);
                    break;

                case IDType.PAN:
                    updateKYCData.panImg = System.Convert.ToBase64String(panTex.EncodeToPNG());
                    ShowScreen(KYCScreen.Preview);
                    break;
            }
        }


        /// <summary>
        /// The number and name are copied into whichever pair of fields matches idType. The other
        /// card's fields keep their defaults.
        /// </summary>
        public void OnSubmitDetails()
        {
            //Send the data to the backend
            if (idType == IDType.Aadhaar)
            {
                updateKYCData.aadharUserName = idName;
                updateKYCData.aadharNo = idNumber;
            }
            else
            {
                updateKYCData.panUserName = idName;
                updateKYCData.panNo = idNumber;
            }

            string jsonData = JsonMapper.ToJson(updateKYCData);

            // The loading screen stays up until OnServerResponseFound removes it on every reply
            // path.
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING);

            Debug.Log(GameConstants.GAME_URLS[(int)RequestType.SetKycDetails]);

            // The reply comes back asynchronously through OnServerResponseFound.
            WebServices.instance.SendRequest(RequestType.SetKycDetails, jsonData, true, true, OnServerResponseFound);

        }

        public void OnClickOnClose()
        {
            //hide landscape kyc screen
            KYCScreenScript.instance.showEditAadharPanScreen(false);
        }

        //------------------------------- Serer response ------------------------------
        public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
        {
            // A non-empty error message takes priority over the response body. The loading screen
            // is removed whether or not the error is shown.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                if (isShowErrorMessage)
                {
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Server response not found.";
                    }
                    MainMenuController.instance.ShowMessage(errorMessage);
                }
                MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
            }
            else
            {
                // An empty body without an error is treated as a failure and stops here.
                if (string.IsNullOrEmpty(serverResponse))
                {
                    MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
                    MainMenuController.instance.ShowMessage("Server response not found.");
                    return;
                }
                else
                {
                    switch (requestCode)
                    {
                        case RequestType.SetKycDetails:
                            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
                            // The reply is expected to be JSON with a "message" field. Dismissing
                            // that message closes the KYC panel.
                            JsonData jsonRes = JsonMapper.ToObject(serverResponse);
                            MainMenuController.instance.ShowMessage(jsonRes["message"].ToString(),(() => {
                                OnClickOnClose(); }));
                            break;
                        default:
                            Debug.LogError("Unhandled Server response " + requestCode);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called when a gallery image has loaded. imageName, set by LoadImageFromGallery, decides
        /// which texture slot the image's texture fills.
        /// </summary>
        public void OnImageLoadedFromGallary(Sprite loadedImage)
        {

            //update the UI
            Sprite sprite = loadedImage;
            
            Debug.LogError("imageName = " + imageName);

            capturedImage.texture = sprite.texture;

            switch (imageName)
            {
                case ADHAR_FRONT:
                    adharFrontTex = sprite.texture;
                    break;
                case ADHAR_BACK:
                    adharBackTex = sprite.texture;
                    break;
                case PAN_FRONT:
                    panTex = sprite.texture;
                    break;
                default:
                    Debug.LogError("Un hnadled image name   --->  " + imageName);
                    break;
            }
            continueButton.interactable = true;
            hideCapture.SetActive(false);
        }

        private void LoadImageFromGallery(string name)
        {
            // imageName is stored before the load starts, because the callback receives only the
            // sprite and not the key.
            imageName = name;
            NativeFunctionalityIntegration.SharedInstance.LoadImageFromGallary((downloadedSprite) =>
            {
                OnImageLoadedFromGallary(downloadedSprite);
            }, name);
        }
    }
}
