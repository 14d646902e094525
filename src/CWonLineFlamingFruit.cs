/*
 * Keeps one winning result and redraws or clears its highlight. ShowWonEffect recolours the
 * symbols, outlines the pay line with the score and may play the sound. HideWonEffect clears that
 * highlight, and GetShowTime returns the display length.
 */
using System.Collections.Generic;
using UnityEngine;
public class CWonLineFlamingFruit
{   
    private int m_ScoreValue;
    private CPayLine m_PayLine;
    private List<int> m_OutLineCells;
    private List<CSymbolFlamingFruit> m_Symbols;
    private float m_ShowTime;
    private EWonType m_WonType;
    private AudioSource m_Audio;
    private AudioClip m_WonClip;
    private float MinShowingTime = 0.7f;
    private int MinBonusScatterCount = 3;
    public CWonLineFlamingFruit(int _ScoreValue, CPayLine _PayLine, List<int> _OutLineCells, List<CSymbolFlamingFruit> _Symbols, float _ShowTime, EWonType _WonType, AudioSource _Audio, AudioClip _WonClip)
    {
        m_ScoreValue = _ScoreValue;
        m_PayLine = _PayLine;
        m_OutLineCells = _OutLineCells;
        m_Symbols = _Symbols;
        m_WonType = _WonType;
        m_Audio = _Audio;
        // Show time is the clip length, raised to at least 0.7 s only for the enum's zero win
        // type: a 0.4 s clip gives 0.7 there and 0.4 otherwise. A null clip throws here.
        m_ShowTime = _WonType != default(EWonType) ? _WonClip.length : Mathf.Max(_WonClip.length, MinShowingTime);
        m_WonClip = _WonClip;
    }
    public void ShowWonEffect(bool _IsFirstTime)
    {
        foreach (var pSymbol in m_Symbols)
        {
            pSymbol.SetBaseColor();
            if ( m_WonType == EWonType.WT_SCATTER )
            {
                pSymbol.ShowWonEffect(m_WonType, 0f);
            }
        }
        m_PayLine.ShowOutLine(m_ScoreValue, m_OutLineCells, true);
        m_PayLine.SetLabelBaseColor();
        // The sound plays on the first showing, and on every showing for bonus wins.
        if ( _IsFirstTime || m_WonType == EWonType.WT_BONUS )
        {
            m_Audio.PlayOneShot(m_WonClip);
        }
    }
    public void HideWonEffect(bool _IsFirstTime)
    {
        // Scatters set symbol effects on every show, so they are cleared every time; the outline
        // is always cleared.
        if ( m_WonType == EWonType.WT_SCATTER  || _IsFirstTime )
        {
            foreach (var pSymbol in m_Symbols)
            {
                pSymbol.HideWonEffect();
            }
        }
        m_PayLine.HideOutLines();
    }
    public float GetShowTime()
    {
        return m_ShowTime;
    }
    public bool IsScatter()
    {
        // Needs at least three symbols: two give false, three give true.
        return ( m_WonType == EWonType.WT_SCATTER && !(m_Symbols.Count < MinBonusScatterCount) );
    }
}
