/*
 * Virtual hooks with empty or zero defaults that the risk-game panels override.
 */
using UnityEngine;

public class CRiskGameBase : MonoBehaviour
{
	public virtual float GetOpeningCardTime()
	{
		return 0.0f;
	}
	public virtual void OnCardOpened(ECardType _SeceldetCardType)
	{
	}

	public virtual void OnCardSelected()
	{
	}
}
