// Stand-in for the Unity engine's built-in components. Nothing is drawn, played or simulated:
// each keeps the state the code sets (clip playing, animation state last played ...).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Unlike Unity, where isVisible means some camera draws the renderer, here it is true
        /// whenever the renderer is enabled and its object is active.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        [SerializeField] Material m_Material;
        public Material material { get { return m_Material ?? (m_Material = new Material((Shader)null)); } set { m_Material = value; } }
        /// <summary>
        /// Unlike Unity, where material hands out a per-renderer copy of the shared material, both
        /// properties here read and write the same field.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        /// <summary>
        /// This keeps a single material. Reading gives a one-element array and setting keeps only
        /// the first element, where Unity keeps every slot.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// This is always a unit box at the transform's position, whatever is drawn or scaled,
        /// unlike Unity's world-space bounds of the rendered geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class MeshFilter : Component { public Mesh sharedMesh; public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } } }
    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        public int positionCount;
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f, endWidth = 1f;
        public bool useWorldSpace = true;
        readonly List<Vector3> m_Positions = new List<Vector3>();
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public void SetPosition(int index, Vector3 p) { while (m_Positions.Count <= index) m_Positions.Add(Vector3.zero); m_Positions[index] = p; }
        public Vector3 GetPosition(int index) { return index < m_Positions.Count ? m_Positions[index] : Vector3.zero; }
        public void SetPositions(Vector3[] p) { m_Positions.Clear(); m_Positions.AddRange(p); positionCount = p.Length; }
        public void SetVertexCount(int count) { positionCount = count; }
        [Obsolete] public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        [Obsolete] public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public sealed class TrailRenderer : Renderer { public float time; public void Clear() { } }

    /// <summary>Plays nothing; keeps the clip, whether it plays, and the one-shots asked for.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float time;
        bool m_Playing;
        float m_StartTime;
        public AudioClip LastOneShot { get; private set; }

        public bool isPlaying => m_Playing && clip != null && (loop || Time.time - m_StartTime < clip.length);
        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// The delay is ignored and play starts at once, where Unity waits the given time first.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip c) { LastOneShot = c; }
        public void PlayOneShot(AudioClip c, float volumeScale) { LastOneShot = c; }
        public void Stop() { m_Playing = false; }
        /// <summary>
        /// Pausing keeps no playback position. After UnPause, isPlaying still counts from the
        /// original Play, so a clip can run out while paused, unlike Unity, which resumes where it
        /// stopped.
        /// </summary>
        public void Pause() { m_Playing = false; }
        public void UnPause() { m_Playing = true; }
        /// <summary>
        /// This does nothing, where Unity creates a temporary object that plays the clip and then
        /// removes itself.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return m_Name == name || (m_Name != null && m_Name.EndsWith("." + name)); }
        /// <summary>
        /// This hashes the name as a .NET string rather than with Animator.StringToHash, so it
        /// won't match hashes made that way.
        /// </summary>
        public int shortNameHash => m_Name?.GetHashCode() ?? 0;
        public int fullPathHash => shortNameHash;
    }

    /// <summary>Animates nothing; keeps the state last played and the parameters set.</summary>
    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public string CurrentState { get; private set; }
        float m_StateStart;
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public readonly List<string> Triggers = new List<string>();

        public void Play(string stateName) { CurrentState = stateName; m_StateStart = Time.time; }
        public void Play(string stateName, int layer) { Play(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
        /// <summary>
        /// The hash's decimal text becomes the state name, so IsName with the state's real name is
        /// false afterwards.
        /// </summary>
        public void Play(int stateNameHash) { Play(stateNameHash.ToString()); }
        public void PlayInFixedTime(string stateName) { Play(stateName); }
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) { Play(stateName); }
        /// <summary>
        /// This switches state at once with no blend.
        /// </summary>
        public void CrossFade(string stateName, float t) { Play(stateName); }
        public void SetTrigger(string name) { Triggers.Add(name); Parameters[name] = true; }
        public void ResetTrigger(string name) { Triggers.Remove(name); Parameters.Remove(name); }
        public void SetBool(string name, bool v) { Parameters[name] = v; }
        public void SetInteger(string name, int v) { Parameters[name] = v; }
        public void SetFloat(string name, float v) { Parameters[name] = v; }
        public bool GetBool(string name) { return Parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public int GetInteger(string name) { return Parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public float GetFloat(string name) { return Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Rebind() { CurrentState = null; }
        /// <summary>
        /// The layer is ignored and length is always 1, so normalizedTime is simply seconds since
        /// the last Play, where Unity gives the fraction of the state's length that has played.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { m_Name = CurrentState, normalizedTime = Time.time - m_StateStart, length = 1f }; }
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool isPlaying { get; private set; }
        public string LastPlayed { get; private set; }
        public bool Play() { isPlaying = true; LastPlayed = clip?.name; return true; }
        public bool Play(string name) { isPlaying = true; LastPlayed = name; return true; }
        public void Stop() { isPlaying = false; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float aspect = 16f / 9f;
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float fieldOfView = 60f;
        public float depth;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        Matrix4x4? m_Projection;
        public Matrix4x4 projectionMatrix
        {
            get { return m_Projection ?? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane); }
            set { m_Projection = value; }
        }
        public void ResetProjectionMatrix() { m_Projection = null; }

        public static Camera main
        {
            get
            {
                foreach (GameObject g in EngineLoop.AllGameObjects())
                    if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        /// <summary>Orthographic mapping of the screen onto the world around the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, p.z + c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / w + 0.5f) * Screen.width, ((p.y - c.y) / h + 0.5f) * Screen.height, p.z - c.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
        /// <summary>
        /// The ray always points along world +z, whichever way the camera faces.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
        public void Render() { }
        public void ResetAspect() { aspect = (float)Screen.width / Screen.height; }
    }

    public sealed class Light : Behaviour { public Color color = Color.white; public float intensity = 1f; }

    public class Collider : Component { public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } } public bool isTrigger; }
    public sealed class BoxCollider : Collider { public Vector3 size = Vector3.one, center; }
    public sealed class SphereCollider : Collider { public float radius = 0.5f; }
    public sealed class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }

    public class Collider2D : Behaviour { public bool isTrigger; public Vector2 offset; }
    public sealed class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
    public sealed class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public sealed class PolygonCollider2D : Collider2D { }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    /// <summary>Keeps velocity and the forces asked for; the host moves nothing by itself.</summary>
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true, isKinematic;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        /// <summary>
        /// Acceleration falls into the Force branch and is divided by mass, where Unity's
        /// Acceleration mode ignores mass.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode mode) { velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? f / (mode == ForceMode.Impulse ? mass : 1f) : f * Time.fixedDeltaTime / mass; }
        public void AddTorque(Vector3 t) { angularVelocity += t; }
        public void AddTorque(Vector3 t, ForceMode mode) { angularVelocity += t; }
        public void AddExplosionForce(float force, Vector3 position, float radius) { }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, gravityScale = 1f, mass = 1f, drag, angularDrag;
        public bool isKinematic, simulated = true;
        public RigidbodyType2D bodyType;
        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
        public void AddForce(Vector2 f, ForceMode2D mode) { velocity += mode == ForceMode2D.Impulse ? f / mass : f * Time.fixedDeltaTime / mass; }
        public void AddTorque(float t) { angularVelocity += t; }
        public void AddTorque(float t, ForceMode2D mode) { angularVelocity += t; }
    }

    public struct ContactPoint2D { public Vector2 point; public Vector2 normal; }

    public class Collision2D
    {
        public GameObject gameObject { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform => gameObject?.transform;
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
    }

    public class Collision
    {
        public GameObject gameObject { get; set; }
        public Collider collider { get; set; }
        public Transform transform => gameObject?.transform;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Clear() { }
        public void Emit(int count) { }
        /// <summary>
        /// Pausing counts as stopped here, so isStopped turns true, where Unity reports a paused
        /// system as neither playing nor stopped.
        /// </summary>
        public void Pause() { isPlaying = false; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasRenderer : Component
    {
        public void SetAlpha(float a) { }
        /// <summary>
        /// This is always 1 and SetAlpha is ignored, where Unity returns the alpha last set.
        /// </summary>
        public float GetAlpha() { return 1f; }
        public void SetColor(Color c) { }
    }
}
