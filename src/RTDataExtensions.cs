/*
 * Converts Unity Vector2, Vector3 and Vector4 values to and from GameSparks real-time RTVector
 * entries stored at an index of an RTData packet. Each setter returns the same RTData so calls can
 * be chained. Each getter returns null when the index holds no vector or lacks a component the
 * target type needs.
 */
using GameSparks.RT;
using UnityEngine;

public static class RTDataExtensions
{
    public static RTData SetVector2(this RTData data, uint index, Vector2 vector2)
    {
        data.SetRTVector(index,new RTVector(vector2.x, vector2.y));
        return data;
    }
    
    public static Vector2? GetVector2(this RTData data, uint index)
    {
        if (data.GetRTVector(index) != null)
        {
            // x and y are read with .Value, so a stored vector missing either of them throws here
            // instead of returning null.
            var rtVector2 = data.GetRTVector(index).Value;
            return new Vector2(rtVector2.x.Value, rtVector2.y.Value);
        }

        return null;
    }
    
    
    public static RTData SetVector3(this RTData data, uint index, Vector3 vector3)
    {
        data.SetRTVector(index,new RTVector(vector3.x, vector3.y, vector3.z));
        return data;
    }
    
    public static Vector3? GetVector3(this RTData data, uint index)
    {
        if (data.GetRTVector(index) != null)
        {
            var rtVector3 = data.GetRTVector(index).Value;
            // A stored vector without a z component yields null instead of a Vector3 with a zero
            // z.
            if (rtVector3.z == null)
                return null;
            return new Vector3(rtVector3.x.Value, rtVector3.y.Value, rtVector3.z.Value);
        }

        return null;
    }
    
    
    public static RTData SetVector4(this RTData data, uint index, Vector4 vector4)
    {
        data.SetRTVector(index,new RTVector(vector4.x, vector4.y, vector4.z, vector4.w));
        return data;
    }
    
    public static Vector4? GetVector4(this RTData data, uint index)
    {
        if (data.GetRTVector(index) != null)
        {
            var rtVector3 = data.GetRTVector(index).Value;
            // Likewise a vector without w yields null, so a three-component vector cannot be read
            // back as a Vector4.
            if (rtVector3.w == null)
                return null;
            return new Vector4(rtVector3.x.Value, rtVector3.y.Value, rtVector3.z.Value,rtVector3.w.Value);
        }

        return null;
    }
    
    
}
