// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises on a later frame and is
// never logged in; a log-in answers on a later frame with no access token.
using System;
using System.Collections.Generic;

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
        /// <summary>The logged-in user's token; null, since no one logs in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            StubSupport.Later.Run(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            StubSupport.Later.Run(() => callback?.Invoke(new LoginResult()));
        }

        class LoginResult : ILoginResult
        {
            public AccessToken AccessToken => null;
            public string Error => null;
            public bool Cancelled => true;
        }
    }
}
