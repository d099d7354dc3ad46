// Stand-in for the ad service (UnityEngine.Advertisements). No ad is shown: it acts as a test ad
// that is always ready and ends at once with Finished, unless a test's own call set NextResult.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>How the next ad ends; only a test sets it.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("ad: " + placementId + " " + NextResult);
            options.resultCallback?.Invoke(NextResult);
        }
    }
}
