/*
 * Holds one history entry: id, type, date, start time, entry cost, place, prize, pending time and
 * whether to show the take button.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Facebook.Unity;
using static CSlotMachineBase;

public class CHistoryData
{
	public string m_ID				 = string.Empty;
	public string m_Type			 = string.Empty;
	public string m_Date			 = string.Empty;
	public long   m_StartTime		 = 0;
	public int	  m_EntryCost		 = 0;
	public int	  m_Place			 = 0;
	public int	  m_Prize			 = 0;
	public bool	  m_IsConmlete		 = false;
	public bool	  m_IsPrizeGot		 = false;
	public int	  m_PendingTime		 = 0;
	public bool	  m_ShowTakeButton	 = false;

	/// <summary>
	/// Sets every field except m_IsConmlete and m_IsPrizeGot, which stay false until changed
	/// outside.
	/// </summary>
	public CHistoryData(string _ID, string _Type, string _Date, long _StartTime, int _EntryCost, int _Place, int _Prize, int _PendingTime, bool _ShowTakeButton)
	{
		m_ID				 = _ID;
		m_Type				 = _Type;
		m_Date				 = _Date;
		m_StartTime			 = _StartTime;
		m_EntryCost			 = _EntryCost;
		m_Place				 = _Place;
		m_Prize				 = _Prize;
		m_PendingTime		 = _PendingTime;
		m_ShowTakeButton	 = _ShowTakeButton;
	}
}
