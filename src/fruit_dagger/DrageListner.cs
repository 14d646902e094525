/*
 * Marks an object as a cuttable fruit or a bomb. CutterFinger or FingerBlade calls Cut with a
 * player number. Cut spawns BrokenObject, reports a smash or a bomb hit for that player to
 * GameManager, and destroys the object.
 */
using UnityEngine;

namespace fruit_dagger
{
    public class DrageListner : MonoBehaviour
    {
        public bool IsBomb;
        MeshCollider MeshCol;
        public GameObject BrokenObject;

        bool broken;

        void Start()
        {
            // Non-bombs copy their rendered mesh into their MeshCollider, so cuts are detected on
            // the fruit's actual shape.
            if (!IsBomb)
            {
                MeshCol = GetComponent<MeshCollider>();
                MeshCol.sharedMesh = GetComponentInChildren<MeshFilter>().mesh;
            }
        }
        void Update()
        {

        }

        public void Cut(int player)
        {
            // Destroy only takes effect at the end of the frame, so broken stops a second Cut in
            // the same frame from scoring again.
            if (!broken && !IsBomb)
            {
                broken = true;
                Instantiate(BrokenObject, transform.position, transform.rotation);
                if (player == 1)
                {
                    GameManager.instance.FruitSmashed();
                }
                else
                {
                    GameManager.instance.FruitSmashedPlayer2();
                }
                Destroy(gameObject);
            }
            else if (!broken && IsBomb)
            {
                broken = true;

                // Any player value other than 1 counts as player 2, in this branch and in the
                // fruit branch.
                if (player == 1)
                {
                    GameManager.instance.BombHit(1);
                }
                else
                {
                    GameManager.instance.BombHit(2);
                }

                // The bomb's broken object is removed after 2 seconds.
                Destroy(Instantiate(BrokenObject, transform.position, transform.rotation), 2);
                Destroy(gameObject);
            }
        }
    }
}
