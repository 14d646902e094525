/*
 * Holds Inspector-set colors for the scatter and for each line.
 */
using UnityEngine;

public class CLineColorsSimba : MonoBehaviour
{
    public Color ScatterColor;

    public Color[] LineColors = null;
}
