using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    [SerializeField]
    private GameLevelManager _glm;

    public bool IsAdReady()
    {
        return Advertisement.IsReady("rewardedVideo");
    }
    
    public void ShowRewardedAd()
    {
        // If no ad is ready, nothing is shown and no callback runs, so the level manager is never
        // told.
        if (IsAdReady())
        {
            // Show with specific placement:
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    //Events after ad closed
    private void HandleShowResult(ShowResult result)
    {
        //Will increment the rating and add the hint to the player
        if (result == ShowResult.Finished)
        {
            // Only a fully watched ad is rewarded; skips and failures are not.
            _glm.AfterAdFinishedSuccessfully();
        }
        else //play without compensation, because the ad was not finished or other problems
        {
            _glm.AfterAdFinished();
        }
    }
}
