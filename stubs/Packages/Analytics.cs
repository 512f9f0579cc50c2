// Stand-in for Unity Analytics (UnityEngine.Analytics): CustomEvent sends nothing;
// DataPrivacy answers the opt-out status and the opt-out page's address from analytics-settings.json, whose
// address points at this machine.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return AnalyticsResult.Ok;
        }
    }

    public static class DataPrivacy
    {
        class Settings
        {
            public bool optedOut = false;
            public string optOutUrl = "";
        }

        static Settings Read()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "analytics-settings.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path)) : new Settings();
        }

        /// <summary>
        /// Both fetch methods call back before they return, where Unity's call back only after a
        /// web request completes.
        /// </summary>
        public static void FetchOptOutStatus(Action<bool> optOutAction = null)
        {
            if (optOutAction != null) optOutAction(Read().optedOut);
        }

        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            Settings settings = Read();
            if (!string.IsNullOrEmpty(settings.optOutUrl)) success(settings.optOutUrl);
            else if (failure != null) failure("no opt-out address is set");
        }
    }
}
