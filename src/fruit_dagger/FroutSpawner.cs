/*
 * Launches random fruit prefabs while the game is running. Update starts Spawn every frame, and
 * the Spawned flag lets only one spawn run at a time. A spawn fires a fruit with Shootforce, extra
 * random mass and a random spin, and in split-screen mode it fires the same prefab again at
 * P2_FruitSpawn. It then waits, clears the flag and plays the spawn sound. In Arcade, GameManager
 * shortens SpawnRate over time.
 */
using UnityEngine;
using System.Collections;

namespace fruit_dagger
{
    public class FroutSpawner : MonoBehaviour
    {
        public Transform P2_FruitSpawn;
        public float SpawnRate = .3f;

        public AudioClip SpawnSFX;
        AudioSource AC;

        public GameObject[] Fruits;

        public Vector3 Shootforce;

        bool Spawned;

        Collider PreviousFruitCollider;

        void Start()
        {
            AC = GetComponent<AudioSource>();
        }

        void Update()
        {
            if (GameManager.instance.GameStarted)
            {
                StartCoroutine(Spawn());
            }
        }

        IEnumerator Spawn()
        {
            // Coroutines that find Spawned already set end at once, without waiting.
            if (!Spawned)
            {
                Spawned = true;
                GameObject SpawnedFruits = Fruits[Random.Range(0, Fruits.Length)];
                Rigidbody P1_SpawnedObj = Instantiate(SpawnedFruits, transform.position, Quaternion.identity).GetComponent<Rigidbody>();
                // Both players' copies get the same extra mass, between 0 and 1, so their launches
                // match; only their spins differ.
                float randomMass = Random.Range(0.0f, 1f);
                P1_SpawnedObj.mass = P1_SpawnedObj.mass + randomMass;
                P1_SpawnedObj.AddForce(Shootforce);
                P1_SpawnedObj.AddTorque(new Vector3(Random.Range(-200, 200), Random.Range(-200, 200), Random.Range(-200, 200)));

                if (GameManager.instance.gameMode == GameManager.GameMode.MultiplayerSplitScreen)
                {
                    Rigidbody spawnedObj = Instantiate(SpawnedFruits, P2_FruitSpawn.position, P2_FruitSpawn.rotation).GetComponent<Rigidbody>();
                    spawnedObj.mass = spawnedObj.mass + randomMass;
                    spawnedObj.AddForce(Shootforce);
                    spawnedObj.AddTorque(new Vector3(Random.Range(-200, 200), Random.Range(-200, 200), Random.Range(-200, 200)));
                }

                // The integer overload of Random.Range returns -1, 0 or 1 here, so with SpawnRate
                // 2 the pause is 1, 2 or 3 seconds.
                yield return new WaitForSeconds(SpawnRate + Random.Range(-1, 2));
                Spawned = false;

                // The sound plays after the wait, right after the flag is cleared.
                AC.PlayOneShot(SpawnSFX);
            }
        }
    }
}
