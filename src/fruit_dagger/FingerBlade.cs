/*
 * Blade collider used for mouse cutting. While the left button is held and no sound is playing, it
 * plays a random slash sound. It cuts any DrageListner it touches for player 1 or player 2.
 */
using UnityEngine;

namespace fruit_dagger
{
    public class FingerBlade : MonoBehaviour
    {

        AudioSource AS;
        DrageListner DL;
        public bool IsPlayer2;
        public AudioClip[] BladeSounds;

        void Start()
        {
            AS = GetComponent<AudioSource>();
        }
        void Update()
        {
            if (Input.GetMouseButton(0))
            {

                if (!AS.isPlaying)
                {
                    // The integer overload of Random.Range excludes its upper bound, so any clip
                    // index from 0 to Length-1 can be picked.
                    AS.PlayOneShot(BladeSounds[Random.Range(0, BladeSounds.Length)]);
                }
            }
        }

        void OnTriggerEnter(Collider coll)
        {
            DL = coll.GetComponent<DrageListner>();
            if (DL)
            {
                if (!IsPlayer2)
                {
                    DL.Cut(1);
                }
                else
                {
                    DL.Cut(2);
                }
            }
        }
    }
}
