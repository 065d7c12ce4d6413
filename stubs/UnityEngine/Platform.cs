// Stand-in for the Unity engine's Android bridge and its Social API (a local player who signs in; best scores kept per board).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        /// <summary>
        /// Reads no Java field. Asking for a string gives the dotted name itself, and any other
        /// type gets a new object named by it, cast to T.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            string _field = className + "." + fieldName;
            return (T)(typeof(T) == typeof(string) ? _field : (object)new AndroidJavaObject(_field));
        }

        public void Call(string methodName, params object[] args) => Call<AndroidJavaObject>(methodName, args);

        // Setters keep their value (putExtra under its key, a later one replacing an earlier); startActivity hands the intent to the host.
        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "startActivity") Host.Report("startActivity " + args[0]);
            else values[methodName == "putExtra" ? (string)args[0] : methodName] = args[args.Length - 1];
            // Every call returns this object itself, whatever the Java method would return.
            return (T)(object)this;
        }

        public override string ToString() => className + string.Concat(values.Select(_v => " [" + _v.Key + "=" + _v.Value + "]"));
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        internal static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        public static ILocalUser localUser { get; } = new LocalUser();

        static Social()
        {
            Host.resets.Add(() =>
            {
                bestScores.Clear();
                ((LocalUser)localUser).authenticated = false;
            });
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bestScores[board] = Math.Max(score, bestScores.GetValueOrDefault(board));
            callback(true);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    class LocalUser : ILocalUser
    {
        public bool authenticated { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}
