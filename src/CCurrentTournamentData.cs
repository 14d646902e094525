/*
 * Plain holder for one tournament's state: identifiers, bet, spin and time counters, score, win
 * sum, and the bonus flag with its icon type and spin count. The constructor copies each argument
 * into its matching field without checks.
 */
using UnityEngine;

public class CCurrentTournamentData
{
    public string m_ID;
    public string m_Type;
    public int m_Bet;
    public int m_SpinCount;
    public int m_TimeLeft;
    public int m_Score;
    public int m_WinSum;
    public bool m_IsBonusGameActive;
    public int m_BonusIconType;
    public int m_BonusSpinCount;

    public CCurrentTournamentData(string _ID, string _Type, int _Bet, int _SpinCount, int _TimeLeft, int _Score, int _WinSum, bool _IsBonusGameActive, int _BonusIconType, int _BonusSpinCount)
    {
        m_ID = _ID;
        m_Type = _Type;
        m_Bet = _Bet;
        m_SpinCount = _SpinCount;
        m_TimeLeft = _TimeLeft;
        m_Score = _Score;
        m_WinSum = _WinSum;
        m_IsBonusGameActive = _IsBonusGameActive;
        m_BonusIconType = _BonusIconType;
        m_BonusSpinCount = _BonusSpinCount;
    }
}
