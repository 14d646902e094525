/*
 * Keeps one win for display: ShowWonEffect recolors the symbols, lights their own effect for
 * scatter wins, outlines the pay line with the score and plays the clip, and HideWonEffect clears
 * them. GetShowTime returns the duration fixed in the constructor, and IsScatter needs a scatter
 * type with three or more symbols.
 */
using System.Collections.Generic;
using UnityEngine;

public class CWonLineTreasuresOfCleopatra 
{
    //変数
    private int m_ScoreValue = 0; 
    private CPayLine m_PayLine;
    private List<int> m_OutLineCells;
    private List<CSymbolTreasuresOfCleopatra> m_Symbols;
    private float m_ShowTime;

    private EWonType m_WonType;

    private AudioSource m_Audio;
    private AudioClip m_WonClip;
    //定数
    private float MinShowingTime = 0.7f;
    private int MinBonusScatterCount = 3;

    //コンストラクタ
    public CWonLineTreasuresOfCleopatra(int _ScoreValue,CPayLine _PayLine, 
                  List<int> _OutLineCells,List<CSymbolTreasuresOfCleopatra> _Symbols,
                  float _ShowTime, EWonType _WonType,
                  AudioSource _Audio,AudioClip _WonClip)
    {
        m_ScoreValue = _ScoreValue;
        m_PayLine = _PayLine;
        m_OutLineCells = _OutLineCells;
        m_Symbols = _Symbols;

        m_WonType = _WonType;

        m_Audio = _Audio;
        // Only the default win type is floored at MinShowingTime: a 0.6 s clip gives 0.7 s, a 1.4
        // s clip 1.4 s; others use the clip length.
        m_ShowTime = _WonType != default(EWonType)? _WonClip.length : Mathf.Max(_WonClip.length, MinShowingTime);
        m_WonClip = _WonClip;
    }

    public void ShowWonEffect(bool _IsFirstTime) 
    {
        int i;
        for (i = 0; i < m_Symbols.Count; i++) 
        {
            m_Symbols[i].SetBaseColor();
            if (m_WonType == EWonType.WT_SCATTER)
            {
                m_Symbols[i].ShowWonEffect(m_WonType);
            }
        }
       
        m_PayLine.ShowOutLine(m_ScoreValue,m_OutLineCells,true);
    	m_PayLine.SetLabelBaseColor();

        // Bonus wins replay the clip on every call; others only when _IsFirstTime is set.
        if (_IsFirstTime || m_WonType == EWonType.WT_BONUS)
        {
            m_Audio.PlayOneShot(m_WonClip);
        }
    }

    public void HideWonEffect(bool _IsFirstTime)
    {
        if (m_WonType == EWonType.WT_SCATTER || _IsFirstTime)
        {
            int i;
            for (i = 0; i < m_Symbols.Count; i++)
            {
                m_Symbols[i].HideWonEffect();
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
        // An empty list gives false for any type.
        return m_WonType == EWonType.WT_SCATTER && m_Symbols.Count >= MinBonusScatterCount;
    }
}
