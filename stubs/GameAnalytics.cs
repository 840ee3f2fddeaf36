// Stand-in for the GameAnalytics SDK's GameAnalytics class (its enums stay in src/Assets/GameAnalytics/Plugins):
// no analytics service is reached; each call prints one line.
using System;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => Console.WriteLine("[GameAnalytics] initialised");

        public static void NewDesignEvent(string eventName) => Console.WriteLine("[GameAnalytics] design event " + eventName);
    }
}
