/*
 * Each frame, just before the camera renders, limits its viewport to the horizontal band between
 * the two corner objects' world y positions. It then rebuilds the projection so the scene is
 * cropped to that band rather than squeezed into it. The y positions are converted against
 * orthographicSize only, measured from world y 0 and not from the camera's position.
 */
using UnityEngine;

public class CScrissorCamera : MonoBehaviour
{
    public Transform LeftCornerObject;
    public Transform RightCornerObject;

    private Camera m_ScrissorCamera;
    private Rect ScissorRect = new Rect(0, 0, 1, 1);

    // Start is called before the first frame update
    void Start()
    {
        m_ScrissorCamera = GetComponent<Camera>();
    }

    void OnPreRender()
    {
        float orthographicSize = m_ScrissorCamera.orthographicSize;
        float orthographicSizex2 = orthographicSize * 2f;

        float top = (orthographicSize + RightCornerObject.position.y) / orthographicSizex2;
        float bottom = (orthographicSize + LeftCornerObject.position.y) / orthographicSizex2;

        // This simplifies to bottom - top: size 5, right y 1, left y -2 gives top 0.6, bottom 0.3,
        // height -0.3.
        float height = 1f - (top + (1f - bottom));


        ScissorRect.y = top;
        ScissorRect.height = height;

        // Restoring the full rect first makes ResetProjectionMatrix produce the projection for the
        // whole screen.
        m_ScrissorCamera.rect = new Rect(0, 0, 1, 1);

        m_ScrissorCamera.ResetProjectionMatrix();
        Matrix4x4 m = m_ScrissorCamera.projectionMatrix;

        m_ScrissorCamera.rect = ScissorRect;

        Vector2 s = new Vector2(1f / ScissorRect.width, 1f / ScissorRect.height);
        // Scaling by 1/width and 1/height and offsetting by the rect origin maps just the band's
        // share of the full-screen projection onto the smaller viewport.
        Matrix4x4 m1 = Matrix4x4.TRS(new Vector3((0 - ScissorRect.x) * 2 * s.x, (0 - ScissorRect.y) * 2 * s.y, 0), Quaternion.identity, Vector3.one);
        Matrix4x4 m2 = Matrix4x4.TRS(new Vector3(s.x - 1, s.y - 1, 0), Quaternion.identity, new Vector3(s.x, s.y, 1));
        m_ScrissorCamera.projectionMatrix = m1 * m2 * m;
    }
}
