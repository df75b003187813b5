// Stand-in for the Umeng analytics plug-in (Umeng.Analytics, Umeng.GA): writes each event to the log.
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        protected static void Event(string what) { Debug.Log("Umeng: " + what); }

        public static void Start(string appKey, string channelId) { Event("start appKey=" + appKey + " channel=" + channelId); }
        public static void onPause() { Event("pause"); }
        public static void onResume() { Event("resume"); }
        public static void onKillProcess() { Event("kill process"); }
    }

    public class GA : Analytics
    {
        public static void StartLevel(string level) { Event("start level " + level); }
    }
}
