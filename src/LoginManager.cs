using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections.Generic;
using Facebook.Unity;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Handles guest sign-in with GameSparks and passes the result to one stored callback.
/// </summary>
public class LoginManager : MonoBehaviour
{

	private string TestAccessToken = "YOUR_FACEBOOK_TEST_ACCESS_TOKEN";

	//This is called at the end of this script to complete the login process
	private Action<bool> m_Callback = null;

	//Called by the app, if player logins with guests
    public void GuestAutorization(Action<bool> _Callback)
	{
		//Save the callback, to call it later
		m_Callback = _Callback;
		//Call the guest login
		new DeviceAuthenticationRequest()
				.SetDisplayName("Guest")
				.Send((response) => {
					// On failure the stored callback gets false and no user data is loaded.
					if (response.HasErrors)
					{
                        m_Callback(false);
						return;
					}
			
                    // The saved callback is handed on, so the caller hears back only after the
                    // user data refresh.
                    UserManager.Instance.UpdateInformation(m_Callback);
				});
    }

	public void CallFBInit(Action<bool> _Callback, bool NeedInit)
	{
		m_Callback = _Callback;
		if (!NeedInit)
		{
			m_Callback(false);
			return;
		}

		if (!FB.IsInitialized)
			FB.Init(OnInitComplete, OnHideUnity);
		else
			OnInitComplete();
	}

	private void OnInitComplete()
	{
		CallFBLogin();
	}

	private void OnHideUnity(bool isGameShown)
	{
		//Log isGameShown
		Debug.Log("Is game showing? " + isGameShown);
	}

	void CallFBLogin()
	{
		FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, (ILoginResult result) => {
			if (!FB.IsLoggedIn || result.AccessToken == null)
			{
				m_Callback(false);
				return;
			}

			SendFacebookConnectRequest(result.AccessToken.TokenString);
		});
	}

	//Sending a request to GameSparks
	private void SendFacebookConnectRequest(string _AccessToken)
	{
		// Reports through m_Callback, so that must already be set by a login call before this
		// runs.
		new FacebookConnectRequest()
				.SetAccessToken(_AccessToken)
				.SetSyncDisplayName(true)
				.SetSwitchIfPossible(true)
				.Send((response) => {
					if (response.HasErrors)
					{
						Debug.Log("Something failed when connecting with Facebook " + response.Errors);

						//Calling back with error
						m_Callback(false);
						return;
					}

					
					//Save login with FB
					if(!ObscuredPrefs.GetBool("FacebookLoged", false))
					{
						// Written only when not yet set, so repeat logins skip the write.
						ObscuredPrefs.SetBool("FacebookLoged", true);
						ObscuredPrefs.Save();
					}
					
					UserManager.Instance.SetNeedFBConnect(true);
                    UserManager.Instance.UpdateInformation(m_Callback);
				});
	}
}
