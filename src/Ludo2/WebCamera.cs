using UnityEngine;
using UnityEngine.UI;

namespace Ludo2
{
    /// <summary>
    /// Shows a WebCamTexture in rawimage and copies single frames from it. The static instance is
    /// set in Start and cleared on destroy.
    /// </summary>
    public class WebCamera : MonoBehaviour
    {
        public RawImage rawimage; //Reference for our Raw Image 
        WebCamTexture webcamTexture; //Image that will show as the Webcam
        public int CameraIndex = 0; //Which camera will be renebdered
        public static WebCamera instance;

        void OnDestroy()
        {
            StopCamera();
            instance = null;
            rawimage = null;
            webcamTexture = null;
        }
        void Start()
        {
            instance = this;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.L))
            {
                webcamTexture.Stop();
            }
        }

        //Start Web Camera
        public void StartCamera()
        {
            WebCamDevice[] devices = WebCamTexture.devices; //List of camera devices

            // With no devices nothing starts, and webcamTexture keeps its previous value.
            if (devices.Length == 0) //If there are no devices, return
            {
                return;
            }

            // CameraIndex must be within the device list.
            string cameraName = devices[CameraIndex].name; //Name of the chosen camera
            webcamTexture = new WebCamTexture(cameraName);  //Create Camera Texture
            rawimage.texture = webcamTexture; //Apply texture to the UI element
            rawimage.material.mainTexture = webcamTexture; //Apply texture to the material
            webcamTexture.Play(); //Start playing the camera
        }

        //Switch Web Camera
        public void ToggleCamera()
        {
            WebCamDevice[] devices = WebCamTexture.devices; //List of all connected devices
            if (devices.Length == 0) //If theres no camera, return
            {
                return;
            }

            // Cycles through devices, wrapping to 0 after the last one.
            CameraIndex += 1; //increment the camera index
            if (CameraIndex > devices.Length - 1) //If camera index is out of the array 
            {
                CameraIndex = 0; //returned to 0
            }

            // The old texture is stopped before a new one replaces it.
            StopCamera(); //stop the camera that is currently playing
            string cameraName = devices[CameraIndex].name; //set camera name to current index camera
            webcamTexture = new WebCamTexture(cameraName); //make our webcam texture
            rawimage.texture = webcamTexture; //set our texture
            rawimage.material.mainTexture = webcamTexture; // apply the material for the texture
            webcamTexture.Play(); //start play our web cam to work
        }
        public void TakePic(out Texture2D tex)
        {
            SaveImage(out tex);
        }
        public void StopCamera()
        {
            if (webcamTexture != null)
            {
                webcamTexture.Stop();
            }
        }
        /// <summary>
        /// Copies the current webcam frame. The size comes from rawimage.texture, which must be the
        /// webcam texture for the pixel count to match GetPixels. A null rawimage yields a null
        /// texture.
        /// </summary>
        void SaveImage(out Texture2D tex)
        {
            if (rawimage == null)
            {
                tex = null;
                return;
            }
            //Create a Texture2D with the size of the rendered image on the screen
            Texture2D texture = new Texture2D(rawimage.texture.width, rawimage.texture.height, TextureFormat.ARGB32, false);

            //Save the image to the Texture2D
            texture.SetPixels(webcamTexture.GetPixels());
            texture.Apply();
            tex = texture;
        }
    }

}
