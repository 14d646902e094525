/*
 * A MonoBehaviour base for a slot machine that holds static settings shared by all instances and
 * virtual hooks whose defaults return zero or false or do nothing.
 */
using UnityEngine;

public class CSlotMachineBase : MonoBehaviour
{
	public static float DisplayAspect = 1.6f;
	public static string AntiCheatCryptoKey = "ANTI_CHEAT_KEY_PLACEHOLDER";
	public static int DefaultLinesCount = 15;
	public static int ReelsCount = 5;
	public static int SymbolsCount = 3;

	/// <summary>
	/// Subclasses override this to map a coordinate to a position; otherwise every coordinate maps
	/// to the origin.
	/// </summary>
	public virtual Vector2 CoordToPos(Vector2 _Coord)
	{
		return Vector2.zero;
	}

	public virtual float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		return 0f;
	}

	public virtual float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		return 0f;
	}

	/// <summary>
	/// Returns false unless overridden.
	/// </summary>
	public virtual bool IsBonusGameActive()
	{
		return false;
	}

	public virtual void OnTournamentTimeFinushed()
	{
	}

	public virtual void SavePlayerStates()
	{
	}

	public virtual void ExitToLobby()
	{
	}

	public virtual void ExitToFreeCredits()
	{
	}

	public virtual void ExitToTournaments()
	{
	}
}
