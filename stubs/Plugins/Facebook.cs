// Stand-in for Facebook sign-in (Facebook.Unity): initialising always succeeds; a login succeeds
// only when FACEBOOK_PROFILE holds the profile as JSON, which FB.API then answers with.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static string Profile { get { return Environment.GetEnvironmentVariable("FACEBOOK_PROFILE"); } }

        /// <summary>
        /// onHideUnity is ignored and onInitComplete runs at once, whereas the Facebook SDK
        /// initialises asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var profile = MiniJSON.Json.Deserialize(Profile) as Dictionary<string, object>;
            AccessToken.CurrentAccessToken = profile == null ? null : new AccessToken();
            var result = new Result { RawResult = profile == null ? "{\"cancelled\":true}" : "{}" };
            if (callback != null) callback(result);
        }

        /// <summary>
        /// query, method and formData are ignored, so every Graph call gets back the same profile;
        /// the SDK sends the request.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            string raw = IsLoggedIn ? Profile : "{\"error\":\"not logged in\"}";
            var result = new Result { RawResult = raw, ResultDictionary = IsLoggedIn ? MiniJSON.Json.Deserialize(raw) as Dictionary<string, object> : null };
            if (callback != null) callback(result);
        }
    }
}
