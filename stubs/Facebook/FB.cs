// Stand-in for the Facebook SDK's FB: sign-in, Graph queries and feed share answered from facebook.json in the services folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook.Unity {
    public static class FB {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        static int postCount;

        internal static void ResetState() {
            IsInitialized = false;
            IsLoggedIn = false;
            postCount = 0;
        }

        static string AccountPath {
            get { return StubServices.PathOf("facebook.json"); }
        }

        /// <summary>The account file, or null when it is missing or unreadable.</summary>
        static JsonNode Account() {
            if (!File.Exists(AccountPath)) return null;
            try { return JsonNode.Parse(File.ReadAllText(AccountPath)); } catch (JsonException) { return null; }
        }

        static string Str(JsonNode n, string key) {
            JsonNode v = n?[key];
            return v == null ? null : v.ToString();
        }


        /// <summary>
        /// onHideUnity is never called in this stub, unlike the Facebook SDK, which calls it when
        /// its own UI hides or shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null) {
            StubServices.Later(() => {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// Empty in this stub; the Facebook SDK's ActivateApp logs an app-activation event.
        /// </summary>
        public static void ActivateApp() {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// In this stub it works the same as the read-permission login and reports every requested
        /// permission as granted, whereas the SDK asks the user for them.
        /// </summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
            LogIn(permissions, callback);
        }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
            List<string> perms = permissions == null ? new List<string>() : permissions.ToList();
            StubServices.Later(() => {
                var result = new FacebookResult();
                JsonNode me = Account()?["me"];
                if (me == null) {
                    result.Error = "No Facebook account (" + AccountPath + " missing)";
                } else {
                    IsLoggedIn = true;
                    var raw = new JsonObject {
                        ["user_id"] = Str(me, "id"),
                        ["access_token"] = "stub-token-" + Str(me, "id"),
                        ["permissions"] = new JsonArray(perms.Select(p => (JsonNode)JsonValue.Create(p)).ToArray())
                    };
                    result.RawResult = raw.ToJsonString();
                }
                if (callback != null) callback(result);
            });
        }

        public static void LogOut() {
            IsLoggedIn = false;
        }

        static readonly Regex ListQuery = new Regex(@"(invitable_friends|friends)\.limit\((\d+)\)");

        /// <summary>
        /// method is ignored, and only /me and /me/picture are answered from the account file; the
        /// SDK sends the query to the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) {
            StubServices.Later(() => {
                FacebookResult result = Graph(query ?? string.Empty);
                if (callback != null) callback(result);
            });
        }

        static FacebookResult Graph(string query) {
            var result = new FacebookResult();
            JsonNode account = Account();
            JsonNode me = account?["me"];
            if (!IsLoggedIn || me == null) {
                result.Error = "Not logged in";
                return result;
            }
            string path = query.Split('?')[0];
            if (path == "/me/picture") {
                string pic = Str(me, "picture");
                string file = pic == null ? null : StubServices.PathOf(pic.StartsWith("file://") ? new Uri(pic).LocalPath : pic);
                if (file == null || !File.Exists(file)) {
                    result.Error = "No picture";
                    return result;
                }
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                result.Texture = tex;
                result.RawResult = new JsonObject { ["url"] = new Uri(Path.GetFullPath(file)).AbsoluteUri }.ToJsonString();
                return result;
            }
            if (path == "/me") {
                Match m = ListQuery.Match(query);
                if (m.Success) {
                    string list = m.Groups[1].Value;
                    int limit = int.Parse(m.Groups[2].Value);
                    var data = new JsonArray();
                    if (account[list] is JsonArray users)
                        foreach (JsonNode u in users.Take(limit)) data.Add(u?.DeepClone());
                    result.RawResult = new JsonObject {
                        ["id"] = Str(me, "id"),
                        [list] = new JsonObject { ["data"] = data }
                    }.ToJsonString();
                } else {
                    result.RawResult = me.ToJsonString();
                }
                return result;
            }
            result.Error = "Unsupported query " + query;
            return result;
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback) {
            JsonNode me = Account()?["me"];
            if (me == null) {
                StubServices.Later(() => { if (callback != null) callback(new FacebookResult { Error = "No Facebook account (" + AccountPath + " missing)" }); });
                return;
            }
            string postId = (Str(me, "id") ?? "0") + "_" + (++postCount);
            EngineHost.Print("Facebook post: " + link + " \"" + linkName + "\" " + linkCaption + " - " + linkDescription + (picture != null ? " picture " + picture : ""));
            StubServices.Later(() => {
                var result = new FacebookResult { RawResult = new JsonObject { ["id"] = postId }.ToJsonString() };
                if (callback != null) callback(result);
            });
        }
    }
}
