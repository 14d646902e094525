using UnityEngine;

namespace Ludo2
{
    /// <summary>
    /// A square of a player's path: where a token stands on it, the sorting layer it takes there and
    /// the dot that marks a token passing over it (none on most squares)
    /// </summary>
    [System.Serializable]
    public class WayPoint
    {
        public Vector3 pos;
        public int layer;
        public SpriteRenderer splash_dot;
    }
}
