/*
 * Drives the "shake" bool on an Animator: GameManager.BombHit turns it on through ShakeCamera, and
 * StopShaking turns it off.
 */
using UnityEngine;

namespace fruit_dagger
{
    public class CameraShake : MonoBehaviour
    {
        Animator anim;
        // Start is called before the first frame update
        void Start()
        {
            anim = GetComponent<Animator>();
        }

        public void ShakeCamera()
        {
            anim.SetBool("shake", true);
        }

        public void StopShaking()
        {
            anim.SetBool("shake", false);
        }
    }
}
