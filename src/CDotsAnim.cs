/*
 * Cycles a text between one and MaxDots dots, adding a dot every IncDotsDelay seconds and wrapping
 * back to one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDotsAnim : MonoBehaviour
{
    public Text DotsText;
    public int MaxDots = 3;
    public float IncDotsDelay = 0.5f;

    private int CurrentDots;
    private float IncDotsCurrent;

    /// <summary>
    /// The text is not set here, so the first tick shows two dots.
    /// </summary>
    void Start()
    {
        IncDotsCurrent = 0f;
        CurrentDots = 1;
    }

    void Update()
    {
        IncDotsCurrent += Time.deltaTime;
        if (IncDotsCurrent >= IncDotsDelay)
        {
            IncDotsCurrent = 0f;
            CurrentDots++;
            if (CurrentDots > MaxDots)
            {
                CurrentDots = 1;
            }

            string text = string.Empty;
            for (int i = 0; i < CurrentDots; i++)
            {
                text += ".";
            }

            if (DotsText != null)
            {
                DotsText.text = text;
            }
        }
    }
}
