/*
 * Wraps one win for display: the constructor stores its data and fixes a show time, ShowWonEffect
 * and HideWonEffect switch the outline, symbol effects and sound on and off, and IsScatter needs a
 * minimum symbol count.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class CWonLineDolphinAndPearlsDeluxe
{
	// Score Value
	private int m_ScoreValue;
	// Pay Line
	private CPayLine m_PayLine;
	// Out Line Cells
	private List<int> m_OutLineCells;
	// Symbols
	private List<CSymbolDolphinAndPearlsDeluxe> m_Symbols;
	// Show Time
	private float m_ShowTime;
	// Won Type
	private EWonType m_WonType;
	// Audio
	// Audio Source
	private AudioSource m_Audio;
	// Won Clip
	private AudioClip m_WonClip;
	private float MinShowingTime = 0.7f;

	private int MinBonusScatterCount = 3;

	public CWonLineDolphinAndPearlsDeluxe(int _ScoreValue, CPayLine _PayLine, List<int> _OutLineCells, List<CSymbolDolphinAndPearlsDeluxe> _Symbols, float _ShowTime, EWonType _WonType, AudioSource _Audio, AudioClip _WonClip)
	{
		m_ScoreValue = _ScoreValue;
		m_PayLine = _PayLine;
		m_OutLineCells = _OutLineCells;
		m_Symbols = _Symbols;
		m_WonType = _WonType;
		m_Audio = _Audio;
		// The zero-value won type gets at least 0.7 s (a 0.4 s clip gives 0.7, a 1.2 s clip gives
		// 1.2); every other type uses the clip length as is.
		m_ShowTime = _WonType != default(EWonType) ? _WonClip.length : Mathf.Max(_WonClip.length, MinShowingTime);
		m_WonClip = _WonClip;
	}
	
	public void ShowWonEffect(bool _IsFirstTime)
	{
		foreach (CSymbolDolphinAndPearlsDeluxe _Symbol in m_Symbols)
		{
			_Symbol.SetBaseColor();
			if(m_WonType == EWonType.WT_SCATTER)
			{
				_Symbol.ShowWonEffect(m_WonType);
			}
		}
		m_PayLine.ShowOutLine(m_ScoreValue, m_OutLineCells, true);
		m_PayLine.SetLabelBaseColor();
		// Sound plays on the first showing, and on every showing of a bonus win.
		if(_IsFirstTime || m_WonType == EWonType.WT_BONUS)
		{
			m_Audio.PlayOneShot(m_WonClip);
		}
	}

	public void HideWonEffect(bool _IsFirstTime)
	{
		// Symbol effects are cleared only for scatter wins or on the first hide; outlines are
		// cleared every time.
		if((m_WonType == EWonType.WT_SCATTER) | _IsFirstTime)
		{
			foreach (CSymbolDolphinAndPearlsDeluxe _Symbol in m_Symbols)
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
		// A scatter win with 2 symbols gives false; 3 or more give true.
		return m_WonType == EWonType.WT_SCATTER && m_Symbols.Count >= MinBonusScatterCount;
	}
}
