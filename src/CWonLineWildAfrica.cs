/*
 * Presents one winning line: ShowWonEffect tints its symbols, outlines the pay line with the score
 * and can play the win clip. HideWonEffect removes the outline and, in some cases, the symbol
 * effects. GetShowTime gives the display duration derived from the clip. IsScatter requires a
 * minimum count of scatter symbols.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class CWonLineWildAfrica
{
	// Score Value
	private int m_ScoreValue;
	// Pay Line
	private CPayLine m_PayLine;
	// Out Line Cells
	private List<int> m_OutLineCells;
	// Symbols
	private List<CSymbolWildAfrica> m_Symbols;
	// Show Time
	private float m_ShowTime;
	// Won Type
	private EWonType m_WonType;
	// Audio
	// Audio Source
	private AudioSource m_Audio;
	// Won Clip
	private AudioClip m_WonClip;
	/// <summary>
	/// Floor in seconds on the display time, used for the zero-valued won type only.
	/// </summary>
	private float MinShowingTime = 0.7f;

	/// <summary>
	/// Smallest number of scatter symbols that IsScatter counts as a scatter win.
	/// </summary>
	private int MinBonusScatterCount = 3;

	public CWonLineWildAfrica(int _ScoreValue, CPayLine _PayLine, List<int> _OutLineCells, List<CSymbolWildAfrica> _Symbols, float _ShowTime, EWonType _WonType, AudioSource _Audio, AudioClip _WonClip)
	{
		m_ScoreValue = _ScoreValue;
		m_PayLine = _PayLine;
		m_OutLineCells = _OutLineCells;
		m_Symbols = _Symbols;
		m_WonType = _WonType;
		m_Audio = _Audio;
		// Example: a 0.5 s clip gives 0.7 s for the zero-valued type and 0.5 s otherwise.
		m_ShowTime = _WonType != default(EWonType) ? _WonClip.length : Mathf.Max(_WonClip.length, MinShowingTime);
		m_WonClip = _WonClip;
	}
	
	public void ShowWonEffect(bool _IsFirstTime)
	{
		foreach (CSymbolWildAfrica _Symbol in m_Symbols)
		{
			_Symbol.SetBaseColor();
			if(m_WonType == EWonType.WT_SCATTER)
			{
				_Symbol.ShowWonEffect(m_WonType);
			}
		}
		m_PayLine.ShowOutLine(m_ScoreValue, m_OutLineCells, true);
		m_PayLine.SetLabelBaseColor();
		// After the first showing, only bonus wins replay the clip.
		if(_IsFirstTime || m_WonType == EWonType.WT_BONUS)
		{
			m_Audio.PlayOneShot(m_WonClip);
		}
	}

	public void HideWonEffect(bool _IsFirstTime)
	{
		// Scatter wins always clear their symbol effects; other wins clear them only when
		// _IsFirstTime is set.
		if((m_WonType == EWonType.WT_SCATTER) | _IsFirstTime)
		{
			foreach (CSymbolWildAfrica _Symbol in m_Symbols)
			{
				_Symbol.HideWonEffect();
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
		// Example: three scatter symbols return true; two return false.
		return m_WonType == EWonType.WT_SCATTER && m_Symbols.Count >= MinBonusScatterCount;
	}
}
