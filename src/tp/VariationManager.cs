using UnityEngine;

namespace tp
{
    /// <summary>
    /// The variation table's choice window (VariationCanvas), shown while the countdown runs
    /// </summary>
    public class VariationManager : MonoBehaviour
    {
        public static VariationManager Instance;

        public GameObject VariationCanvas;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Called as the countdown starts, to clear the last round's choice; no choice is kept
        /// here that the code reads, so there is nothing to clear
        /// </summary>
        public void ResetData()
        {
        }
    }
}
