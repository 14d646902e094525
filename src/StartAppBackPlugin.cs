using UnityEngine;
using StartApp;

public class StartAppBackPlugin : MonoBehaviour
{
    /// <summary>
    /// The ad is loaded once, when this object starts.
    /// </summary>
    void Start()
    {
        StartAppWrapper.loadAd();
    }
    
    void Update()
    {
        // Unity reports the Android Back key as Escape.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // If the Back message is not consumed do exit action...
            if (!StartAppWrapper.onBackPressed(gameObject.name))
            {
                exit();
            }
          }
    }
    
    void exit()
    {
        // This has no effect when running in the Editor.
        Application.Quit();
    }

}
