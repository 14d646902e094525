using UnityEngine;

/// <summary>
/// A screen of the main menu: its type, shown when spawned, and destroyed after its out
/// animation when hidden (or only deactivated when asked to avoid destroying it)
/// </summary>
public class ScreenScript : MonoBehaviour
{
    public ScreenType screenType;
    private bool isHiding;

    public ScreenType GetScreenType()
    {
        return screenType;
    }

    public bool IsHiding()
    {
        return isHiding;
    }

    public void ToggleScreen(bool isShow, bool isAvoidDestroy = false)
    {
        isHiding = !isShow;
        if (isShow)
            gameObject.SetActive(true);
        else if (isAvoidDestroy)
            gameObject.SetActive(false);
        else
            Destroy(gameObject, GameConstants.OUT_ANIMATION_TIME);
    }
}
