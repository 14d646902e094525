/// <summary>
/// How symbols that are not part of a win are shown: greyscale or darkening.
/// </summary>
public enum EEffectType
{
	ET_Grayscale,
	ET_DarkColor
}
