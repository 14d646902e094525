/*
 * Trigger below the play area that destroys every object falling into it. A fruit that is not a
 * bomb counts as dropped for player 1 or player 2 in GameManager.
 */
using UnityEngine;

namespace fruit_dagger
{
    public class Floor : MonoBehaviour
    {
        public bool IsPlayer2;
        void Start()
        {

        }
        void Update()
        {

        }
        void OnTriggerEnter(Collider coll)
        {
            // Relies on every entering collider carrying a DrageListner, since IsBomb is read from
            // it directly.
            if (!coll.GetComponent<DrageListner>().IsBomb)
            {
                if (!IsPlayer2)
                {
                    GameManager.instance.FruitDroped();
                }
                else
                {
                    GameManager.instance.FruitDropedp2();
                }
            }
            Destroy(coll.gameObject);
        }
    }
}
