/*
 * Drives the Main scene: menu and result panels, high score, sharing, the settings buttons and the
 * sound toggle. gameScore and gameState are static, so they carry over between scene loads. Play
 * resets the score and loads Game, and when the game scene sets STATE_GAME_OVER and loads Main
 * again, Start shows the results through GameOver instead of the start menu. Start also checks
 * Firebase dependencies and enables analytics collection once they are available. Sound state
 * lives in PlayerPrefs under SOUND_KEY, where 0 means on, which is also what a never-set key reads
 * as.
 */
using Firebase;
using Firebase.Analytics;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public Text overScoreText;
    public Text highestScoreText;

    public GameObject startPanel;

    public GameObject gameOverPanel;

    public GameObject rankPanel;

    public GameObject loadPanel;

    public GameObject infoPanel;

    public GameObject hightScoreAnim;

    public GameObject soundBtn;
    public GameObject infoBtn;

    public Sprite openSp;
    public Sprite closeSp;

    /// <summary>
    /// Static so that a run's score survives the switch back to Main; DropItemManager adds to it
    /// through AddScore.
    /// </summary>
    [HideInInspector]
    public static int gameScore = 0;

    /// <summary>
    /// Holds one of the STATE_ constants; Start and CloseOtherUI read it to decide which panel
    /// applies.
    /// </summary>
    [HideInInspector]
    public static int gameState = STATE_GAME_START_MENU;

    [HideInInspector]
    public const int STATE_GAME_START_MENU = 0;

    [HideInInspector]
    public const int STATE_GAME_PAUSE = 1;

    [HideInInspector]
    public const int STATE_GAME_RELIVE = 2;

    [HideInInspector]
    public const int STATE_GAME_OVER = 3;

    [HideInInspector]
    public const string HIGHEST_SCORE_KEY = "HighestScore";

    [HideInInspector]
    public const string SOUND_KEY = "SoundKey";

    [HideInInspector]
    public static Vector3 bgActivePos1 = new Vector3(0, 0, 0);

    [HideInInspector]
    public static Vector3 bgActivePos2 = new Vector3(12.5f, 0, 0);

    /// <summary>
    /// True while the settings buttons are spread out. The open and close coroutines flip it.
    /// </summary>
    private bool isSettingOpen = false;



    /// <summary>
    /// Holds the last CheckDependencies result; analytics is enabled only once it reports
    /// Available.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;


    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        // Fade steps happen once per frame, so this cap also limits how fast a fade can run.
        Application.targetFrameRate = 60;

        GameAds.Instance.InitAds();

    }

    // Use this for initialization
    void Start()
    {
        this.GetComponent<SceneFadeController>().FadeIn(null);

        // The record badge starts hidden and is shown only when GameOver finds a new record.
        hightScoreAnim.gameObject.SetActive(false);
        // Other states leave the panels as the scene has them.
        if (gameState == STATE_GAME_START_MENU)
        {

            ShowOrHideStartPanel(true);
            ShowOrHideGameOverPanel(false);

        }
        else if (gameState == STATE_GAME_OVER)
        {

            GameOver();
        }



        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        // When dependencies are missing, an async fix is tried and the status checked again. If it
        // is still unavailable, only an error is logged and analytics stays off.
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError(
                      "Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
    }


    void InitializeFirebase()
    {

        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

    }

    // Update is called once per frame
    void Update()
    {

    }

    /**
     * 开始游戏
     **/
    public void Play()
    {

        this.GetComponent<SceneFadeController>().FadeOut(FadeOutToPlay);
    }

    private void FadeOutToPlay()
    {
        // The score is reset only after the fade, just before the game scene loads.
        gameScore = 0;
        SceneManager.LoadScene("Game");
    }

    /**
    * 游戏结束
    **/
    public void GameOver()
    {

        ShowOrHideGameOverPanel(true);

        // A missing key reads as 0, so any positive first score counts as a record.
        int highestScore = PlayerPrefs.GetInt(HIGHEST_SCORE_KEY);

        overScoreText.text = gameScore.ToString();

        if (highestScore < gameScore)
        {
            PlayerPrefs.SetInt(HIGHEST_SCORE_KEY, gameScore);
            highestScore = gameScore;

            Vector3 v = hightScoreAnim.transform.position;
            // The badge x follows the score's digit count: 1.5 under 100, then 2.2, 2.9 and 3.6,
            // and 4.3 from 100000 up. A score of 2500 puts it at 2.9.
            if (gameScore < 100)
            {
                hightScoreAnim.transform.position = new Vector3(1.5f, v.y, v.z);
            }
            else if (gameScore < 1000)
            {
                hightScoreAnim.transform.position = new Vector3(2.2f, v.y, v.z);
            }
            else if (gameScore < 10000)
            {
                hightScoreAnim.transform.position = new Vector3(2.9f, v.y, v.z);
            }
            else if (gameScore < 100000)
            {
                hightScoreAnim.transform.position = new Vector3(3.6f, v.y, v.z);
            }
            else
            {
                hightScoreAnim.transform.position = new Vector3(4.3f, v.y, v.z);
            }

            hightScoreAnim.gameObject.SetActive(true);

            // The animation lives on a child named HightScoreImg and is started by its Play
            // trigger.
            Animator anim = hightScoreAnim.transform.FindChild("HightScoreImg").GetComponent<Animator>();
            anim.SetTrigger("Play");
        }

        highestScoreText.text = highestScore.ToString();

        // Every result is reported, record or not; the callback only logs the outcome.
        GameCenterManager.Instance.ReportScore(gameScore, ReportScoreCallback);

    }

    //上传分数回调
    private void ReportScoreCallback(bool isSucceed)
    {
        Debug.Log("---------GoogleGameLog 分数上传：" + isSucceed);
    }

    public void ShowRankUI()
    {

        RankManager.Instance.ShowLeaderBoard();
    }

    public void ShareFacebook()
    {

        //先登录再分享
        if (FacebookShareManager.Instance.FacebookIsLogin())
        {
            // When already logged in, the share starts at once. Otherwise login runs first, and
            // ShareLeaderboardLoginCallback starts the share on success.
            FacebookShareManager.Instance.FaceBookShareLeaderboard(this, ShareLeaderboardFacebookCallback);
        }
        else
        {
            FacebookShareManager.Instance.LoginFacebook(ShareLeaderboardLoginCallback);
        }

    }

    //分享Facebook登录回调
    public void ShareLeaderboardLoginCallback(bool isSucceed)
    {
        Debug.Log("---------GoogleGameLog ShareLeaderboardLoginCallback:" + isSucceed);

        if (isSucceed)
        {

            FacebookShareManager.Instance.FaceBookShareLeaderboard(this, ShareLeaderboardFacebookCallback);

        }
        else
        {
            //不做任何处理
        }

    }


    //分享Facebook排行榜回调
    public void ShareLeaderboardFacebookCallback(bool isSucceed, string res)
    {
        if (isSucceed)
        {
            // The loading panel is shown only for a successful result equal to "capture_success";
            // any other result or a failure hides it.
            if (res.Equals("capture_success"))
            {
                //是否是截图成功
                Debug.Log("---------GoogleGameLog Load:" + true);
                loadPanel.SetActive(true);
            }
            else
            {
                Debug.Log("---------GoogleGameLog Load:" + false);
                loadPanel.SetActive(false);
            }
        }
        else
        {
            Debug.Log("---------GoogleGameLog Load:" + false);
            loadPanel.SetActive(false);
        }

        Debug.Log("________ShareLeaderboardFacebookCallback isSucceed:" + isSucceed);
    }

    //点击其他地方关闭界面
    public void CloseOtherUI()
    {
        // Hides the panel that matches the current state; other states do nothing.
        if (gameState == STATE_GAME_START_MENU)
        {
            ShowOrHideStartPanel(false);
        }
        else if (gameState == STATE_GAME_OVER)
        {
            ShowOrHideGameOverPanel(false);
        }

    }

    public void ShowOrHideStartPanel(bool b)
    {

        startPanel.gameObject.SetActive(b);
    }

    public void ShowOrHideGameOverPanel(bool b)
    {

        gameOverPanel.gameObject.SetActive(b);
    }

    public void ShowOrHideRankPanel(bool b)
    {

        rankPanel.gameObject.SetActive(b);
    }

    public void AddScore(int s)
    {
        gameScore += s;
    }

    public void SetGameState(int state)
    {
        gameState = state;
    }

    public void BackHome()
    {
        // Returns to the start menu without reloading the scene, so the last run's score stays in
        // gameScore until Play resets it.
        SetGameState(STATE_GAME_START_MENU);
        ShowOrHideGameOverPanel(false);
        ShowOrHideStartPanel(true);
    }

    //设置按钮点击
    public void SettingClick()
    {

        // isSettingOpen changes inside the coroutines: it is set at the start of opening and
        // cleared at the end of closing.
        if (!isSettingOpen)
        {
            StartCoroutine(ButtonOpenAnim());
        }
        else
        {
            StartCoroutine(ButtonCloseAnim());
        }
    }

    private IEnumerator ButtonOpenAnim()
    {
        // The info button moves to x -1.5, and 0.1 s later the sound button moves to x -3; both
        // turn upright over 0.5 s.
        isSettingOpen = true;

        infoBtn.SetActive(true);
        iTween.MoveTo(infoBtn, new Vector3(-1.5f, -8.5f, 0), 0.5f);
        iTween.RotateTo(infoBtn, new Vector3(0, 0, 0), 0.5f);

        yield return new WaitForSeconds(0.1f);

        soundBtn.SetActive(true);
        iTween.MoveTo(soundBtn, new Vector3(-3f, -8.5f, 0), 0.5f);
        iTween.RotateTo(soundBtn, new Vector3(0, 0, 0), 0.5f);

    }

    private IEnumerator ButtonCloseAnim()
    {

        // Closing runs in reverse. The sound button heads back to x -4.5 turning to -180° and is
        // hidden after 0.1 s; the info button then follows and is hidden 0.2 s later, so the flag
        // clears about 0.3 s after the start.
        iTween.MoveTo(soundBtn, new Vector3(-4.5f, -8.5f, 0), 0.5f);

        //恢复角度
        iTween.RotateTo(soundBtn, new Vector3(0, 0, -180), 0.5f);

        yield return new WaitForSeconds(0.1f);

        soundBtn.SetActive(false);

        iTween.MoveTo(infoBtn, new Vector3(-4.5f, -8.5f, 0), 0.5f);
        iTween.RotateTo(infoBtn, new Vector3(0, 0, -180), 0.5f);

        yield return new WaitForSeconds(0.2f);

        infoBtn.SetActive(false);

        isSettingOpen = false;

    }

    //音效按钮
    public void SoundClick()
    {
        // 0 means sound on, so this branch turns it off; the sprite is changed to match the new
        // state.
        if (PlayerPrefs.GetInt(GameManager.SOUND_KEY) == 0)
        {
            //要关闭
            PlayerPrefs.SetInt(GameManager.SOUND_KEY, 1);

            soundBtn.gameObject.GetComponent<Image>().sprite = closeSp;

        }
        else
        {
            //要开启
            PlayerPrefs.SetInt(GameManager.SOUND_KEY, 0);

            soundBtn.gameObject.GetComponent<Image>().sprite = openSp;
        }
    }

    //点击教程按钮
    public void OpenInfo()
    {
        // Collapses the settings buttons before showing the info panel.
        StartCoroutine(ButtonCloseAnim());

        infoPanel.SetActive(true);
    }

    //关闭教程
    public void CloseInfo()
    {
        infoPanel.SetActive(false);

    }

    //跳转Google
    public void OpenGoogle()
    {
        Application.OpenURL("http://community.example/communities/000000000000");
    }

    //跳转FaceBook
    public void OpenFaceBook()
    {
        Application.OpenURL("http://fanpage.example/game-page/");
    }

    //跳转Twitter
    public void OpenTwitter()
    {
        Application.OpenURL("http://microblog.example/gamepage");
    }
}
