// Stand-ins for the ad, Google Play Games and Facebook services: nothing is sent anywhere, each
// call prints what it did and answers as the service would on success.
using System.Collections;
using UnityEngine;

public class GameAds
{
    public delegate void ShowRewardedAdCallback(bool isSucceed);

    private bool initialised;

    public static GameAds Instance { get; } = new GameAds();

    public void InitAds()
    {
        initialised = true;
    }

    public bool AdsIsReady()
    {
        return initialised;
    }

    public void ShowRewardedAd(ShowRewardedAdCallback callback)
    {
        Debug.Log("rewarded ad shown");
        callback(true);
    }
}

public class GameCenterManager
{
    public delegate void ReportScoreCallback(bool isSucceed);

    public static GameCenterManager Instance { get; } = new GameCenterManager();

    public void ReportScore(int score, ReportScoreCallback callback)
    {
        Debug.Log("score reported: " + score);
        callback(true);
    }
}

public class RankManager
{
    public static RankManager Instance { get; } = new RankManager();

    public void ShowLeaderBoard()
    {
        Debug.Log("leaderboard shown");
    }
}

public class FacebookShareManager
{
    public delegate void LoginFacebookCallback(bool isSucceed);
    public delegate void FaceBookShareLeaderboardCallBack(bool isSucceed, string res);

    private bool loggedIn;

    public static FacebookShareManager Instance { get; } = new FacebookShareManager();

    public bool FacebookIsLogin()
    {
        return loggedIn;
    }

    public void LoginFacebook(LoginFacebookCallback callback)
    {
        Debug.Log("logged in to Facebook");
        loggedIn = true;
        callback(true);
    }

    public void FaceBookShareLeaderboard(MonoBehaviour behaviour, FaceBookShareLeaderboardCallBack callback)
    {
        behaviour.StartCoroutine(Share(callback));
    }

    private IEnumerator Share(FaceBookShareLeaderboardCallBack callback)
    {
        yield return null;
        callback(true, "capture_success");
        yield return new WaitForSeconds(1);
        callback(true, "share_success");
    }
}
