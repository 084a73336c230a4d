// Stand-in for the Facebook SDK (Facebook.Unity.FB, AccessToken): no account or network. It holds one
// stand-in user and that user's friend ids, set by the host's options or a test's call. Login
// succeeds as that user unless a test has set CancelLogins; API answers the profile, friends and
// picture queries from that data. The result interfaces and delegates are src/Facebook/Unity's.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
    }

    public static class FB
    {
        public static string UserId = "10001";
        public static string UserName = "Stand-in Player";
        public static List<string> FriendIds = new List<string>();
        public static bool CancelLogins;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result();
            if (CancelLogins) result.Cancelled = true;
            else AccessToken.CurrentAccessToken = result.AccessToken = new AccessToken { UserId = UserId };
            Engine.Log("facebook login " + (CancelLogins ? "cancelled" : UserId));
            callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Engine.Log("facebook logout");
        }

        /// <summary>Answers "/me?fields=id,name,friends" and "/ID/picture...".</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result();
            if (!IsLoggedIn) result.Error = "not logged in";
            else if (query.Contains("/picture")) result.Texture = new Texture2D(50, 50);
            else if (query.StartsWith("/me"))
            {
                List<object> friends = FriendIds.Select(id => (object)new Dictionary<string, object> { { "id", id } }).ToList();
                result.ResultDictionary = new Dictionary<string, object> {
                    { "id", UserId }, { "name", UserName },
                    { "friends", new Dictionary<string, object> { { "data", friends } } } };
            }
            else result.Error = "unknown query " + query;
            callback(result);
        }

        /// <summary>A test's call: signed out, not initialized, the default user without friends.</summary>
        public static void ResetStandIn()
        {
            AccessToken.CurrentAccessToken = null;
            IsInitialized = false; CancelLogins = false;
            UserId = "10001"; UserName = "Stand-in Player"; FriendIds = new List<string>();
        }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public IList<object> ResultList { get; set; }
        public Texture2D Texture { get; set; }
    }
}
