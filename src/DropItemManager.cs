/*
 * Runs the falling-brick field of the game scene. Rows of four bricks are kept in itemList from
 * the lowest row upward, and every brick is parented to one kinematic Rigidbody2D whose downward
 * velocity moves them all together. StartGame builds twenty rows and holds the field still until
 * the first bullet hit, and Update tops the list back up to twenty whenever a row is cleared.
 * Bullet hits, blasts and bottom contacts all act on itemList[0], the front row, and update score,
 * energy and speed through GameManager and ExController. A bottom contact leads either to a
 * one-time ad relive or to a fade back to the Main scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DropItemManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake; a later instance leaves it unchanged, so Instance keeps returning
    /// the first one.
    /// </summary>
    private static DropItemManager _instance;

    /// <summary>
    /// Centres of columns 0 to 3, 2.7 units apart and symmetric about x = 0. GetItem places bricks
    /// by them, and RemoveGeneralItem and ChangeToGeneralItem map an x back to a column by exact
    /// comparison, so an x that matches none gives column 0.
    /// </summary>
    private static readonly float startX1 = -4.05f;
    private static readonly float startX2 = -1.35f;
    private static readonly float startX3 = 1.35f;
    private static readonly float startX4 = 4.05f;

    public static DropItemManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Vertical velocity of the field, where a negative value moves bricks down. StartGame sets it
    /// to 0 and it stays there until the first hit; after that AddSpeed never lets it rise above
    /// -3.
    /// </summary>
    public float speed = -3f;

    /// <summary>
    /// Vertical gap between rows; each new row is placed this far above the current top row.
    /// </summary>
    private float itemHight = 2.5f;
    private float addItemY = 0f;
    /// <summary>
    /// Height of the first row that AddInitItemList builds while itemList is empty.
    /// </summary>
    private float startY = 1f;

    /// <summary>
    /// Number of rows kept in itemList; Update adds one row per frame while there are fewer.
    /// </summary>
    private int itemCount = 20;

    public GameObject generalItem;
    public GameObject doubleItem;
    public GameObject emptyItem;

    public Text scoreText;

    public GameObject adsPanel;
    public GameObject exitPanel;

    public AudioClip colliderAudio;

    [HideInInspector]
    public List<List<BrickBuff>> itemList;

    [HideInInspector]
    public List<BrickBuff> parList;

    /// <summary>
    /// Parent of every brick. Moving its Rigidbody2D moves the whole field, and ShowAdsCallBack
    /// shifts it up on relive.
    /// </summary>
    private GameObject parentObj;

    public GameObject teachObj;
    private GameObject teachHand;

    private Rigidbody2D parentRigidbody;

    [HideInInspector]
    public bool isStop;

    [HideInInspector]
    public bool isFireStart;

    /// <summary>
    /// Limits the ad relive to one per run; only StartGame resets it.
    /// </summary>
    private bool isWatchAds = false;

    /// <summary>
    /// Set after a rewarded ad succeeds, so that the next bullet hit restores the field velocity
    /// that StopGame left at zero.
    /// </summary>
    private bool isRelive = false;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        itemList = new List<List<BrickBuff>>();
        parList = new List<BrickBuff>();

        // The body is kinematic, so its velocity is set directly and moves it without gravity or
        // collision response.
        parentObj = new GameObject();
        parentObj.AddComponent<Rigidbody2D>();

        parentRigidbody = parentObj.GetComponent<Rigidbody2D>();
        parentRigidbody.isKinematic = true;

        // Play stays paused until Start calls StartGame.
        isStop = true;

    }

    // Use this for initialization
    void Start()
    {
        this.GetComponent<SceneFadeController>().FadeIn(null);

        SetScore();

        StartGame();

    }

    void Update()
    {
        // Back-key handling applies only in an Android build. It pauses the game and opens the
        // exit panel, or, when already paused with that panel open, closes it and resumes.
        if (!Application.isEditor)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (!isStop)
                    {
                        StopGame();
                        exitPanel.SetActive(true);
                    }
                    else if (exitPanel.activeSelf)
                    {
                        CloseExit();
                    }
                }
            }
        }

        if (isStop)
        {
            return;
        }

        // After a row is cleared there are nineteen rows, so one new row is stacked on top in the
        // next frame.
        if (itemList.Count < itemCount)
        {
            AddNewItemList();
        }
    }

    //添加初始化的列表
    private void AddInitItemList()
    {
        // The first row goes at startY, and each later row goes 2.5 above the last row's column-0
        // brick. The twenty rows therefore sit at y = 1, 3.5, 6 … 48.5.
        addItemY = startY;

        for (int i = 0; i < itemCount; i++)
        {
            if (itemList.Count > 0)
            {
                addItemY = itemList[itemList.Count - 1][0].item.transform.position.y + itemHight;
            }

            List<BrickBuff> bricks = new List<BrickBuff>();

            // Each row gets exactly one column with a non-zero type. A roll of 8 or 9 out of 0–9
            // (2 in 10) gives type 2, otherwise type 1; the other three columns get type 0.
            int randomIndex = Random.Range(0, 4);

            for (int j = 0; j < 4; j++)
            {
                BrickBuff brick;
                if (j == randomIndex)
                {
                    int itemTypeRandom = Random.Range(0, 10);
                    if (itemTypeRandom > 7)
                    {
                        brick = GetItem(2, j, addItemY);
                    }
                    else
                    {
                        brick = GetItem(1, j, addItemY);
                    }
                }
                else
                {
                    brick = GetItem(0, j, addItemY);
                }

                // Assigning the parent keeps the world position chosen above while tying the brick
                // to the field's motion.
                brick.item.gameObject.transform.parent = parentObj.transform;
                bricks.Add(brick);
            }

            itemList.Add(bricks);

        }
    }

    //添加新的列表
    private void AddNewItemList()
    {
        // A new row needs an existing top row to stack on; with no rows, nothing is added.
        if (itemList.Count == 0)
        {
            return;
        }

        // The current top row's position already includes the field's movement, so the new row
        // keeps the 2.5 spacing however far the field has fallen.
        addItemY = itemList[itemList.Count - 1][0].item.transform.position.y + itemHight;

        List<BrickBuff> bricks = new List<BrickBuff>();

        int randomIndex = Random.Range(0, 4);

        for (int j = 0; j < 4; j++)
        {
            BrickBuff brick;
            if (j == randomIndex)
            {
                int itemTypeRandom = Random.Range(0, 10);
                if (itemTypeRandom > 7)
                {
                    brick = GetItem(2, j, addItemY);
                }
                else
                {
                    brick = GetItem(1, j, addItemY);
                }
            }
            else
            {
                brick = GetItem(0, j, addItemY);
            }

            brick.item.gameObject.transform.parent = parentObj.transform;
            bricks.Add(brick);
        }

        itemList.Add(bricks);

    }

    //获取一个物体 type(0-property 1-generalItem 2-doubleItem)
    private BrickBuff GetItem(int type, int index, float y)
    {
        // Gets a brick of the given type from BrickFactory at height y and at the x of column
        // index (0–2, with any other index using column 3). The column is recorded in the brick's
        // ItemInfo so that later hits can find it in itemList[0].
        BrickBuff brick;

        if (index == 0)
        {

            brick = BrickFactory.Instance.GetOne(type, new Vector3(startX1, y, 0));

        }
        else if (index == 1)
        {

            brick = BrickFactory.Instance.GetOne(type, new Vector3(startX2, y, 0));

        }
        else if (index == 2)
        {

            brick = BrickFactory.Instance.GetOne(type, new Vector3(startX3, y, 0));

        }
        else
        {
            brick = BrickFactory.Instance.GetOne(type, new Vector3(startX4, y, 0));

        }

        brick.item.GetComponent<ItemInfo>().colIndex = index;

        return brick;
    }

    //获取一个物体 type(0-property 1-generalItem 2-doubleItem)
    private BrickBuff GetItemForVector(int type, Vector3 v)
    {
        // Used when refilling a hole, where the caller works out the column from x itself.
        return BrickFactory.Instance.GetOne(type, v);
    }

    //移除一个普通物体
    //返回true 一行物体全部移除
    //返回false 该行还存在其他普通物体
    public bool RemoveGeneralItem(BrickBuff item)
    {
        // Works on the front row, itemList[0]. It returns the hit brick to the factory, then
        // either fills its place with a type 0 brick or, when every remaining brick carries the
        // empty tag, returns the whole row and drops it.
        bool removeAll = false;

        var list = itemList[0];
        // The x is read before PutBack so that the replacement can take the same column.
        float startX = item.item.transform.position.x;
        BrickFactory.Instance.PutBack(item);
        list.Remove(item);

        //判断这一行是否全部出框
        bool hasGeneral = false;
        for (int i = 0; i < list.Count; i++)
        {
            string tag = list[i].item.GetComponent<ItemInfo>().itemTag;

            if (!ItemInfo.EMPTY_ITEM_TAG.Equals(tag))
            {
                hasGeneral = true;
            }
        }

        if (hasGeneral)
        {
            // The replacement takes the row's height from one of the three remaining bricks and is
            // inserted at its column, so list indexes still match colIndex. For example, a hit at
            // x = 1.35 gives col 2 and the row has four bricks again.
            BrickBuff b = GetItemForVector(0, new Vector3(startX, list[0].item.transform.position.y, 0));
            b.item.gameObject.transform.parent = parentObj.transform;

            int col = 0;
            if (startX == startX1)
            {
                col = 0;
            }
            else if (startX == startX2)
            {
                col = 1;
            }
            else if (startX == startX3)
            {
                col = 2;
            }
            else if (startX == startX4)
            {
                col = 3;
            }

            b.item.GetComponent<ItemInfo>().colIndex = col;

            list.Insert(col, b);

        }
        else
        {
            // Once the row is finished, its bricks go back to BrickFactory and the next row
            // becomes itemList[0]; Update then adds a new top row.
            for (int i = 0; i < list.Count; i++)
            {
                BrickFactory.Instance.PutBack(list[i]);
            }
            list.Clear();
            itemList.RemoveAt(0);
            removeAll = true;
        }

        // Runs on both paths, so every removal re-derives speed from the score.
        AddSpeed();

        return removeAll;

    }

    //将BrickBuff 转换为GeneralItem
    public void ChangeToGeneralItem(BrickBuff item)
    {
        // Replaces a front-row brick with a type 1 brick at the same column and height, keeping
        // the four-brick order. It is used when an empty-tagged brick is shot directly and when a
        // double-tagged brick is hit.
        var list = itemList[0];

        float startX = item.item.transform.position.x;

        list.Remove(item);
        BrickFactory.Instance.PutBack(item);

        // list[0] is read after the removal, so the height comes from a neighbour in the same row.
        BrickBuff b = GetItemForVector(1, new Vector3(startX, list[0].item.transform.position.y, 0));
        b.item.gameObject.transform.parent = parentObj.transform;

        int col = 0;
        if (startX == startX1)
        {
            col = 0;
        }
        else if (startX == startX2)
        {
            col = 1;
        }
        else if (startX == startX3)
        {
            col = 2;
        }
        else if (startX == startX4)
        {
            col = 3;
        }

        b.item.GetComponent<ItemInfo>().colIndex = col;

        list.Insert(col, b);

    }


    //射击物体 bullet 子弹 other 被击中的物体 
    public void OnBulletCatch(GameObject bullet, Collider2D other)
    {
        // Only colliders with an ItemInfo count. The brick acted on is then chosen by its colIndex
        // in the front row, not by the collider object.
        ItemInfo info = other.gameObject.GetComponent<ItemInfo>();

        if (info != null)
        {

            // speed is 0 only between StartGame and the first hit; that hit starts the fall at -3
            // and removes the tutorial hand.
            if (speed == 0)
            {
                speed = -3f;
                parentRigidbody.velocity = new Vector3(0, speed, 0);
                Destroy(teachHand);
            }

            // After a relive the field stands still until this first hit restores its velocity.
            if (isRelive)
            {
                parentRigidbody.velocity = new Vector3(0, speed, 0);
                isRelive = false;
            }

            DoBulletCatch(bullet, info.colIndex, false);

        }
    }


    //射击物体 bullet 子弹 colIndex 被击中的物体的index
    public void DoBulletCatch(GameObject bullet, int colIndex, bool isContinue)
    {
        // isContinue is false for a direct hit. It is true when a bullet passes on through later
        // rows after destroying a brick.
        BrickBuff item = itemList[0][colIndex];

        ItemInfo info = item.item.GetComponent<ItemInfo>();

        // An empty-tagged brick stops the bullet. On a direct shot it is first turned into a type
        // 1 brick; a bullet passing on from a destroyed brick just stops.
        if (info.itemTag.Equals(ItemInfo.EMPTY_ITEM_TAG))
        {
            if (!isContinue)
            {
                ChangeToGeneralItem(item);
            }

            BulletManager.Instance.PutBackBullet(bullet);
        }
        else if (info.itemTag.Equals(ItemInfo.DOUBLE_ITEM_TAG))
        {
            // A double-tagged brick scores, raises the speed, stops the bullet and becomes a type
            // 1 brick, so it needs one more hit to clear.
            AddScore();
            AddSpeed();

            BulletManager.Instance.PutBackBullet(bullet);
            ChangeToGeneralItem(item);

            if (PlayerPrefs.GetInt(GameManager.SOUND_KEY) == 0)
            {
                // Random.Range with ints excludes the upper bound, so the volume is 0.6 to 0.9.
                float volume = Random.Range(6, 10) / 10.0f;
                SoundController.instance.Play(colliderAudio, 1, volume);
            }

        }
        else
        {
            // Any other tag destroys the brick: it scores, spawns a factory type -2 effect at the
            // brick's spot and leaves the front row. The same column is then checked on whatever
            // row is now first, so one bullet can clear a run of such bricks.
            AddScore();
            parList.Add(BrickFactory.Instance.GetOne(-2, item.item.transform.position));
            DestroyAnim();
            RemoveGeneralItem(item);
            DoBulletCatch(bullet, colIndex, true);


            if (PlayerPrefs.GetInt(GameManager.SOUND_KEY) == 0)
            {
                float volume = Random.Range(6, 10) / 10.0f;
                SoundController.instance.Play(colliderAudio, 1, volume);
            }
        }
    }

    //判断是否有响完的粒子动书，有的话回收
    public void DestroyAnim()
    {
        // Finds the first stopped particle system, returns it and restarts the scan. Each call
        // therefore clears every finished effect and leaves running ones in place.
        for (int i = 0; i < parList.Count; i++)
        {
            if (parList[i].item.GetComponent<ParticleSystem>().isStopped)
            {
                BrickFactory.Instance.PutBack(parList[i]);
                parList.RemoveAt(i);
                DestroyAnim();
                break;
            }
        }
    }

    //开始游戏
    public void StartGame()
    {
        // Zero speed holds the field still until the first hit in OnBulletCatch.
        speed = 0;
        itemList.Clear();

        // The factory is reset before the new rows are drawn from it.
        BrickFactory.Instance.ResetItem();

        AddInitItemList();

        parentRigidbody.velocity = new Vector3(0, speed, 0);

        isWatchAds = false;

        isStop = false;

        // Places the tutorial hand 1.35 to the right of the front row's first non-type-0 brick, at
        // y = -5.
        List<BrickBuff> buffs = itemList[0];
        for (int i = 0; i < buffs.Count; i++)
        {
            BrickBuff buff = buffs[i];
            if (buff.type != 0)
            {
                teachHand = Instantiate(teachObj, new Vector3(buff.item.transform.position.x + 1.35f, -5f, 0), Quaternion.identity);
                break;
            }
        }
    }

    //停止游戏
    public void StopGame()
    {
        // Pausing zeroes the velocity but keeps speed, so ReStartGame can resume at the same pace.
        isStop = true;
        parentRigidbody.velocity = new Vector3(0, 0, 0);
    }

    //重新开始游戏
    private void ReStartGame()
    {
        isStop = false;
        parentRigidbody.velocity = new Vector3(0, speed, 0);
    }

    //结束游戏
    private void EndGame()
    {
        adsPanel.SetActive(false);
        // After the fade, FadeOutToEnd marks the game over in GameManager and loads Main, where
        // GameManager shows the result from that state.
        this.GetComponent<SceneFadeController>().FadeOut(FadeOutToEnd);
    }

    private void FadeOutToEnd()
    {
        GameManager.Instance.SetGameState(GameManager.STATE_GAME_OVER);
        SceneManager.LoadScene("Main");
    }

    //每次射击加10分，添加能量
    private void AddScore()
    {
        // Each counted hit gives 10 points and one energy step, which is 2 of ExController's 100.
        GameManager.Instance.AddScore(10);
        SetScore();

        ExController.Instance.AddEnergy();
    }

    //清空一行
    public void RemoveByEx()
    {
        // The blast object calls this for each brick collider it touches. It clears the front row
        // only when that row's column-0 brick is at or below y = 12, the height at which the blast
        // removes itself.
        List<BrickBuff> buffList = itemList[0];

        if (buffList[0].item.transform.position.y <= 12f)
        {

            for (int i = 0; i < buffList.Count; i++)
            {
                // Type 1 scores 10 with effect -2, type 2 scores 20 with effect -3, and type 0
                // scores nothing. Unlike AddScore, this adds no energy, and speed is left
                // unchanged.
                if (buffList[i].type == 1)
                {
                    GameManager.Instance.AddScore(10);
                    SetScore();
                    parList.Add(BrickFactory.Instance.GetOne(-2, buffList[i].item.transform.position));
                    DestroyAnim();
                }
                else if (buffList[i].type == 2)
                {
                    GameManager.Instance.AddScore(20);
                    SetScore();
                    parList.Add(BrickFactory.Instance.GetOne(-3, buffList[i].item.transform.position));
                    DestroyAnim();
                }

                BrickFactory.Instance.PutBack(buffList[i]);

            }

            if (PlayerPrefs.GetInt(GameManager.SOUND_KEY) == 0)
            {
                float volume = Random.Range(6, 10) / 10.0f;
                SoundController.instance.Play(colliderAudio, 1, volume);
            }

            buffList.Clear();
            itemList.Remove(buffList);
        }
    }

    //增加速度
    public void AddSpeed()
    {
        // speed = -1.3·ln(score), but never slower than -3. A score of 10 gives -2.99, which is
        // clamped to -3; 20 gives about -3.89 and 100 about -5.99. At score 0, ln gives negative
        // infinity, the product becomes positive infinity, and the clamp gives -3.
        speed = Mathf.Log(GameManager.gameScore) * 1.3f * -1;

        if (speed > -3f)
        {
            speed = -3f;
        }

        parentRigidbody.velocity = new Vector3(0, speed, 0);
    }

    public void SetScore()
    {
        scoreText.text = GameManager.gameScore.ToString();
    }

    //下滑底部触发
    public void GameOver()
    {
        // Bottom contacts are ignored during a blast and while stopped, so only the first contact
        // of a run acts.
        if (isFireStart)
        {
            return;
        }

        if (isStop)
        {
            return;
        }

        StopGame();

        // The first contact of a run with an ad ready offers the relive panel. Any later contact,
        // or no ready ad, ends the game.
        if (GameAds.Instance.AdsIsReady())
        {
            if (!isWatchAds)
            {

                isWatchAds = true;

                adsPanel.SetActive(true);

            }
            else
            {
                EndGame();
            }
        }
        else
        {
            EndGame();
        }
    }

    public void CloseAds()
    {
        EndGame();
    }

    public void WatchAds()
    {
        adsPanel.SetActive(false);
        GameAds.Instance.ShowRewardedAd(ShowAdsCallBack);

    }

    private void ShowAdsCallBack(bool b)
    {
        // If the ad was watched, the whole field moves up 10 units (four rows of spacing) and play
        // resumes with zero velocity until the next hit. If not, the game ends.
        if (b)
        {
            isRelive = true;
            Vector3 v = parentObj.transform.position;
            parentObj.transform.position = new Vector3(v.x, v.y + 10, v.z);

            isStop = false;

        }
        else
        {
            EndGame();
        }


    }

    public void ExitGame()
    {
        // Ends the process at once, without Unity's normal quit sequence.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    public void CloseExit()
    {
        // Resumes at the stored speed after the back-key pause.
        exitPanel.SetActive(false);

        ReStartGame();
    }
}
