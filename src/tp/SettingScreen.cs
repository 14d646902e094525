/*
 * Mirrors three int flags in MusicManager (1 means on) into toggles at Start, and each On… handler
 * inverts one flag together with its toggle. A separate path, OnClickOnSettings, flips one entry
 * of the SettingsData taken from GlobalGameManager, stores it back, and drives background music
 * for index 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tp
{
    public class SettingScreen : MonoBehaviour
    {
        private SettingsData settingData;
        public GameObject settingWin;

        public Toggle tmusic;
        public Toggle tsound;
        public Toggle tvibration;
        void Start()
        {
            // settingData is fetched only here, so OnClickOnSettings depends on Start having run
            // first.
            settingData = GlobalGameManager.instance.GetSettingsData();

            // Only the off case is set for music. When IsMusic is 1, the toggle keeps its state
            // from the scene, whereas sound and vibration are set both ways.
            if(MusicManager.Instance.IsMusic != 1)
            {
                tmusic.isOn = false;
            }
            if (MusicManager.Instance.IsSound == 1)
            {
                tsound.isOn = true;
            }
            else
            {
                tsound.isOn = false;
            }


            if (MusicManager.Instance.IsVibration == 1)
            {
               tvibration.isOn = true;
            }
            else
            {
                tvibration.isOn = false;
            }
        }
  
        /// <summary>
        /// A click whose selected UI object is named "back_btn" changes nothing. An object must be
        /// selected in the EventSystem, because its name is read first. settingsIndex must lie
        /// inside the settings array.
        /// </summary>
        public void OnClickOnSettings(int settingsIndex)
        {
            Debug.Log(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name + "setting index " + settingsIndex);
            if ("back_btn".Equals(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name))
            {
                return;
            }
            settingData.settings[settingsIndex] = !settingData.settings[settingsIndex];
            GlobalGameManager.instance.SetSettingsData(settingData);
            if (settingsIndex == 0)
            {
                SoundManager.instance.ToggleBgMusic(settingData.settings[settingsIndex]);
            }
            SoundManager.instance.PlayClickSound();
        }

        /// <summary>
        /// The direction comes from the stored flag, not from the toggle, so the toggle is brought
        /// into line with the flag. The same pattern applies to vibration and music below.
        /// </summary>
        public void OntSound()
        {
            if (MusicManager.Instance.IsSound == 1)
            {
                tsound.isOn = false;
                MusicManager.Instance.IsSound = 0;
            }
            else
            {
                tsound.isOn = true;
                MusicManager.Instance.IsSound = 1;
            }
        }

        public void OntVibration()
        {
            if (MusicManager.Instance.IsVibration == 1)
            {
                tvibration.isOn = false;
                MusicManager.Instance.IsVibration = 0;
            }
            else
            {
                tvibration.isOn = true;
                MusicManager.Instance.IsVibration= 1;
            }
        }

        public void OntMusic()
        {
            print(MusicManager.Instance.IsMusic);
            if (MusicManager.Instance.IsMusic == 1)
            {
                tmusic.isOn = false;
                MusicManager.Instance.IsMusic= 0;
            }
            else
            {
                tmusic.isOn = true;
                MusicManager.Instance.IsMusic= 1;
            }
        }
        /// <summary>
        /// The privacy and support buttons open the same address in the in-app browser.
        /// </summary>
        public void privacyBTN()
        {
            InAppBrowser.OpenURL("http://cardgame.example/");
        }
        public void supportBTN()
        {
            InAppBrowser.OpenURL("http://cardgame.example/");
        }
        public void closeBtn()
        {
            settingWin.SetActive(false);
        }
    }
}
