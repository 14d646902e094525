/*
 * An on/off switch that keeps its state in PlayerPrefs under "is_BG_Music_On" and slides an
 * indicator with DOTween. A pointer press calls Toggle with the inverse state. When the value
 * really changes, Toggle writes the preference, tweens the indicator to onx or offx, and raises
 * valChange.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace tp
{
    public class ToggleSwitch : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private RectTransform toogleIndicator;
        [SerializeField] private Image background;
        [SerializeField] private Color onColor;
        [SerializeField] private Color offColor;

        /// <summary>
        /// Duration in seconds of each indicator slide.
        /// </summary>
        [SerializeField] private float tweenTime = 0.25f;

        public float offx;
        public float onx;

        [SerializeField] private bool _isOn = false;

        public bool isOn
        {
            set
            {
                _isOn = value;
            }
            get
            {
                return _isOn;
            }
        }

        public event ValueChanged valChange;

        public delegate void ValueChanged(bool value);

        void Start()
        {
            // The off position is the indicator's starting x in the layout, and the on position is
            // fixed at 25.
            offx = toogleIndicator.anchoredPosition.x;
            onx = 25;
            MoveIndicator(isOn);
        }

        /// <summary>
        /// isOn is assigned before Toggle is called with the same value, so Toggle finds no change
        /// and does nothing. The loaded value shows on the indicator only through Start's
        /// MoveIndicator or a later press. A stored value other than 0 or 1 leaves isOn as
        /// serialized.
        /// </summary>
        private void OnEnable()
        {
            if (PlayerPrefs.GetInt("is_BG_Music_On") == 1)
            {
                isOn = true;
                Toggle(isOn, true);
            }
            else if(PlayerPrefs.GetInt("is_BG_Music_On") == 0)
            {
              isOn = false;
                Toggle(isOn, true);
            }
        }

        private void Toggle(bool val, bool playSFX = true)
        {
            if (val != isOn)
            {
                _isOn = val;
                ToggleColor(isOn);
                MoveIndicator(isOn);
                if (valChange != null)
                {
                    valChange(isOn);
                }
            }
        }

        /// <summary>
        /// Despite its name, this only writes the preference, as 1 or 0. It must run before
        /// MoveIndicator, which reads the preference back.
        /// </summary>
        public void ToggleColor(bool value)
        {
            if (value == true)
            {
                PlayerPrefs.SetInt("is_BG_Music_On", 1);
            }
            else
            {
                PlayerPrefs.SetInt("is_BG_Music_On", 0);
            }
        }

        public void MoveIndicator(bool value)
        {
            // Both conditions must hold to reach onx. Example: switching on writes 1 first, so
            // true and 1 move the indicator to 25.
            if (value == true && PlayerPrefs.GetInt("is_BG_Music_On") == 1)
            {
                toogleIndicator.DOAnchorPosX(onx, tweenTime);
            }
            else
            {
                toogleIndicator.DOAnchorPosX(offx, tweenTime);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Toggle(!isOn);
        }
    }
}
