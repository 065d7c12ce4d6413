// Stand-in for Firebase (app, analytics, remote config): no server; analytics events go to the host's reports, and a fetch brings no remote values, so the defaults stand.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public static class FirebaseApp
    {
        /// <summary>
        /// Always answers Available at once, with no check, unlike Firebase, which checks the
        /// device's Google Play services.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        readonly string text;
        public Parameter(string parameterName, string parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, long parameterValue) : this(parameterName, parameterValue.ToString()) { }
        public Parameter(string parameterName, double parameterValue) : this(parameterName, parameterValue.ToString()) { }
        public override string ToString() => text;
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        public static void LogEvent(string name, params Parameter[] parameters) =>
            Host.Report("analytics " + name + string.Concat(parameters.Select(_p => " " + _p)));

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            LogEvent(name, new Parameter(parameterName, parameterValue));
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public DateTime FetchTime { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static IDictionary<string, object> defaults = new Dictionary<string, object>();
        public static ConfigInfo Info { get; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> defaultValues) => defaults = defaultValues;

        public static Task FetchAsync(TimeSpan cacheExpiration) => Task.Run(() =>
        {
            Info.FetchTime = DateTime.Now;
            Info.LastFetchStatus = LastFetchStatus.Success;
        });

        /// <summary>
        /// Always false, so fetched values are never activated and GetValue keeps returning the
        /// defaults.
        /// </summary>
        public static bool ActivateFetched() => false;

        public static ConfigValue GetValue(string key) =>
            new ConfigValue { StringValue = defaults.TryGetValue(key, out object _value) ? _value.ToString() : string.Empty };
    }
}
