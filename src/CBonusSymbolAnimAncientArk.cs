/*
 * Passes icon-open animation events on to the bonus game controller; each call does nothing when
 * no controller is assigned.
 */
using UnityEngine;

public class CBonusSymbolAnimAncientArk : MonoBehaviour
{
    public CBonusGameAncientArk BonusGameController;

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
}
