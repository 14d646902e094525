/*
 * Breaks a cut fruit apart. Its first two children get random spins and equal but opposite pushes
 * along force. An optional particle effect is kept for 2 seconds, and the whole object is removed
 * after 3 seconds.
 */
using UnityEngine;

namespace fruit_dagger
{
    public class BrokenFruit : MonoBehaviour
    {
        public GameObject ParticleFX;

        Rigidbody Slice_1;
        Rigidbody Slice_2;

        public Vector3 force;

        void Start()
        {
            Slice_1 = transform.GetChild(0).GetComponent<Rigidbody>();
            Slice_2 = transform.GetChild(1).GetComponent<Rigidbody>();
            // The integer overload of Random.Range excludes its upper bound, so the x spin here is
            // drawn from -300 to 199.
            Slice_1.AddTorque(new Vector3(Random.Range(-300, 200), Random.Range(-200, 200), Random.Range(-200, 300)));
            Slice_1.AddForce(force);


            Slice_2.AddTorque(new Vector3(Random.Range(-300, 300), Random.Range(-200, 300), Random.Range(-300, 200)));
            Slice_2.AddForce(-force);

            if (ParticleFX)
            {
                Destroy(Instantiate(ParticleFX, transform.position, transform.rotation), 2);
            }

            Destroy(gameObject, 3);
        }
    }
}
