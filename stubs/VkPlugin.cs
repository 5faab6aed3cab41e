// Stand-in for the VK Unity plugin (com.playGenesis.VkUnityPlugin), written from the game's calls.
// Login is a plain sign-in stand-in: it signs in the user that the setting VK_USER_ID names (the
// data's first user by default) by asking the VK API replacement (VkReplacement.cs) for a user token.
// Call sends the request to VK's web API through WWW in a coroutine, so the callback comes on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class VKToken
    {
        public string access_token;
        public string user_id;
    }

    public class VKError
    {
        public long error_code;
        public string error_msg;
    }

    public class VKRequest
    {
        public string url;
        public Action<VKRequest> CallBackFunction;
        public string response;
        public VKError error;
    }

    public class VKUser
    {
        public long id;
        public string first_name, last_name, photo_50, photo_100;

        public static VKUser Deserialize(object user)
        {
            var fields = (Dictionary<string, object>)user;
            Func<string, string> text = key => fields.TryGetValue(key, out object v) ? v as string : null;
            return new VKUser { id = Convert.ToInt64(fields["id"]), first_name = text("first_name"), last_name = text("last_name"), photo_50 = text("photo_50"), photo_100 = text("photo_100") };
        }
    }

    public class VkApi : MonoBehaviour
    {
        public static VkApi VkApiInstance;
        public static VKToken CurrentToken = new VKToken();

        public event Action LoggedIn;
        public event Action LoggedOut;

        public bool IsUserLoggedIn { get { return CurrentToken.access_token != null; } }

        void Awake()
        {
            VkApiInstance = this;
        }

        public void Login() { StartCoroutine(SignIn()); }

        IEnumerator SignIn()
        {
            var www = new WWW("https://oauth.vk.com/authorize?response_type=token&user_id=" + Environment.GetEnvironmentVariable("VK_USER_ID"));
            yield return www;
            var answer = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
            if (answer == null || !answer.ContainsKey("access_token"))
            {
                Debug.Log("VK sign-in failed: " + (www.error ?? www.text));
                yield break;
            }
            CurrentToken = new VKToken { access_token = answer["access_token"].ToString(), user_id = answer["user_id"].ToString() };
            if (LoggedIn != null)
                LoggedIn();
        }

        public void Logout()
        {
            CurrentToken = new VKToken();
            if (LoggedOut != null)
                LoggedOut();
        }

        public void Call(VKRequest request) { StartCoroutine(Send(request)); }

        IEnumerator Send(VKRequest request)
        {
            string token = IsUserLoggedIn ? "&access_token=" + CurrentToken.access_token : "";
            var www = new WWW("https://api.vk.com/method/" + request.url + (request.url.Contains("?") ? "&" : "?") + "v=5.60" + token);
            yield return www;
            request.response = www.text;
            var answer = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
            if (answer == null || answer.ContainsKey("error"))
            {
                var error = answer?["error"] as Dictionary<string, object>;
                request.error = new VKError { error_code = error != null ? (long)error["error_code"] : 0, error_msg = error != null ? error["error_msg"].ToString() : www.error };
            }
            request.CallBackFunction?.Invoke(request);
        }
    }
}

namespace com.playGenesis.VkUnityPlugin.MiniJSON
{
    /// <summary>Hands on to Json.NET: objects, lists, long, double, string, bool and null; null for empty or bad text.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                return Plain(JToken.Parse(json));
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array:
                    return token.Select(Plain).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                    return null;
                default:
                    // A string in ISO date form arrives here as a DateTime, because JToken.Parse
                    // reads dates by default, while the MiniJSON parser returns every string as a
                    // string.
                    return ((JValue)token).Value;
            }
        }
    }
}
