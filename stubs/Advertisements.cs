// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service: ready once initialised; an ad
// that shows is a printed line, and a video shown with ShowOptions reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) { initialized = true; }
        public static bool IsReady() => initialized;
        public static bool IsReady(string placementId) => initialized;
        public static void Show() { Console.WriteLine("Unity Ads: a video ad shows"); }
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Unity Ads: the " + placementId + " video shows");
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
