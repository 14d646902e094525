/*
 * Forwards three animation callbacks to a CBonusGameBookOfStars controller: AnimationStart goes to
 * AnimationOpenIconStart, AnimatopnCompleted to AnimationOpenIconCompleted, and
 * AnimationFirstCompleted keeps its name. Each is skipped while no controller is assigned.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class CBonusGameAnimDelegateBookOfStars : MonoBehaviour
{
	public CBonusGameBookOfStars BonusGameController;
	//*************************************************************
	public void AnimationStart()
    {
		if (BonusGameController != null)
		{
			BonusGameController.AnimationOpenIconStart();
		}
	}
	//*************************************************************
	public void AnimatopnCompleted()
	{	
		if (BonusGameController != null)
		{
			BonusGameController.AnimationOpenIconCompleted();
		}
	}

	//*************************************************************
	public void AnimationFirstCompleted()
	{
		if (BonusGameController != null)
		{
			BonusGameController.AnimationFirstCompleted();
		}
	}
}
