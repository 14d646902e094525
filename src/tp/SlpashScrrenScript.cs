/*
 * Waits until TestSocketIO reports an open socket, then loads the "Home_screen_tp" scene, and
 * Escape quits at any time. WaitUntil polls every frame with no timeout, so the splash screen
 * stays until the socket opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace tp
{
    public class SlpashScrrenScript : MonoBehaviour
    {
        #region UPDATE_METHODS
        void Start()
        {
            StartCoroutine(ChangeScene());
        }
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
        #endregion

        #region COROUTINES

        IEnumerator ChangeScene()
        {
            yield return new WaitUntil(() => TestSocketIO.Instance.IsSocketOpen);
            SceneManager.LoadScene("Home_screen_tp");
        }
        #endregion
    }
}
