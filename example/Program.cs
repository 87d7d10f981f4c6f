using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the part of Unity's player. It builds the scenes through the engine stand-in,
/// loads Splash and plays the game from the commands read one a line from standard input.
/// </summary>
public static class Host
{
    private const string Usage = "usage: wait SECONDS | tap METHOD [ARG] | shoot COLUMN (0 to 3, in a game) | back | show";

    public static void Main()
    {
        Register();
        Engine.Load("Splash");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void Register()
    {
        Engine.RegisterScene("Splash", BuildSplash);
        Engine.RegisterScene("Main", BuildMain);
        Engine.RegisterScene("Game", BuildGame);
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        bool done = false;
        if (words[0] == "wait" && words.Length == 2)
        {
            done = Wait(words[1]);
        }
        else if (words[0] == "tap" && words.Length >= 2 && words.Length <= 3)
        {
            done = Tap(words[1], words.Skip(2).ToArray());
        }
        else if (words[0] == "shoot" && words.Length == 2)
        {
            done = Shoot(words[1]);
        }
        else if (words[0] == "back" && words.Length == 1)
        {
            Engine.PressKey(KeyCode.Escape);
            Engine.RunFrame();
            done = true;
        }
        else if (words[0] == "show" && words.Length == 1)
        {
            Show();
            done = true;
        }
        if (!done)
        {
            Console.WriteLine(Usage);
        }
    }

    private static bool Wait(string seconds)
    {
        if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0)
        {
            return false;
        }
        for (int i = 0; i < Math.Round(s * 60); i++)
        {
            Engine.RunFrame();
        }
        return true;
    }

    /// <summary>
    /// A button press: the public method of the first active script that has it.
    /// </summary>
    private static bool Tap(string name, string[] args)
    {
        foreach (MonoBehaviour script in Engine.Scripts())
        {
            MethodInfo method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (method == null)
            {
                continue;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[args.Length];
            if (parameters.Length != args.Length || !parameters.All(p => p.ParameterType == typeof(bool) || p.ParameterType == typeof(int)))
            {
                return false;
            }
            if (args.Length == 1)
            {
                try
                {
                    values[0] = Convert.ChangeType(args[0], parameters[0].ParameterType, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            Play(() => method.Invoke(script, values));
            return true;
        }
        return false;
    }

    /// <summary>
    /// A bullet hits the lowest brick of the column, as the bullet's script would report it.
    /// </summary>
    private static bool Shoot(string column)
    {
        DropItemManager manager = DropItemManager.Instance;
        if (!int.TryParse(column, out int c) || c < 0 || c > 3 || manager == null || manager.itemList.Count == 0)
        {
            return false;
        }
        GameObject bullet = new GameObject("Bullet");
        bullet.AddComponent<ItemInfo>().itemTag = ItemInfo.BULLET_ITEM_TAG;
        Play(() => manager.OnBulletCatch(bullet, manager.itemList[0][c].item.GetComponent<Collider2D>()));
        return true;
    }

    private static void Play(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Exception cause = e is TargetInvocationException ? e.InnerException : e;
            Console.WriteLine(cause.GetType().Name + ": " + cause.Message);
        }
        Engine.RunFrame();
    }

    private static void Show()
    {
        Console.WriteLine("scene " + Engine.Scene);
        foreach (GameObject go in Engine.Objects)
        {
            if (!go.activeInHierarchy || go.name == "" || go.GetComponent<ItemInfo>() != null)
            {
                continue;
            }
            string line = "  " + go.name + " " + Point(go.transform.position);
            Text text = go.GetComponent<Text>();
            Image image = go.GetComponent<Image>();
            RectTransform rect = go.GetComponent<RectTransform>();
            Button button = go.GetComponent<Button>();
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            line += text != null ? " text \"" + text.text + "\"" : "";
            line += image != null ? " sprite " + image.sprite?.name : "";
            line += rect != null ? " size " + F(rect.sizeDelta.x) + " x " + F(rect.sizeDelta.y) : "";
            line += button != null ? " interactable " + button.interactable : "";
            line += group != null ? " alpha " + F(group.alpha) : "";
            Console.WriteLine(line);
        }
        if (DropItemManager.Instance != null)
        {
            foreach (List<BrickBuff> row in DropItemManager.Instance.itemList)
            {
                Console.WriteLine("  row y " + F(row[0].item.transform.position.y) + ": "
                    + string.Join(" ", row.Select(b => b.item.GetComponent<ItemInfo>().itemTag)));
            }
        }
    }

    private static string F(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    private static string Point(Vector3 v)
    {
        return "(" + F(v.x) + ", " + F(v.y) + ")";
    }

    private static GameObject Make(string name, float x = 0, float y = 0, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        return go;
    }

    private static RectTransform Rect(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.position = new Vector3(x, y, 0);
        return rect;
    }

    private static SceneFadeController Fade(GameObject go)
    {
        SceneFadeController fade = go.AddComponent<SceneFadeController>();
        fade.fadePanel = Make("FadePanel", active: false);
        fade.fadePanel.AddComponent<CanvasGroup>();
        return fade;
    }

    private static void BuildSplash()
    {
        GameObject splash = Make("Splash");
        Fade(splash);
        splash.AddComponent<SplashController>();
    }

    private static void BuildMain()
    {
        GameObject manager = Make("GameManager");
        Fade(manager);
        GameManager game = manager.AddComponent<GameManager>();
        game.startPanel = Make("StartPanel", active: false);
        game.gameOverPanel = Make("GameOverPanel", active: false);
        game.overScoreText = Make("OverScore", 0, 3, game.gameOverPanel).AddComponent<Text>();
        game.highestScoreText = Make("BestScore", 0, 1, game.gameOverPanel).AddComponent<Text>();
        game.hightScoreAnim = Make("NewRecord", 1.5f, 3, game.gameOverPanel);
        Make("HightScoreImg", 1.5f, 3, game.hightScoreAnim).AddComponent<Animator>();
        game.rankPanel = Make("RankPanel", active: false);
        game.infoPanel = Make("InfoPanel", active: false);
        RectTransform load = Rect("LoadPanel", 0, 0);
        load.gameObject.AddComponent<LoadingRotation>();
        load.gameObject.SetActive(false);
        game.loadPanel = load.gameObject;
        game.openSp = new Sprite("SoundOpen");
        game.closeSp = new Sprite("SoundClose");
        game.infoBtn = Make("InfoBtn", -4.5f, -8.5f, active: false);
        game.soundBtn = Make("SoundBtn", -4.5f, -8.5f, active: false);
        game.infoBtn.transform.eulerAngles = game.soundBtn.transform.eulerAngles = new Vector3(0, 0, -180);
        game.soundBtn.AddComponent<Image>();
        SoundBtnCtl soundBtnCtl = game.soundBtn.AddComponent<SoundBtnCtl>();
        soundBtnCtl.openSp = game.openSp;
        soundBtnCtl.closeSp = game.closeSp;
    }

    private static void BuildGame()
    {
        GameObject manager = Make("DropItemManager");
        Fade(manager);
        DropItemManager drop = manager.AddComponent<DropItemManager>();
        BrickFactory factory = manager.AddComponent<BrickFactory>();
        manager.AddComponent<BulletManager>();
        manager.AddComponent<AudioSource>();
        manager.AddComponent<SoundController>();
        drop.scoreText = Make("Score", 0, 11).AddComponent<Text>();
        drop.adsPanel = Make("AdsPanel", active: false);
        drop.exitPanel = Make("ExitPanel", active: false);
        drop.colliderAudio = new AudioClip("Hit");
        drop.teachObj = Engine.Prefab(Make("Hand"));
        drop.emptyItem = Brick<EmptyController>("EmptyItem", ItemInfo.EMPTY_ITEM_TAG);
        drop.generalItem = Brick<GeneralController>("GeneralItem", ItemInfo.GENERAL_ITEM_TAG);
        drop.doubleItem = Brick<GeneralController>("DoubleItem", ItemInfo.DOUBLE_ITEM_TAG);
        factory.generalEffect = Effect("GeneralEffect");
        factory.doubleEffect = Effect("DoubleEffect");

        ExController ex = Make("ExController").AddComponent<ExController>();
        ex.leftValueImage = Rect("LeftBar", -2.7f, -10);
        ex.rightValueImage = Rect("RightBar", 2.7f, -10);
        ex.fireButton = Make("FireButton", 0, -10).AddComponent<Button>();
        GameObject blast = Make("Blast");
        blast.AddComponent<Ex>();
        blast.AddComponent<Collider2D>().size = new Vector2(10.8f, 1);
        Rigidbody2D body = blast.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        body.velocity = new Vector3(0, 15, 0);
        ex.exObj = Engine.Prefab(blast);

        GameObject bottom = Make("BottomLine", 0, -7);
        bottom.AddComponent<GameOverDetection>();
        bottom.AddComponent<Collider2D>().size = new Vector2(10.8f, 0.2f);
    }

    private static GameObject Brick<T>(string name, string tag) where T : Component, new()
    {
        GameObject brick = Make(name);
        brick.AddComponent<ItemInfo>().itemTag = tag;
        brick.AddComponent<Collider2D>().size = new Vector2(2.6f, 2.4f);
        brick.AddComponent<T>();
        return Engine.Prefab(brick);
    }

    private static GameObject Effect(string name)
    {
        GameObject effect = Make(name);
        effect.AddComponent<ParticleSystem>().duration = 1;
        return Engine.Prefab(effect);
    }
}
