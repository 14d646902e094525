/*
 * Moves the player's slicing trail every frame. In split-screen mode each touch is cast as a ray
 * through this cutter's camera, the trail jumps to the hit point, and any DrageListner hit is cut
 * for player 1 or 2. In other modes the mouse position moves the Blade object, and the blade's
 * trigger does the cutting. Start picks the trail once from the stored "SelectedTrail" preference.
 */
using UnityEngine;

namespace fruit_dagger
{
    public class CutterFinger : MonoBehaviour
    {
        public Camera PlayerCamera;

        public Transform TrailWhite;
        public Transform TrailRed;
        public Transform TrailBlue;

        Transform SelectedTrail;

        Vector3 MousePosition;
        Vector3 mouseFarClip;
        Vector3 mouseNearClip;
        Vector3 mousePosFar;
        Vector3 mousePosNear;

        public float farDistance;
        public Transform Blade;

        public bool IsPlayer2Cutter;

        void Start()
        {
            // A missing preference is written as 1, so the first launch uses the white trail;
            // stored values other than 1, 2 or 3 leave SelectedTrail unassigned.
            if (!PlayerPrefs.HasKey("SelectedTrail"))
            {
                PlayerPrefs.SetInt("SelectedTrail", 1);
            }

            switch (PlayerPrefs.GetInt("SelectedTrail"))
            {
                case 1:
                    SelectedTrail = TrailWhite;
                    break;
                case 2:
                    SelectedTrail = TrailRed;
                    break;
                case 3:
                    SelectedTrail = TrailBlue;
                    break;
            }
        }

        void Update()
        {

            if (GameManager.instance.gameMode == GameManager.GameMode.MultiplayerSplitScreen)
            {
                //TOUCH
                if (Input.touchCount > 0)
                {
                    // Each cutter loops over every touch and converts it with its own
                    // PlayerCamera, so the same touch produces a different ray for each cutter.
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        // The touch is placed once on the near clip plane and once on the far one;
                        // the ray from the near point toward the far point is the line of sight
                        // under the finger.
                        mouseFarClip = new Vector3(Input.GetTouch(i).position.x, Input.GetTouch(i).position.y, PlayerCamera.farClipPlane);
                        mouseNearClip = new Vector3(Input.GetTouch(i).position.x, Input.GetTouch(i).position.y, PlayerCamera.nearClipPlane);
                        mousePosFar = PlayerCamera.ScreenToWorldPoint(mouseFarClip);
                        mousePosNear = PlayerCamera.ScreenToWorldPoint(mouseNearClip);

                        // Shows only in the Scene view, not in the built game.
                        Debug.DrawRay(mousePosNear, (mousePosFar - mousePosNear), Color.red);

                        RaycastHit hit;
                        if (Physics.Raycast(new Ray(mousePosNear, (mousePosFar - mousePosNear)), out hit))
                        {
                            // The trail follows any surface the ray hits, not only fruit.
                            SelectedTrail.transform.position = hit.point;
                            if (hit.collider.GetComponent<DrageListner>())
                            {
                                if (!IsPlayer2Cutter)
                                {
                                    hit.collider.GetComponent<DrageListner>().Cut(1);
                                }
                                else
                                {
                                    hit.collider.GetComponent<DrageListner>().Cut(2);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //MOUSE
                if (Input.GetMouseButton(0))
                {
                    // farDistance is the depth in front of the camera, so the blade moves on a
                    // plane at that distance; with farDistance 10 the cursor maps to a point 10
                    // units out along the view.
                    Vector3 mouseScreenCoord = new Vector3(Input.mousePosition.x, Input.mousePosition.y, farDistance);
                    Vector3 mousePosition = PlayerCamera.ScreenToWorldPoint(mouseScreenCoord);

                    Blade.gameObject.SetActive(true);
                    Blade.position = mousePosition;
                    SelectedTrail.position = mousePosition;
                }
                else
                {
                    // Hiding the blade while the button is up stops its trigger from cutting
                    // anything it passes.
                    Blade.gameObject.SetActive(false);
                }
            }
        }
    }
}
