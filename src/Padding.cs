using System;
using UnityEngine;

/// <summary>
/// Four edge insets, marked Serializable so Unity can store them as a field of a component.
/// </summary>
[Serializable]
public class Padding
{
    public float left;
    public float right;
    public float bottom;
    public float top;
}
