/*
 * Passes an animation event on to the controller's select-icons sound, skipped when no controller
 * is set.
 */
using UnityEngine;

public class CBonusSymbolAnimPoseidonsTreasures : MonoBehaviour
{
    public CBonusGamePoseidonsTreasures BonusGameController;
    
    public void PlaySelectIconsSound()
    {
        if (BonusGameController != null)
        {
            BonusGameController.PlaySelectIconsSound();
        }
    }
}
