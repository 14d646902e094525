// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises on a later frame; a log-in
// answers on a later frame, with the access token of the Facebook user that the backend stand-in's
// server data names ("facebook": { "userId", "accessToken", "name" }), else with none.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        /// <summary>The logged-in user's token; null before a log-in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static bool s_Hooked;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                UnityEngine.EngineLoop.ResetHooks.Add(() => { IsInitialized = false; AccessToken.CurrentAccessToken = null; });
            }
            StubSupport.Later.Run(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            StubSupport.Later.Run(() =>
            {
                if (GameSparks.GSServer.Data()["facebook"] is JObject user)
                    AccessToken.CurrentAccessToken = new AccessToken { TokenString = (string)user["accessToken"], UserId = (string)user["userId"] };
                callback?.Invoke(new LoginResult());
            });
        }

        class LoginResult : ILoginResult
        {
            public AccessToken AccessToken => AccessToken.CurrentAccessToken;
            public string Error => null;
            public bool Cancelled => AccessToken == null;
        }
    }
}
