/*
 * Keeps the ad settings: an on/off flag, a banner change period and four lists of ad network keys,
 * one per placement group. FillProperties rebuilds a given list from GameSparks data, keeping only
 * keys whose value is boolean true. GetProperties hands out a list by group name, and
 * FinishedLoaded raises OnFinishedLoaded for any listeners.
 */
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;

public class CAdsSystemProperties : CSingleton<CAdsSystemProperties>
{
	public static string BannerAdMobID = "AdMob";
	public static string BannerMobFoxtID = "MobFox";

	public static string InterChartboostID = "ChartboostDefault";
	public static string InterFacebookAdsID = "Facebook";

	public static string VideoAppLovinID = "AppLovin";
	public static string VideoUnityAdsID = "Unity";
	public static string VideoChartboostID = "ChartboostGameScreen";
	public static string StartAppID = "StartApp";
	//*************************************************************
	private bool IsActive = true;
	private int ChangeBannerPeriod = 30;
	//*************************************************************
	private bool m_IsActive = true;
	private int m_ChangeBannerPeriod = 30;
	//*************************************************************
	private List<string> m_Banners = new List<string>();
	private List<string> m_StartSlot = new List<string>();
	private List<string> m_AfterBonus = new List<string>();
	private List<string> m_ExitApp = new List<string>();
	//*************************************************************
	public event Action OnFinishedLoaded;
	//*************************************************************
	public bool IsAdsActive()
	{
		return m_IsActive;
	}
	//*************************************************************
	public int GetChangeBannerPeriod()
	{
		return m_ChangeBannerPeriod;
	}
	//*************************************************************
	public List<string> GetProperties(string _GroupID)
	{
		// Names must match exactly, including case. Any other group name returns null, so callers
		// must check before iterating.
		switch (_GroupID)
		{
			case "Banners": return m_Banners;
			case "StartSlot": return m_StartSlot;
			case "AfterBonus": return m_AfterBonus;
			case "ExitApp": return m_ExitApp;
		}
		return null;
	}
	//*************************************************************
	private void FillProperties(GameSparks.Core.GSData _Data, List<string> _Properties)
	{
		if (_Data == null)
		{
			return;
		}

		// The list is cleared before the active check, so with ads off it ends up empty rather
		// than keeping earlier entries. A null _Data leaves it untouched.
		_Properties.Clear();
		if (!m_IsActive)
		{
			return;
		}

		foreach (var Property in _Data.BaseData)
		{
			// Only values that are real booleans set to true count, so {AdMob: true, MobFox:
			// false, Unity: 1} gives [AdMob].
			if (Property.Value.GetType() == typeof(bool) && (bool)Property.Value)
			{
				_Properties.Add(Property.Key);
			}
		}
	}
	//*************************************************************
	private void FinishedLoaded()
	{
		if (OnFinishedLoaded != null)
		{
			OnFinishedLoaded();
		}
	}
}
