/*
 * Runs the fortune wheel scene. It loads the reward table from the server, picks a reward by a
 * percent roll and turns the wheel until it lands on that sector. It then adds the reward times
 * the day count to the credits and counts the shown total up to it. Update drives the spin through
 * the shared m_State, m_Angle, m_AngleTarget, m_Speed and m_Acceleration. It also counts down the
 * cooldown that the server reports, then turns the spin button back on.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CFortuneWheel : MonoBehaviour
{
	public Transform			Wheel					 = null;
	public Button               SpinButton				 = null;
	public Button               StopButton				 = null;
    public GameObject           TimeImage                = null;
    public Text                 TimeText                 = null;
    public Text                 TimeTextBg               = null;
    public Text                 CreditsText              = null;

	public AudioClip			BackClose				 = null;
	public AudioClip			GainedReward			 = null;
	public AudioClip			ButtonStartPressed		 = null;
	public AudioClip			ButtonStopPressed		 = null;

	public int					RewardsCount			 = 16;
	public int					TurnsCount				 = 3;

	public float				SpeedMax				 = 200.0f;
	public float				AccelerationDistance	 = 10f;

	public float				GainCreditsTime			 = 0.1f;
	public float				CreditsDeltaFactor		 = 10.0f;

	public float                ExitTimeout              = 1.0f;

	public List<GameObject>     RewardDays               = null;

	private AudioSource			m_Audio					 = null;
	private float				m_Time					 = 0.0f;

	private float				m_SectorAngle			 = 0.0f;

	private EWheelState			m_State					 = EWheelState.STATE_Idle;
	private float				m_Acceleration			 = 0.0f;
	private float				m_Speed					 = 0.0f;
	private float				m_SpeedMax				 = 0.0f;
	private float				m_Angle					 = 0.0f;
	private float				m_AngleTarget			 = 0.0f;
	private int					m_Index					 = 0;
	private int					m_TargetIndex			 = 0;

	private List<CWheelData>	m_WheelData				 = null;

	private int					m_Credits				 = 0;
	private int					m_RewardDay				 = 1;

	private float				m_FortuneWheelTime		 = 0.0f;
	private int					m_FortuneWheelReward	 = 0;
																
	private	bool				m_IsInitialized			 = false;

	private float				FullAngle                = 360.0f;
	private int					m_RewardValue            = 100;
    private int                 MsecInSec                = 1000;
	private long                DebugFortuneWheelPeriod  = 10000L;
						
	void Start()
	{
		m_Audio = GetComponent<AudioSource>();

		ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
		m_Credits = ObscuredPrefs.GetInt("Credits");
		SetCreditsText(m_Credits);

		m_WheelData = new List<CWheelData>();

		Init();
	}

	void Init()
	{
		new GetPropertyRequest().SetPropertyShortCode("FreeCredits").Send((GetPropertyResponse PropertyResponse) =>
		{
			if (PropertyResponse.HasErrors)
				return;

            foreach (GSData WheelDataEntity in PropertyResponse.Property.GetGSData("FortuneWheel").GetGSDataList("Rewards"))
            {
                m_WheelData.Add(new CWheelData(
                    (int)WheelDataEntity.GetInt("Value"),
                    (int)WheelDataEntity.GetInt("Percent"),
                    (int)WheelDataEntity.GetInt("WheelPos")));
            }

			// Rewards are sorted by Percent from high to low, so OnSpinButtonClick rolls the
			// likeliest entry first.
			m_WheelData = m_WheelData.OrderByDescending(x => x.Percent).ToList();
            UpdateFortuneWheelButtonState();
		});

		// With 16 rewards each sector is 22.5 degrees, and the jitter stays within ±7.5, so the
		// start angle always falls in the middle two thirds of a random sector.
		m_Index = UnityEngine.Random.Range(0, RewardsCount);
		m_SectorAngle = FullAngle / RewardsCount;
		float halfAngle = UnityEngine.Random.Range(-m_SectorAngle / 3, m_SectorAngle / 3);
		m_Angle = m_Index * m_SectorAngle + m_SectorAngle / 2 + halfAngle;

		RotateWheel(m_Angle);

	}

	// Update is called once per frame
	void Update()
	{
        if(m_FortuneWheelTime > 0.0f)
        {
            // Counts the server cooldown down each frame and turns the spin button back on once it
            // reaches zero.
            m_FortuneWheelTime -= Time.deltaTime;
            SetTimeText(m_FortuneWheelTime);
            if (m_FortuneWheelTime <= 0)
            {
                SetWheelButtonActive(true);
            }
        }

		float deltaTime = Time.deltaTime;
		switch (m_State)
		{
			case EWheelState.STATE_Idle: return;

			case EWheelState.STATE_Acceleration:

				if (m_Speed < m_SpeedMax)
				{
					m_Speed += deltaTime * m_Acceleration;
				}
				else
				{
					m_State = EWheelState.STATE_Deceleration;
					// Picks the deceleration that brings the current speed to zero over the
					// remaining angle, using v² = 2ad.
					m_Acceleration = CalculateAcceleration(m_Speed, m_AngleTarget - m_Angle);
				}

				break;

			case EWheelState.STATE_Deceleration:

				// Slows down only while a whole step stays well below the current speed, so the
				// speed never reaches zero or goes negative. The wheel then creeps on at a small
				// speed until it passes the target.
				if (deltaTime * m_Acceleration * 5 < m_Speed)
				{
					m_Speed -= deltaTime * m_Acceleration;
				}

				break;
		}

		m_Angle += (deltaTime * m_Speed);
		RotateWheel(m_Angle);

		if (m_Angle >= m_AngleTarget)
		{
			// Snaps to the exact target, then reduces the angle modulo 360 so the next absolute
			// target stays close by.
			RotateWheel(m_AngleTarget);
			m_Index = m_TargetIndex;
			m_Angle = m_AngleTarget % FullAngle;
			m_State = EWheelState.STATE_Idle;

			OnSpinFinished();
		}
	}

	public void OnSpinButtonClick()
	{
		//Определяем выигрыш
		m_TargetIndex = 8;
		// These are the fallback values used when no roll succeeds or the reward table has not
		// arrived yet.
		m_RewardValue = 100;
        
		foreach (CWheelData WheelData in m_WheelData)
		{
			// Each entry gets its own roll from 0 to 99, and the first entry that passes wins. For
			// example, an entry with Percent 50 passes 51 times in 100.
			if (UnityEngine.Random.Range(0, 100) <= WheelData.Percent)
			{
				m_RewardValue = WheelData.Reward;
				m_TargetIndex = WheelData.Index;
				break;
			}
		}

		float halfAngle = UnityEngine.Random.Range(-m_SectorAngle / 3, m_SectorAngle / 3);
		// The target is absolute and adds three full turns. Index 3 with no jitter gives 67.5 +
		// 1080 + 11.25 = 1158.75 degrees. Since m_Angle stays below 360 between spins, at least
		// about two turns always remain.
		m_AngleTarget = (m_TargetIndex) * m_SectorAngle + TurnsCount * FullAngle + m_SectorAngle / 2 + halfAngle;

		m_State = EWheelState.STATE_Acceleration;
		m_Speed = 0.0f;
		m_SpeedMax = SpeedMax;
		// With SpeedMax 200 and AccelerationDistance 10, a = 40000 / 20 = 2000 deg/s², so full
		// speed comes after about 0.1 s and about 10 degrees.
		m_Acceleration = CalculateAcceleration(m_SpeedMax, AccelerationDistance);

		// The event is sent without handling its response.
		new LogEventRequest().
			SetEventKey("USER_FREE_CREDITS_FORTUNE_SET_SPIN_TIME").
			Send(response =>
			{
			});

		SpinButton.gameObject.SetActive(false);
		m_Audio.PlayOneShot(ButtonStartPressed);
	}

	public void OnStopButtonClick()
	{
		m_State = EWheelState.STATE_Deceleration;

		float AngleDelta = m_AngleTarget - m_Angle;
		// Drops spare full turns so that no more than 540 degrees remain, keeping the same landing
		// spot modulo 360. For example, 900 becomes 540 and stays there.
		while (AngleDelta > FullAngle * 1.5f)
		{
			AngleDelta -= FullAngle;
		}
		m_AngleTarget = AngleDelta + m_Angle;

		m_Acceleration = CalculateAcceleration(m_Speed, m_AngleTarget - m_Angle);

		StopButton.interactable = false;
		m_Audio.PlayOneShot(ButtonStopPressed);
	}


	private void OnSpinFinished()
	{
		m_Audio.PlayOneShot(GainedReward);

		// m_RewardDay comes from the server's UserDayCount and is 1 until that reply arrives.
		int CreditsReward = m_RewardValue * m_RewardDay;
		AddCredits(CreditsReward);
		UpdateFortuneWheelButtonState();
	}

    public void OnExitButtonClick()
    {
        m_Audio.PlayOneShot(BackClose);
		// Delays the scene load by ExitTimeout so the close sound can play.
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			SceneManager.LoadScene("Lobby");
		}));
    }
	/////////////////////////////////////

	//Методы по вычислению

	private float CalculateAcceleration(float _Speed, float _Distance)
	{
		// A positive distance below one degree becomes 1, which keeps the result from growing
		// huge.
		_Distance = Mathf.Ceil(_Distance);
		return (_Speed * _Speed) / (2.0f * _Distance);
	}

	private void RotateWheel(float _Angle)
	{
		// Vector3.back turns the wheel clockwise as the angle grows.
		Wheel.transform.localEulerAngles = Vector3.back * _Angle;
	}

	/////////////////////////////////////

	//Методы по добавлению кредитов

	void AddCredits(int _Credits)
	{
		int CreditsSrc = m_Credits;
		m_Credits += _Credits;

		// The count-up adds a tenth of the reward per step. For example, a reward of 95 gives
		// steps of 10.
		int CreditsDelta = Mathf.CeilToInt((float)_Credits / CreditsDeltaFactor);

		ShowGainCreditsText(CreditsSrc, CreditsDelta);

		// Passes the new total, not the gained amount.
		UserManager.Instance.SaveUserStates(m_Credits);
	}

	private void SetCreditsText(int _Credits)
	{
		CreditsText.text = _Credits.ToString();
	}

	void ShowGainCreditsText(int _IncreaseCredits, int _CreditsDelta)
	{
		// Ends the count-up once the next value would pass the real total, and shows the exact
		// total instead. For example, from 0 with a reward of 95 it shows 0, 10, …, 90 and then
		// 95.
		if (_IncreaseCredits > m_Credits)
		{
			SetCreditsText(m_Credits);
			return;
		}

		SetCreditsText(_IncreaseCredits);

		// Each step schedules the next one after GainCreditsTime, so the display rises in steps of
		// _CreditsDelta.
		StartCoroutine(DelayAction(GainCreditsTime, () => ShowGainCreditsText(_IncreaseCredits + _CreditsDelta, _CreditsDelta)));
	}
	/////////////////////////////////////

	//Методы по устанвки текста и кнопки виртуального колеса
	IEnumerator DelayAction(float _DeltaTime, Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);

		_Callback.Invoke();
	}

    private void SetTimeText(float _TimeInSec)
    {
        if(_TimeInSec < 0)
        {
            _TimeInSec = 0.0f;
        }
        // Hours leaves out whole days, so a time of 24 hours or more wraps around.
        TimeSpan Time = TimeSpan.FromSeconds(_TimeInSec);
        string Text = String.Format("{0:D2}:{1:D2}:{2:D2}", Time.Hours, Time.Minutes, Time.Seconds);
        TimeText.text = Text;
        TimeTextBg.text = Text;
    }

    private void UpdateFortuneWheelButtonState()
    {
        
        new LogEventRequest().SetEventKey("USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME")
			.Send(response =>
			{
				if (!response.HasErrors)
				{
					GSData Result = response.ScriptData;

					// Both values are in milliseconds. A period of 86,400,000 with a delta of
					// 86,000,000 leaves 400 s, shown as 00:06:40.
					long SpinPeriod = (long)Result.GetLong("FortuneSpinPeriod");
					long SpinDelta = (long)Result.GetLong("FortuneSpinDeltaTime");

					// The wheel is ready once the time since the last spin is greater than the
					// period.
					if (SpinDelta > SpinPeriod)
					{
						m_FortuneWheelTime = 0.0f;
						SetWheelButtonActive(true);
					}
					else
					{
						m_FortuneWheelTime = (float)(SpinPeriod - SpinDelta) / MsecInSec;
						SetWheelButtonActive(false);
					}
					SetTimeText(m_FortuneWheelTime);
				}
			});

		// A separate request that sets the reward multiplier and marks the current day.
		new LogEventRequest().SetEventKey("USER_ENTRY_GET_TIME")
			.Send(response =>
			{
				if (!response.HasErrors)
				{
					m_RewardDay = (int)response.ScriptData.GetInt("UserDayCount");
					SetActiveRewardDay(m_RewardDay);
				}
			});
    }

    private void SetWheelButtonActive(bool _IsActive)
    {
        // The timer image is shown only while the wheel is locked.
        TimeImage.SetActive(!_IsActive);

        SpinButton.gameObject.SetActive(_IsActive);
        SpinButton.interactable = _IsActive;
        StopButton.interactable = _IsActive;
    }

	private void SetActiveRewardDay(int _Day)
	{
		// Days past the end mark the last element; day 0 or below marks none.
		_Day = Mathf.Min(_Day, RewardDays.Count);
		for (int Index = 0; Index < RewardDays.Count; Index++)
		{
			RewardDays[Index].SetActive(Index + 1 == _Day);	
		}
	}
	/////////////////////////////////////

	private enum EWheelState
	{
		STATE_Idle,
		STATE_Acceleration,
		STATE_Deceleration
	}
}
