/*
 * Makes the object's Rigidbody2D kinematic on Start, then destroys the object 1.8 seconds later,
 * but only if it is still active at that moment.
 */
using UnityEngine;

namespace tp
{
    public class SelfDestroy : MonoBehaviour
    {
        Rigidbody2D rb;
        void Start()
        {
            rb = GetComponent<Rigidbody2D>();
            rb.isKinematic = true;
            Invoke("Self_Destroy", 1.8f);
        }
        public void Self_Destroy()
        {
            if(gameObject.active == true)
            {
                Destroy(gameObject);
            }
        }
    }
}
