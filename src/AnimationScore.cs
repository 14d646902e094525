/*
 * Animates a credit display toward a target score. SetScore either writes the text at once or
 * stores a target and a per-second rate. Update then moves the shown value by that rate each frame
 * until it reaches or passes the target, clamps it there and stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationScore : MonoBehaviour
{
    public Text ScoreText;
    public float TimePlusAnimation = 2;
    public float TimeMinusAnimation = 0.5f;

    public float CurrentTimeAnimation;
    public float CurrentShowedScore;
    public int LimitScore;
    public float deltaBySecScore;
    public bool RunAnimation;

    private void Start()
    {
        CurrentTimeAnimation = 0;
        CurrentShowedScore = 0;
        RunAnimation = false;
    }

    public void SetScore(int ScoreValue, bool WithAnimation)
    {
        if (WithAnimation)
        {
            CurrentTimeAnimation = 0;
            LimitScore = ScoreValue;
            // Rising takes TimePlusAnimation seconds and falling takes TimeMinusAnimation. For
            // example, going from 100 to 300 over 2 s gives 100 per second.
            if (LimitScore >= CurrentShowedScore)
                deltaBySecScore = (LimitScore - CurrentShowedScore) / TimePlusAnimation;
            else
                deltaBySecScore = (LimitScore - CurrentShowedScore) / TimeMinusAnimation;
            RunAnimation = true;
        }
        else
        {
            // If an animation is still running, its next Update step passes the new LimitScore at
            // once, so it snaps there and stops.
            LimitScore = ScoreValue;
            CurrentShowedScore = ScoreValue;
            SetCreditText(LimitScore);
        }
    }

    private void SetCreditText(int Value)
    {
        ScoreText.text = UserManager.Instance.FormatCredits(Value);
    }

    private void Update()
    {
        if (RunAnimation)
        {
            CurrentShowedScore += deltaBySecScore * Time.deltaTime;
            if (((CurrentShowedScore >= LimitScore) && (deltaBySecScore >= 0)) ||
                ((CurrentShowedScore <= LimitScore) && (deltaBySecScore < 0)))
            {
                CurrentShowedScore = LimitScore;
                RunAnimation = false;
            }
            SetCreditText((int)CurrentShowedScore);
        }
    }

}
