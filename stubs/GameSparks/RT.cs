// Stand-in for the GameSparks real-time SDK's data packets (GameSparks.RT): RTData holding
// vectors by index, RTVector with 2 to 4 components.
using System.Collections.Generic;

namespace GameSparks.RT
{
    public struct RTVector
    {
        public float? x, y, z, w;
        public RTVector(float x, float y) { this.x = x; this.y = y; z = null; w = null; }
        public RTVector(float x, float y, float z) { this.x = x; this.y = y; this.z = z; w = null; }
        public RTVector(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public class RTData
    {
        readonly Dictionary<uint, RTVector> m_Vectors = new Dictionary<uint, RTVector>();

        public RTData SetRTVector(uint index, RTVector value) { m_Vectors[index] = value; return this; }
        public RTVector? GetRTVector(uint index) { return m_Vectors.TryGetValue(index, out RTVector v) ? v : (RTVector?)null; }
    }
}
