using DG.Tweening;
using UnityEngine;

/// <summary>
/// An object that scales in when shown and out when hidden
/// </summary>
public class AnimatableObject : MonoBehaviour
{
    public void Animate(bool isShow)
    {
        if (isShow)
        {
            gameObject.SetActive(true);
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, GameConstants.IN_ANIMATION_TIME);
        }
        else
        {
            transform.DOScale(Vector3.zero, GameConstants.OUT_ANIMATION_TIME);
        }
    }
}
