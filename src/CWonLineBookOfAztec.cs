/*
 * Drives the on-screen highlight of one winning line. ShowWonEffect puts the symbols in base
 * colour, outlines the pay line with the score and may play the win clip. HideWonEffect takes this
 * down again, and GetShowTime gives the time between the two calls.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class CWonLineBookOfAztec
{
	// Score Value
	private int m_ScoreValue;
	// Pay Line
	private CPayLine m_PayLine;
	// Out Line Cells
	private List<int> m_OutLineCells;
	// Symbols
	private List<CSymbolBookOfAztec> m_Symbols;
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
	/// Lower bound in seconds, used only when the won type has the value zero.
	/// </summary>
	private float MinShowingTime = 0.7f;

	public CWonLineBookOfAztec(int _ScoreValue, CPayLine _PayLine, List<int> _OutLineCells, List<CSymbolBookOfAztec> _Symbols, float _ShowTime, EWonType _WonType, AudioSource _Audio, AudioClip _WonClip)
	{
		m_ScoreValue = _ScoreValue;
		m_PayLine = _PayLine;
		m_OutLineCells = _OutLineCells;
		m_Symbols = _Symbols;
		m_WonType = _WonType;
		m_Audio = _Audio;
		// Example: a 1.2 s clip gives 1.2 s for every type, because it already exceeds the 0.7 s
		// floor.
		m_ShowTime = _WonType != default(EWonType) ? _WonClip.length : Mathf.Max(_WonClip.length, MinShowingTime);
		m_WonClip = _WonClip;
	}
	
	public void ShowWonEffect(bool _IsFirstTime)
	{
		foreach (CSymbolBookOfAztec _Symbol in m_Symbols)
		{
			_Symbol.SetBaseColor();
			if(m_WonType == EWonType.WT_SCATTER)
			{
				_Symbol.ShowWonEffect(m_WonType);
			}
		}
		m_PayLine.ShowOutLine(m_ScoreValue, m_OutLineCells, true);
		m_PayLine.SetLabelBaseColor();
		// The clip sounds on the first showing of the line; after that, only bonus wins play it
		// again.
		if(_IsFirstTime || m_WonType == EWonType.WT_BONUS)
		{
			m_Audio.PlayOneShot(m_WonClip);
		}
	}

	public void HideWonEffect(bool _IsFirstTime)
	{
		// Both operands of the | are evaluated; either true clears the symbol effects, and the
		// outline goes in every case.
		if((m_WonType == EWonType.WT_SCATTER) | _IsFirstTime)
		{
			foreach (CSymbolBookOfAztec _Symbol in m_Symbols)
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
		return m_WonType == EWonType.WT_SCATTER;
	}
}
