// A small working replacement for VK's OAuth and web API (oauth.vk.com, api.vk.com and its photo
// host), an HTTP server on 127.0.0.1. Its users, friendships, groups and earlier scores come from
// vkdata.json; every answer is computed from that state and the calls made so far, and each call is
// logged on one line. Photos are blank PNG placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace VkReplacement
{
    /// <summary>
    /// Grants a service token for any request with grant_type=client_credentials and never reads
    /// client_id or client_secret, whereas VK rejects an unknown app or a wrong secret.
    /// </summary>
    public class VkServer
    {
        public const string PhotoHost = "pp.userapi.com";
        readonly HttpListener listener = new HttpListener();
        readonly JObject data;
        readonly Dictionary<string, long> userTokens = new Dictionary<string, long>();
        readonly HashSet<string> serviceTokens = new HashSet<string>();
        int issued, requestsSent;

        VkServer(string dataFile) { data = JObject.Parse(File.ReadAllText(dataFile)); }

        /// <summary>Starts the server and points UNITY_WWW_HOSTS at it.</summary>
        public static VkServer Start(string dataFile)
        {
            var server = new VkServer(dataFile);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port;
            server.listener.Prefixes.Add(url + "/");
            server.listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", string.Join(";", new[] { "oauth.vk.com", "api.vk.com", PhotoHost }.Select(h => h + "=" + url)));
            return server;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                byte[] body;
                string type = "application/json";
                lock (data)
                {
                    string path = context.Request.Url.AbsolutePath.Trim('/');
                    var query = context.Request.QueryString;
                    if (path.EndsWith(".png"))
                    {
                        int size = int.Parse(path.Substring(path.LastIndexOf('_') + 1).Replace(".png", ""));
                        body = new Texture2D(size, size).EncodeToPNG();
                        type = "image/png";
                    }
                    else
                    {
                        JObject answer;
                        try
                        {
                            answer = Answer(path.Replace("method/", ""), query);
                        }
                        catch (FormatException)
                        {
                            answer = Error(100, "One of the parameters specified was missing or invalid");
                        }
                        string shown = string.Join(" ", query.AllKeys.Where(k => k != "access_token" && k != "client_secret" && k != "v").Select(k => k + "=" + query[k]));
                        Engine.Print("vk: " + path.Replace("method/", "") + " " + shown + " -> " + (answer["error"] != null ? "error " + (answer["error"]["error_code"] ?? answer["error"]) : "ok"));
                        body = System.Text.Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
                    }
                }
                context.Response.ContentType = type;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static JObject Error(int code, string message)
        {
            return new JObject { ["error"] = new JObject { ["error_code"] = code, ["error_msg"] = message } };
        }

        static JObject Response(JToken response) { return new JObject { ["response"] = response }; }

        JObject User(long id) { return (JObject)data["users"].FirstOrDefault(u => (long)u["id"] == id); }

        IEnumerable<long> Friends(long id)
        {
            return data["friendships"].Where(p => (long)p[0] == id || (long)p[1] == id).Select(p => (long)p[0] == id ? (long)p[1] : (long)p[0]);
        }

        JObject Describe(long id, string fields)
        {
            var user = new JObject { ["id"] = id, ["first_name"] = User(id)["first_name"], ["last_name"] = User(id)["last_name"] };
            foreach (string size in new[] { "50", "100" })
                if ((fields ?? "").Split(',').Contains("photo_" + size))
                    user["photo_" + size] = "https://" + PhotoHost + "/" + id + "_" + size + ".png";
            return user;
        }

        JObject Answer(string method, System.Collections.Specialized.NameValueCollection query)
        {
            if (method == "access_token")
            {
                if (query["grant_type"] != "client_credentials")
                    return new JObject { ["error"] = "unsupported_grant_type" };
                string service = "service" + (++issued) + Guid.NewGuid().ToString("N");
                serviceTokens.Add(service);
                return new JObject { ["access_token"] = service, ["expires_in"] = 0 };
            }
            // Answers at once with a user token for user_id, or for the first user in vkdata.json
            // when none is given; VK's authorize instead shows a login and consent page and passes
            // the token back through a redirect.
            if (method == "authorize")
            {
                long id = string.IsNullOrEmpty(query["user_id"]) ? (long)data["users"][0]["id"] : long.Parse(query["user_id"]);
                if (User(id) == null)
                    return new JObject { ["error"] = "invalid_user" };
                string token = "user" + (++issued) + Guid.NewGuid().ToString("N");
                userTokens[token] = id;
                return new JObject { ["access_token"] = token, ["expires_in"] = 86400, ["user_id"] = id };
            }

            string given = query["access_token"];
            if (method.StartsWith("secure."))
            {
                if (given == null || !serviceTokens.Contains(given))
                    return Error(28, "Application authorization failed: method is unavailable without a service token.");
            }
            else if (given == null || !userTokens.ContainsKey(given))
                return Error(5, "User authorization failed: no access_token passed.");
            long me = given != null && userTokens.ContainsKey(given) ? userTokens[given] : 0;
            JObject scores = (JObject)data["scores"];

            switch (method)
            {
                case "users.get":
                    string ids = query["user_ids"] ?? query["user_id"];
                    IEnumerable<long> asked = string.IsNullOrEmpty(ids) ? new[] { me } : ids.Split(',').Select(long.Parse);
                    return Response(new JArray(asked.Where(id => User(id) != null).Select(id => Describe(id, query["fields"]))));
                case "friends.get":
                    long of = query["user_id"] != null ? long.Parse(query["user_id"]) : me;
                    var friends = Friends(of).Select(id => Describe(id, query["fields"]));
                    if (query["order"] == "name")
                        friends = friends.OrderBy(f => (string)f["first_name"], StringComparer.Ordinal).ThenBy(f => (string)f["last_name"], StringComparer.Ordinal);
                    var list = friends.Take(int.Parse(query["count"] ?? "5000")).ToList();
                    return Response(new JObject { ["count"] = Friends(of).Count(), ["items"] = new JArray(list) });
                case "groups.join":
                    var members = (JArray)data["groups"][query["group_id"] ?? ""];
                    if (members == null)
                        return Error(100, "One of the parameters specified was missing or invalid: group_id is undefined");
                    if (!members.Any(m => (long)m == me))
                        members.Add(me);
                    return Response(1);
                case "apps.getLeaderboard":
                    var players = query["global"] == "1" ? scores.Properties().Select(p => long.Parse(p.Name)) : Friends(me).Append(me);
                    var items = players.Where(id => scores[id.ToString()] != null).OrderByDescending(id => (int)scores[id.ToString()])
                        .Select(id => new JObject { ["score"] = scores[id.ToString()], ["user_id"] = id });
                    return Response(new JObject { ["count"] = items.Count(), ["items"] = new JArray(items) });
                case "secure.addAppEvent":
                    string player = query["user_id"];
                    int value = int.Parse(query["value"] ?? "0");
                    if (query["activity_id"] == "2" && (scores[player] == null || (int)scores[player] < value))
                        scores[player] = value;
                    return Response(1);
                case "apps.sendRequest":
                    if (User(long.Parse(query["user_id"] ?? "0")) == null)
                        return Error(100, "One of the parameters specified was missing or invalid: user_id is undefined");
                    return Response(++requestsSent);
                default:
                    return Error(3, "Unknown method passed.");
            }
        }
    }
}
