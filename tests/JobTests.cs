/*
 * Plays the game end to end by sending text commands such as tap, shoot, wait and back through
 * Host.Run, then checks active scene objects, static game fields, saved PlayerPrefs and captured
 * console output. Each test starts from the same reset prefs and menu state, and most reach the
 * menu or the game through the shared helpers. Parallel runs are turned off because every test
 * shares the static game state, PlayerPrefs and the redirected Console. The last test starts the
 * built program as its own process and feeds it commands on standard input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of the game, played through the start program's scenes and commands.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Collects everything the game writes to Console, so tests can check logged sounds, ads,
    /// analytics, links and animator triggers. xUnit builds a new instance for each test, so each
    /// test gets a fresh writer.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Runs before every test and undoes whatever static or saved state an earlier test left
    /// behind.
    /// </summary>
    public JobTests()
    {
        Console.SetOut(output);
        Host.Register();
        // A value of 0 keeps sound on, so hit sounds are logged; the sound test shows that 1
        // silences them.
        PlayerPrefs.SetInt(GameManager.SOUND_KEY, 0);
        PlayerPrefs.SetInt(GameManager.HIGHEST_SCORE_KEY, 0);
        // Makes Main open on the start panel; the game-over tests set STATE_GAME_OVER instead
        // before loading Main.
        GameManager.gameState = GameManager.STATE_GAME_START_MENU;
    }

    /// <summary>
    /// Commands run one after another in the given order, so a wait advances time only after the
    /// taps listed before it.
    /// </summary>
    private static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Run(command);
        }
    }

    /// <summary>
    /// Only active objects count, so Assert.Null on this result means the object is either hidden
    /// or absent.
    /// </summary>
    private static GameObject Find(string name)
    {
        return Engine.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    private static void ToMenu()
    {
        // Every call reloads Main and then lets half a second pass before any further command
        // runs.
        Engine.Load("Main");
        Run("wait 0.5");
    }

    private static DropItemManager ToGame()
    {
        ToMenu();
        // Play leaves Main between 0.3 and 0.6 seconds after the tap, as the Play test shows, so
        // waiting 0.6 lands in the Game scene.
        Run("tap Play", "wait 0.6");
        return DropItemManager.Instance;
    }

    private static int Shootable()
    {
        // Row 0 is the bottom row. Returns the first column whose brick type is not 0, or -1 if
        // there is none. A new row has exactly one such brick.
        return DropItemManager.Instance.itemList[0].FindIndex(b => b.type != 0);
    }

    private static string Tag(int row, int column)
    {
        return DropItemManager.Instance.itemList[row][column].item.GetComponent<ItemInfo>().itemTag;
    }

    /// <summary>
    /// Shoots the bottom row's shootable brick until the rows meet the condition.
    /// </summary>
    private static void ShootUntil(Func<bool> condition)
    {
        // The condition is checked before each shot, so no shot is fired if it already holds. The
        // 300 cap turns an endless loop into a failed assertion.
        for (int i = 0; i < 300 && !condition(); i++)
        {
            Run("shoot " + Shootable());
        }
        Assert.True(condition());
    }

    [Fact]
    public void SplashShowsTwoSecondsThenFadesIntoMain()
    {
        Engine.Load("Splash");
        // At 1.95 seconds no fade has started; by 2.25 the fade panel is up in Splash, and by 2.55
        // Main has loaded.
        Run("wait 1.95");
        Assert.Null(Find("FadePanel"));
        Run("wait 0.3");
        Assert.Equal("Splash", Engine.Scene);
        Assert.NotNull(Find("FadePanel"));
        Run("wait 0.3");
        Assert.Equal("Main", Engine.Scene);
    }

    [Fact]
    public void MenuOpensWithStartPanelAdsAndAnalytics()
    {
        ToMenu();
        Assert.NotNull(Find("StartPanel"));
        Assert.Null(Find("GameOverPanel"));
        Assert.True(GameAds.Instance.AdsIsReady());
        Assert.Contains("analytics collection enabled: True", output.ToString());
    }

    [Fact]
    public void PlayFadesOutResetsScoreAndLoadsGame()
    {
        ToMenu();
        // A nonzero score proves that tapping Play resets it to 0.
        GameManager.gameScore = 30;
        Run("tap Play", "wait 0.3");
        Assert.Equal("Main", Engine.Scene);
        Run("wait 0.3");
        Assert.Equal("Game", Engine.Scene);
        Assert.Equal(0, GameManager.gameScore);
    }

    [Fact]
    public void NewGameHasTwentyStillRowsAndTheHand()
    {
        DropItemManager drop = ToGame();
        Assert.Equal(20, drop.itemList.Count);
        for (int i = 0; i < 20; i++)
        {
            // Rows are 2.5 units apart from y = 1: row 0 at 1, row 19 at 48.5.
            Assert.Equal(1 + 2.5f * i, drop.itemList[i][0].item.transform.position.y, 3);
            string[] tags = drop.itemList[i].Select(b => b.item.GetComponent<ItemInfo>().itemTag).ToArray();
            // Three empty bricks and one general or double brick per row means four columns, which
            // is also why other tests wrap columns with % 4.
            Assert.Equal(3, tags.Count(t => t == ItemInfo.EMPTY_ITEM_TAG));
            Assert.Single(tags, t => t == ItemInfo.GENERAL_ITEM_TAG || t == ItemInfo.DOUBLE_ITEM_TAG);
        }
        Run("wait 1");
        Assert.Equal(1, drop.itemList[0][0].item.transform.position.y);
        Vector3 hand = Find("Hand(Clone)").transform.position;
        // The hand sits 1.35 units right of the shootable brick, at y = -5.
        Assert.Equal(drop.itemList[0][Shootable()].item.transform.position.x + 1.35f, hand.x, 3);
        Assert.Equal(-5, hand.y);
    }

    [Fact]
    public void ShootingTurnsEmptyToGeneralAndScoresGeneral()
    {
        DropItemManager drop = ToGame();
        // The column next to the shootable one, wrapping around, is always empty. For example,
        // shootable column 3 gives column 0.
        int column = (Shootable() + 1) % 4;
        // Shooting an empty brick fills it with a general brick. It scores nothing and plays no
        // hit sound, but it does remove the hand and set the speed to -3.
        Run("shoot " + column);
        Assert.Null(Find("Hand(Clone)"));
        Assert.Equal(-3, drop.speed);
        Assert.Equal(ItemInfo.GENERAL_ITEM_TAG, Tag(0, column));
        Assert.Equal(0, GameManager.gameScore);
        Assert.DoesNotContain("sound Hit", output.ToString());

        // The second shot hits the now-general brick. It scores 10, empties the brick, spawns an
        // effect and logs a hit at pitch 1 with a volume from 0.6 to 0.9.
        Run("shoot " + column);
        Assert.Equal(10, GameManager.gameScore);
        Assert.Equal("10", drop.scoreText.text);
        Assert.Equal(ItemInfo.EMPTY_ITEM_TAG, Tag(0, column));
        Assert.NotNull(Find("GeneralEffect(Clone)"));
        Assert.Matches("sound Hit pitch 1 volume 0\\.[6-9]", output.ToString());

        float y = drop.itemList[0][0].item.transform.position.y;
        // Once the bottom row has moved up by more than one unit, the list still holds exactly 20
        // rows.
        ShootUntil(() => drop.itemList[0][0].item.transform.position.y > y + 1);
        Run("wait 0.1");
        Assert.Equal(20, drop.itemList.Count);
    }

    [Fact]
    public void DoubleBrickScoresAndTurnsGeneral()
    {
        DropItemManager drop = ToGame();
        // Shoots until the shootable brick of the bottom row is a double, then checks that one hit
        // scores 10 and leaves a general brick behind.
        ShootUntil(() => Tag(0, Shootable()) == ItemInfo.DOUBLE_ITEM_TAG);
        int column = Shootable();
        int score = GameManager.gameScore;
        Run("shoot " + column);
        Assert.Equal(score + 10, GameManager.gameScore);
        Assert.Equal(ItemInfo.GENERAL_ITEM_TAG, Tag(0, column));
    }

    [Fact]
    public void BulletGoesOnToTheNextRowOfItsColumn()
    {
        DropItemManager drop = ToGame();
        // Sets up a column with general bricks in rows 0 and 1 and an empty brick in row 2. One
        // bullet then clears both general bricks for 20 points, and row 2 moves down to index 0.
        ShootUntil(() => Tag(0, Shootable()) == ItemInfo.GENERAL_ITEM_TAG && Tag(1, Shootable()) == ItemInfo.GENERAL_ITEM_TAG
            && Tag(2, Shootable()) == ItemInfo.EMPTY_ITEM_TAG);
        int score = GameManager.gameScore;
        GameObject third = drop.itemList[2][0].item;
        Run("shoot " + Shootable());
        Assert.Equal(score + 20, GameManager.gameScore);
        Assert.Same(third, drop.itemList[0][0].item);
    }

    [Fact]
    public void FullEnergyFiresTheBlastAndTheGameCanEndAfterIt()
    {
        DropItemManager drop = ToGame();
        // With the energy bar empty, FireEnergy fires nothing.
        Run("tap FireEnergy");
        Assert.Null(Find("Blast(Clone)"));
        ShootUntil(() => ExController.Instance.IsEnergyFulled());
        Assert.Equal(355, Find("LeftBar").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(355, Find("RightBar").GetComponent<RectTransform>().sizeDelta.x);
        Assert.True(Find("FireButton").GetComponent<Button>().interactable);
        // At full energy the speed is -1.3 times the natural log of the score. For example, a
        // score of 100 gives about -5.99.
        Assert.Equal(-1.3f * Mathf.Log(GameManager.gameScore), drop.speed, 3);

        // While the game is paused by back, FireEnergy fires nothing either; the second back
        // resumes play.
        Run("back", "tap FireEnergy");
        Assert.Null(Find("Blast(Clone)"));
        Run("back");
        // Waits until the bottom row has come down to y 4 or lower before firing.
        while (drop.itemList[0][0].item.transform.position.y > 4)
        {
            Run("wait 0.25");
        }

        int score = GameManager.gameScore;
        // Rows whose bottom brick is at y 12 or below count as on screen; each one must add at
        // least 10 points.
        int onScreen = drop.itemList.Count(row => row[0].item.transform.position.y <= 12);
        Run("tap FireEnergy");
        Assert.Equal(-12, Find("Blast(Clone)").transform.position.y, 0);
        Assert.Equal(0, Find("LeftBar").GetComponent<RectTransform>().sizeDelta.x);
        Assert.False(Find("FireButton").GetComponent<Button>().interactable);
        // A game over requested while the blast runs does not stop the game at once. It stops
        // within the next 8 seconds, after the blast is gone.
        drop.GameOver();
        Assert.False(drop.isStop);

        Run("wait 2");
        Assert.Null(Find("Blast(Clone)"));
        Assert.True(GameManager.gameScore >= score + 10 * onScreen);
        Assert.False(drop.isFireStart);
        Run("wait 6");
        Assert.True(drop.isStop);
    }

    [Fact]
    public void GameOverOffersOneReviveThenGoesToMain()
    {
        DropItemManager drop = ToGame();
        // One shot and four seconds bring the game to a stop with the ads panel shown. Back
        // neither resumes the game nor hides the panel.
        Run("shoot " + Shootable(), "wait 4");
        Assert.True(drop.isStop);
        Assert.NotNull(Find("AdsPanel"));
        Run("back", "wait 1");
        Assert.True(drop.isStop);
        Assert.NotNull(Find("AdsPanel"));

        GameObject brick = drop.itemList[5][0].item;
        float y = brick.transform.position.y;
        // The rewarded ad raises the rows by 10 units, and play resumes so they fall again. The
        // second game over 6.6 seconds later goes straight to Main with no second offer.
        Run("tap WatchAds", "wait 1");
        Assert.Contains("rewarded ad shown", output.ToString());
        Assert.Null(Find("AdsPanel"));
        Assert.Equal(y + 10, brick.transform.position.y, 3);
        Run("shoot " + Shootable(), "wait 0.5");
        Assert.True(brick.transform.position.y < y + 9);

        Run("wait 6.6");
        Assert.Equal("Main", Engine.Scene);
        Assert.NotNull(Find("GameOverPanel"));
    }

    [Fact]
    public void CloseAdsEndsTheGame()
    {
        ToGame();
        // Closing the ads panel instead of watching the ad lands on Main within 0.6 seconds.
        Run("shoot " + Shootable(), "wait 4", "tap CloseAds", "wait 0.6");
        Assert.Equal("Main", Engine.Scene);
    }

    [Fact]
    public void GameOverScreenShowsNewRecordAndItsButtonsWork()
    {
        // A stored best of 100 is beaten by 150. The best is saved as 150 and the record badge is
        // placed at x 2.2; the animator trigger and the score report are logged.
        PlayerPrefs.SetInt(GameManager.HIGHEST_SCORE_KEY, 100);
        GameManager.gameScore = 150;
        GameManager.gameState = GameManager.STATE_GAME_OVER;
        ToMenu();
        Assert.Equal("150", Find("OverScore").GetComponent<Text>().text);
        Assert.Equal("150", Find("BestScore").GetComponent<Text>().text);
        Assert.Equal(150, PlayerPrefs.GetInt(GameManager.HIGHEST_SCORE_KEY));
        Assert.Equal(2.2f, Find("NewRecord").transform.position.x);
        Assert.Contains("animator HightScoreImg trigger Play", output.ToString());
        Assert.Contains("score reported: 150", output.ToString());

        Run("tap CloseOtherUI");
        Assert.Null(Find("GameOverPanel"));
        Run("tap BackHome");
        Assert.NotNull(Find("StartPanel"));
        Run("tap ShowOrHideRankPanel true");
        Assert.NotNull(Find("RankPanel"));
        Run("tap ShowOrHideRankPanel false");
        Assert.Null(Find("RankPanel"));
    }

    [Fact]
    public void GameOverScreenKeepsABestThatWasNotBeaten()
    {
        // A best of 200 is kept, shown as 200, and the record badge stays hidden.
        PlayerPrefs.SetInt(GameManager.HIGHEST_SCORE_KEY, 200);
        GameManager.gameScore = 150;
        GameManager.gameState = GameManager.STATE_GAME_OVER;
        ToMenu();
        Assert.Equal("200", Find("BestScore").GetComponent<Text>().text);
        Assert.Null(Find("NewRecord"));
    }

    [Fact]
    public void ShowRankUIShowsTheLeaderboard()
    {
        ToMenu();
        Run("tap ShowRankUI");
        Assert.Contains("leaderboard shown", output.ToString());
    }

    [Fact]
    public void ShareLogsInAndShowsTheSpinnerUntilTheResult()
    {
        ToMenu();
        // After logging in, the share shows a spinner. At 0.25 seconds it has turned to -180
        // degrees, with no exception logged, and it is gone by 1.25 seconds.
        Run("tap ShareFacebook");
        Assert.Contains("logged in to Facebook", output.ToString());
        GameObject load = Find("LoadPanel");
        Assert.NotNull(load);
        Run("wait 0.25");
        Assert.Equal(-180, load.transform.eulerAngles.z);
        Assert.DoesNotContain("Exception", output.ToString());
        Run("wait 1");
        Assert.Null(Find("LoadPanel"));
    }

    [Fact]
    public void SettingsButtonsSlideOutAndFoldBack()
    {
        ToMenu();
        // The info button shows at once, but the sound button does not; after 0.7 seconds both
        // have slid to their places. A second tap hides both within 0.5 seconds.
        Run("tap SettingClick");
        Assert.NotNull(Find("InfoBtn"));
        Assert.Null(Find("SoundBtn"));
        Run("wait 0.7");
        Assert.Equal(-1.5f, Find("InfoBtn").transform.position.x);
        Assert.Equal(-3f, Find("SoundBtn").transform.position.x);
        Assert.Equal(0, Find("SoundBtn").transform.eulerAngles.z);
        Run("tap SettingClick", "wait 0.5");
        Assert.Null(Find("InfoBtn"));
        Assert.Null(Find("SoundBtn"));
    }

    [Fact]
    public void SoundToggleIsSavedShownAndSilencesHits()
    {
        ToMenu();
        // The first tap saves 1 and shows the SoundClose sprite. The sprite stays the same after
        // reloading Main, and a second tap switches it back.
        Run("tap SoundClick");
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.SOUND_KEY));
        Assert.Equal("SoundClose", GameManager.Instance.soundBtn.GetComponent<Image>().sprite.name);

        ToMenu();
        Run("tap SettingClick", "wait 0.2");
        Assert.Equal("SoundClose", Find("SoundBtn").GetComponent<Image>().sprite.name);
        Run("tap SoundClick");
        Assert.Equal("SoundOpen", Find("SoundBtn").GetComponent<Image>().sprite.name);

        // The saved value alone, set without the button, is enough to keep hits silent in a new
        // game.
        PlayerPrefs.SetInt(GameManager.SOUND_KEY, 1);
        ToGame();
        Run("shoot " + Shootable());
        Assert.DoesNotContain("sound Hit", output.ToString());
    }

    [Fact]
    public void InfoPanelOpensFoldingTheSettingsAndCloses()
    {
        ToMenu();
        // Opening the info panel also folds the settings buttons within 0.5 seconds.
        Run("tap SettingClick", "wait 0.7", "tap OpenInfo");
        Assert.NotNull(Find("InfoPanel"));
        Run("wait 0.5");
        Assert.Null(Find("InfoBtn"));
        Run("tap CloseInfo");
        Assert.Null(Find("InfoPanel"));
    }

    [Fact]
    public void LinksOpenTheirPages()
    {
        ToMenu();
        // Each link button logs an open line with its page address.
        Run("tap OpenGoogle", "tap OpenFaceBook", "tap OpenTwitter");
        Assert.Contains("open http://community.example/", output.ToString());
        Assert.Contains("open http://fanpage.example/", output.ToString());
        Assert.Contains("open http://microblog.example/", output.ToString());
    }

    [Fact]
    public void BackKeyPausesWithTheExitPanel()
    {
        DropItemManager drop = ToGame();
        // Back toggles the pause together with the exit panel; CloseExit also resumes play and
        // hides the panel.
        Run("back");
        Assert.True(drop.isStop);
        Assert.NotNull(Find("ExitPanel"));
        Run("back");
        Assert.False(drop.isStop);
        Assert.Null(Find("ExitPanel"));
        Run("back", "tap CloseExit");
        Assert.False(drop.isStop);
        Assert.Null(Find("ExitPanel"));
    }

    [Fact]
    public void ExitGameEndsTheProgram()
    {
        // ExitGame ends its process, so it runs in the built program as a child process rather
        // than inside the test runner.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        Process program = Process.Start(start);
        // The second show prints nothing because the program has already ended. Closing standard
        // input marks the end of the commands.
        program.StandardInput.Write("wait 3\ntap Play\nwait 1\nshow\ntap ExitGame\nshow\n");
        program.StandardInput.Close();
        string printed = program.StandardOutput.ReadToEnd();
        // Fails if the program has not exited within 30 seconds.
        Assert.True(program.WaitForExit(30000));
        // Exactly one scene line is printed, from the show command that came before ExitGame.
        Assert.Single(printed.Split('\n'), line => line == "scene Game");
    }
}
