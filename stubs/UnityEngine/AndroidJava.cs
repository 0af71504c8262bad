// Stand-in for UnityEngine's AndroidJavaObject/AndroidJavaClass: a plain model of the phone classes the scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Modelled: android.content.Intent (setAction, putExtra, setType, ACTION_SEND, EXTRA_STREAM/TEXT/
    /// SUBJECT, createChooser), android.net.Uri.parse, com.unity3d.player.UnityPlayer.currentActivity
    /// (startActivity prints the chooser and its intent; getContentResolver) and
    /// android.provider.Settings$Secure.getString(resolver, "android_id") (a random 16-hex-digit id,
    /// made once and kept in EngineHost.DataPath/android_id). Anything else returns default values.
    /// </summary>
    public class AndroidJavaObject
    {
        const string Intent = "android.content.Intent";
        static readonly Dictionary<string, string> intentStatics = new Dictionary<string, string>
        {
            { "ACTION_SEND", "android.intent.action.SEND" },
            { "ACTION_CHOOSER", "android.intent.action.CHOOSER" },
            { "EXTRA_STREAM", "android.intent.extra.STREAM" },
            { "EXTRA_TEXT", "android.intent.extra.TEXT" },
            { "EXTRA_SUBJECT", "android.intent.extra.SUBJECT" },
            { "EXTRA_TITLE", "android.intent.extra.TITLE" },
            { "EXTRA_INTENT", "android.intent.extra.INTENT" },
        };

        static AndroidJavaObject activity;

        protected readonly string className;
        // state of an Intent / Uri object
        string action, type, uriText;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        /// <summary>
        /// Any class name and argument list are accepted here, and no Java object is made. The
        /// arguments are read only for android.net.Uri, whose first string becomes its text.
        /// Unity's constructor creates the Java object through JNI and throws AndroidJavaException
        /// when the class or constructor cannot be found.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (className == "android.net.Uri" && args != null && args.Length > 0) uriText = args[0] as string;
        }

        public override string ToString() => className == "android.net.Uri" ? uriText : className;

        static T As<T>(object o) => o is T t ? t : default(T);

        // ---- instance methods ----

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

        public T Call<T>(string methodName, params object[] args) => As<T>(Invoke(methodName, args));

        /// <summary>
        /// A method outside the few modelled ones returns null here without any error. Unity calls
        /// the Java method through JNI and throws AndroidJavaException when no such method exists.
        /// </summary>
        object Invoke(string m, object[] args)
        {
            args = args ?? new object[0];
            if (className == Intent)
            {
                switch (m)
                {
                    case "setAction": action = args.Length > 0 ? args[0] as string : null; return this;
                    case "setType": type = args.Length > 0 ? args[0] as string : null; return this;
                    case "putExtra": if (args.Length > 1 && args[0] is string k) extras[k] = args[1]; return this;
                }
                return null;
            }
            if (className == "com.unity3d.player.UnityPlayerActivity")
            {
                if (m == "getContentResolver") return new AndroidJavaObject("android.content.ContentResolver");
                if (m == "startActivity" && args.Length > 0 && args[0] is AndroidJavaObject i) { StartActivity(i); return null; }
                return null;
            }
            return null;
        }

        static string Extra(AndroidJavaObject i, string key) =>
            i.extras.TryGetValue(intentStatics[key], out object v) && v != null ? v.ToString() : null;

        static void StartActivity(AndroidJavaObject intent)
        {
            var sb = new StringBuilder();
            AndroidJavaObject target = intent;
            if (intent.action == intentStatics["ACTION_CHOOSER"])
            {
                sb.Append("[Android] Share chooser \"").Append(Extra(intent, "EXTRA_TITLE")).Append("\":");
                target = intent.extras.TryGetValue(intentStatics["EXTRA_INTENT"], out object inner) && inner is AndroidJavaObject innerIntent ? innerIntent : null;
            }
            else sb.Append("[Android] startActivity:");
            if (target != null)
            {
                sb.Append(" action=").Append(target.action);
                if (target.type != null) sb.Append(" type=").Append(target.type);
                string stream = Extra(target, "EXTRA_STREAM"), text = Extra(target, "EXTRA_TEXT"), subject = Extra(target, "EXTRA_SUBJECT");
                if (stream != null) sb.Append(" stream=").Append(stream);
                if (text != null) sb.Append(" text=").Append(text);
                if (subject != null) sb.Append(" subject=").Append(subject);
            }
            EngineHost.Print(sb.ToString());
        }

        // ---- static members (AndroidJavaClass) ----

        public T GetStatic<T>(string fieldName)
        {
            if (className == Intent && intentStatics.TryGetValue(fieldName, out string v)) return As<T>(v);
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                // The activity object is made once and then shared, so every read of
                // currentActivity gives the same C# instance. Unity hands back a new
                // AndroidJavaObject wrapper on each GetStatic call.
                if (activity == null) activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
                return As<T>(activity);
            }
            return default(T);
        }


        public T CallStatic<T>(string methodName, params object[] args) => As<T>(InvokeStatic(methodName, args));

        object InvokeStatic(string m, object[] args)
        {
            args = args ?? new object[0];
            if (className == Intent && m == "createChooser" && args.Length > 0)
            {
                var c = new AndroidJavaObject(Intent);
                c.action = intentStatics["ACTION_CHOOSER"];
                c.extras[intentStatics["EXTRA_INTENT"]] = args[0];
                c.extras[intentStatics["EXTRA_TITLE"]] = args.Length > 1 ? args[1] : null;
                return c;
            }
            if (className == "android.net.Uri" && m == "parse" && args.Length > 0)
                return new AndroidJavaObject("android.net.Uri", args[0] as string);
            if (className == "android.provider.Settings$Secure" && m == "getString" && args.Length > 1 && (args[1] as string) == "android_id")
                return AndroidId();
            return null;
        }

        static readonly object idLock = new object();

        static string AndroidId()
        {
            lock (idLock)
            {
                string dir = string.IsNullOrEmpty(EngineHost.DataPath) ? AppContext.BaseDirectory : EngineHost.DataPath;
                string file = Path.Combine(dir, "android_id");
                try
                {
                    if (File.Exists(file))
                    {
                        string s = File.ReadAllText(file).Trim();
                        if (s.Length == 16) return s;
                    }
                }
                catch (IOException) { }
                var b = new byte[8];
                System.Security.Cryptography.RandomNumberGenerator.Fill(b);
                string id = Convert.ToHexString(b).ToLowerInvariant();
                try { Directory.CreateDirectory(dir); File.WriteAllText(file, id); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                return id;
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
