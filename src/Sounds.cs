/// <summary>
/// The sound effects SoundManager.PlaySound plays; a value indexes SoundManager.soundClips
/// </summary>
public enum Sounds
{
    Click,
    TokenMove,
    TokenKill,
    TokenPass,
    TokenSafeArea
}
