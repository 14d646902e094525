/*
 * Forwards the book-opened and page-completed calls to a CBonusGameBookOfRaDeluxe controller, and
 * does nothing while BonusGameController is unassigned, so each call is then simply dropped.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class CBonusGameAnimDelegateBookOfRaDeluxe : MonoBehaviour
{
	public CBonusGameBookOfRaDeluxe BonusGameController;
	//*************************************************************
	public void AnimationOpenBookCompleted()
	{
		if (BonusGameController != null)
		{
			BonusGameController.AnimationOpenBookCompleted();
		}
	}
	//*************************************************************
	public void AnimationOpenPageCompleted()
	{
		if (BonusGameController != null)
		{
			BonusGameController.AnimationOpenPageCompleted();
		}
	}
}
