/*
 * Passes three animation events (open start, open completed, first completed) on to the bonus game
 * controller, ignoring each one when no controller is assigned.
 */
using UnityEngine;

public class CBonusSymbolAnimRedLady : MonoBehaviour
{
    public CBonusGameRedLady BonusGameController;

    public void AnimationStart()
    {
        if (BonusGameController != null)
        {
            BonusGameController.AnimationOpenIconStart();
        }
    }

    public void AnimatopnCompleted()
    {
        if (BonusGameController != null)
        {
            BonusGameController.AnimationOpenIconCompleted();
        }
    }

    public void AnimationFirstCompleted()
    {
        if (BonusGameController != null)
        {
            BonusGameController.AnimationFirstCompleted();
        }
    }
}
