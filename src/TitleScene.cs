/*
 * Drives the title screen: the daily login counter, the title artwork, in-app purchase recovery on
 * some channels, the reward-ad button, the mode picker, the skin and circle browser with its
 * unlock rules, the redeem-code panel and a one-hour trial of circle 14. Awake sets up persistent
 * state once; OnEnable refreshes the display each time the screen reappears. Nearly all progress
 * lives in PlayerPrefs keys such as "lastMode", "SkinIndex", "CircleIndex", "UnLockSkin"+i,
 * "UnLockCircle"+i, "LoginCount" and "BuffTime", which these methods read and write. UI buttons
 * call the public methods, and ad results come back through callbacks registered on a TJAds.Param
 * before the show call.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;

public class TitleScene : SceneCtrl
{
    /// <summary>
    /// Shown only while this component is enabled: OnEnable turns it on and OnDisable turns it off.
    /// </summary>
    public GameObject hutuicanvas;
    public GameObject normalMode; // 经典模式
    public GameObject shootMode; // 创意模式
    public GameObject superNormal;
    public GameObject superHappyel;
    public CoinUnit coinUnit;
    public InputField inputField;
    public GameObject adBtn;
    public Text MaxScore;
    public GameObject main;
    public GameObject skin;
    public GameObject normalFBX;
    public GameObject shootFBX;
    public GameObject happyFBX;
    public GameObject happyRoot;
    public GameObject normalShootGameRoot;
    public GameObject happyGameRoot;
    public BallHolderController Player;
    public GameObject slinExtraCoin;

    /// <summary>
    /// Both lists are indexed by the integer value of GameMode. SyncGamemodeState walks them with
    /// modeTitle.Count, so modeSelectTitle needs at least as many entries.
    /// </summary>
    public List<GameObject> modeTitle; // 多个标题
    public List<GameObject> modeSelectTitle;// 多个选择标题

    [SerializeField]
    private Image titleNameImage;

    /// <summary>
    /// Title sprites keyed by sprite name. Awake fills it once from Resources/Title and then looks
    /// it up by Application.productName.
    /// </summary>
    Dictionary<string, Sprite> titleDic = new Dictionary<string, Sprite>();

    void Awake()
    {
        PayBtn.SetActive(false);
        
        // NewDay holds the day number since year 1, so the same day of another month counts too.
        int today = (System.DateTime.Today - System.DateTime.MinValue).Days;
        // The default of 0 never equals a real day number, so the first launch also counts as a
        // new day and raises LoginCount to 1.
        if (today != PlayerPrefs.GetInt("NewDay", 0))
        {
            PlayerPrefs.SetInt("NewDay", today);

            int c = PlayerPrefs.GetInt("LoginCount", 0);
            c++;
            PlayerPrefs.SetInt("LoginCount", c);
        }
        
        // Skin 0 and circle 0 are marked unlocked on every launch, so the default items can always
        // be equipped.
        PlayerPrefs.SetInt("UnLockSkin" + 0, 1);
        PlayerPrefs.SetInt("UnLockCircle" + 0, 1);

        // 获取标题
        Sprite[] sprites = Resources.LoadAll<Sprite>("Title");
        foreach (Sprite item in sprites)
        {
            // Dictionary.Add throws on a duplicate key, so two sprites with the same name under
            // Resources/Title would stop Awake at this point.
            titleDic.Add(item.name, item);
        }

        // On a miss the title image keeps whatever sprite it already had, and only an error is
        // logged.
        if (titleDic.ContainsKey(Application.productName))
        {
            titleNameImage.sprite = titleDic[Application.productName];
            titleNameImage.SetNativeSize();
        }
        else
        {
            Debug.LogError(string.Format("没有找到[{0}]对应的图片!", Application.productName));
        }

        if (TJApp.channel.Equals("oppo"))
        {
            PlayerPrefs.SetInt("lastMode", (int)GameMode.shoot);
        }
        
        // 检查购买
        if (TJApp.channel.Equals("huawei") || TJApp.channel.Equals("meizu") || TJApp.channel.Equals("xiaomi") || TJApp.channel.Equals("oppo") || TJApp.channel.Equals("samsung") || TJApp.channel.Equals("tianzi") || TJApp.channel.Equals("tianzi1"))
        {
            PayBtn.SetActive(true);
            var i = new TJIap.Param();
            // The handler gets a list of purchases. Each coin product grants the amount named in
            // its product name and is then passed to TJIap.Consume. Names that match no branch are
            // only logged.
            i.cbi.Add(TJ.DevKit.EventType.结束, (List<TJIap.Param> list) =>
            {
                Debug.Log(115);
                foreach (TJIap.Param item in list)
                {
                    Debug.Log("恢复购买：" + item.product.name);
                    if (item.product.name.Equals("测试"))
                    {
                    }
                    if (item.product.name.Equals("金币300"))
                    {
                        coinUnit.AddCoin(300, Vector3.zero);
                        TJIap.Consume(item);
                    }
                    if (item.product.name.Equals("金币600"))
                    {
                        coinUnit.AddCoin(600, Vector3.zero);
                        TJIap.Consume(item);
                    }
                    if (item.product.name.Equals("金币1800"))
                    {
                        coinUnit.AddCoin(1800, Vector3.zero);
                        TJIap.Consume(item);
                    }
                    if (item.product.name.Equals("金币3300"))
                    {
                        coinUnit.AddCoin(3300, Vector3.zero);
                        TJIap.Consume(item);
                    }
                }
            });
            TJIap.QueryAll(i);
        }

        // Starts the browser on the circle tab. This call also sends its analytics event and plays
        // sound 1 during Awake.
        SelecteSkinState(false);
        // Restores the mode chosen last time, defaulting to normal. The mode display is drawn
        // later by the delayed call in OnEnable.
        selectedGamemode = (GameMode)PlayerPrefs.GetInt("lastMode", (int)GameMode.normal);
    }

    void OnDisable()
    {
        hutuicanvas.SetActive(false);
    }
    void OnEnable()
    {
        hutuicanvas.SetActive(true);

        coinUnit.SyncCoin();

        // The level-limit notice is shown while the player level is below 3, except on one channel
        // that also skips the level gate in StartShootGame and SuperStart.
        if (TJApp.channel.Equals("oppo"))
        {
            levelLimit.SetActive(false);
        }
        else
        {
            levelLimit.SetActive(GameCtrl.instance.level < 3);
        }

        // 设置经验
        expSlider.value = GameCtrl.instance.exp / (float)GameCtrl.instance.GetTotleExp();
        expText.text = GameCtrl.instance.exp + "/" + GameCtrl.instance.GetTotleExp();
        level.text = "" + GameCtrl.instance.level;

        // The ad button and its flag are cleared first, so a stale value from an earlier visit is
        // not used before the branches below decide.
        adBtn.SetActive(false);
        showADBtn = false;
        
        // The null check runs before Equals because channel may be empty. For these two values the
        // button shows at once; every other channel waits for config data and then for WaitAdbtn.
        if (!string.IsNullOrEmpty(TJApp.channel) && (TJApp.channel.Equals("4399") || TJApp.channel.Equals("43992")))
        {
            adBtn.SetActive(true);
            showADBtn = true;
            
            CheckGiftShow();
        }
        else
        {
            adBtn.SetActive(false);
            showADBtn = false;
           
            TJCfg.WaitForData(() =>
            {
                StartCoroutine(WaitAdbtn());
            });
        }

        soundopen.SetActive(AudioManager.SoundSwitch);
        soundClose.SetActive(!AudioManager.SoundSwitch);

        // A map left over from a previous game is cleared by invoking the clear event when the
        // screen comes back.
        if (GameCtrl.instance.MapObj != null)
        {
            GameCtrl.GameClearEvent.Invoke();
        }

        // Reapplies the saved skin and circle so the browser matches what is equipped. Both calls
        // read showADBtn, which may still be false at this point.
        SelectSkin(PlayerPrefs.GetInt("SkinIndex", 0));
        SelectCircle(PlayerPrefs.GetInt("CircleIndex", 0));
        MaxScore.text = "最高分：" + PlayerPrefs.GetInt("MaxScore", 0).ToString();
        CheckUnLock();

        // The mode objects and the banner removal are deferred by 0.1 s rather than run inside
        // OnEnable.
        TimerManager.AddDelayTimer("0.1f", 0.1f, (args) =>
        {
            TJAds.RemoveBanner();
            SyncGamemodeState();
        });
    }

    /// <summary>
    /// Decides whether the ad button shows. If not yet, it polls every 0.5 s and calls
    /// CheckGiftShow once the button becomes available.
    /// </summary>
    IEnumerator WaitAdbtn()
    {
        // Yielding a plain value makes Unity resume the coroutine on the next frame.
        yield return 1;

        // One channel gates the button on the config flag TJCfg.adOpen; all others gate it on
        // TJAds.RewardReady().
        if (TJApp.channel.Equals("vivo"))
        {
            adBtn.SetActive(TJCfg.adOpen);
            showADBtn = TJCfg.adOpen;
            if (!TJCfg.adOpen)
            {
                // Any earlier timer named "LoopCheck" is removed before a new one is added under
                // that name, and the timer removes itself once the condition turns true.
                TimerManager.Destroy("LoopCheck");
                TimerManager.AddTimerRepeat("LoopCheck", 0.5f, (args) =>
                {
                    adBtn.SetActive(TJCfg.adOpen);
                    showADBtn = TJCfg.adOpen;
                    if (showADBtn)
                    {
                        CheckGiftShow();
                    }

                    if (TJCfg.adOpen)
                    {
                        TimerManager.Destroy("LoopCheck");
                    }
                });
            }
        }
        else
        {
            adBtn.SetActive(TJAds.RewardReady());
            showADBtn = TJAds.RewardReady();
            if (!TJAds.RewardReady())
            {
                TimerManager.Destroy("LoopCheck");
                TimerManager.AddTimerRepeat("LoopCheck", 0.5f, (args) =>
                {
                    adBtn.SetActive(TJAds.RewardReady());
                    showADBtn = TJAds.RewardReady();
                    if (showADBtn)
                    {
                        CheckGiftShow();
                    }

                    if (TJAds.RewardReady())
                    {
                        TimerManager.Destroy("LoopCheck");
                    }
                });
            }
        }
        // Covers the case where the button was available on the first check, so no poller was
        // started.
        if (showADBtn)
        {
            CheckGiftShow();
        }
    }
    
    /// <summary>
    /// Static, so the value outlives this scene object. Plain starts set it to 0 and rewarded
    /// starts set it to 5.
    /// </summary>
    public static int StartNPCCount = 0;
    /// <summary>
    /// Set by OnEnable and WaitAdbtn. SelectSkin and SelectCircle read it to decide whether the
    /// extra-coin button may appear.
    /// </summary>
    public bool showADBtn;
    /// <summary>
    /// The mode the picker currently shows. It is loaded from "lastMode" and changed only by
    /// ChangeMode and ChangeGameMode.
    /// </summary>
    GameMode selectedGamemode; 

    // Use this for initialization
    public void Start()
    {
        // The stored player name fills both the input field and the player object.
        AudioManager.PlaySound(0, true);
        inputField.text = NameCreater.GetPlayerName();
        Player.PlayerName = NameCreater.GetPlayerName();
    }

    // 提交昵称
    public void Submit()
    {
        // An empty or flagged name is rejected by putting the stored name back into the field, so
        // nothing is saved and no ad call is made.
        if (System.String.IsNullOrEmpty(inputField.text))
        {
            inputField.text = NameCreater.GetPlayerName();
            UnityEngine.Debug.Log("名字不能为空");
            return;
        }

        if (NameCreater.CheckInSensitiveList(inputField.text))
        {
            inputField.text = NameCreater.GetPlayerName();
            UnityEngine.Debug.Log("名字包含敏感词汇");
            return;
        }

        // On success it logs the event, calls TJAds.ShowNormal with default parameters, and then
        // saves the name.
        Event("xgkg");

        TJAds.Param tj = new TJAds.Param();
        TJAds.ShowNormal(tj);

        NameCreater.SetPlayerName(inputField.text);
        Player.PlayerName = inputField.text;
    }

    public void RandomName()
    {
        Event("sjan");

        AudioManager.PlaySound(1, false);
        // GetName(1) returns an array, and only its first entry is used and saved at once, without
        // the sensitive-word check that Submit applies.
        string[] arrayName = NameCreater.GetName(1);
        inputField.text = arrayName[0];

        NameCreater.SetPlayerName(arrayName[0]);

        TJAds.Param tj = new TJAds.Param();
        TJAds.ShowNormal(tj);
    }

    public void StartGame()
    {
        TJGsa.Param gsaParam = new TJGsa.Param();
        // The analytics id differs by player level, below 3 versus 3 and above; the same split is
        // used in SuperStart and OpenKuaile.
        if (GameCtrl.instance.level < 3)
        {
            gsaParam.id = "xsptms";
        }
        else
        {
            gsaParam.id = "dsptms";
        }
        TJGsa.Event(gsaParam);

        // Stores the mode before the scene change, so Awake restores normal the next time this
        // screen loads.
        PlayerPrefs.SetInt("lastMode", (int)GameMode.normal);

        GameCtrl.instance.GameMode = GameMode.normal;
        AudioManager.PlaySound(2, false);

        StartNPCCount = 0; // 开始不需要复活的NPC
        SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
    }

    public void StartShootGame()
    {
        // Below level 3, on any channel but one, this returns silently with nothing saved and no
        // feedback.
        if (GameCtrl.instance.level >= 3 || TJApp.channel.Equals("oppo"))
        {
            PlayerPrefs.SetInt("lastMode", (int)GameMode.shoot);

            TJGsa.Event(new TJGsa.Param() { id = "dscjms" });

            GameCtrl.instance.GameMode = GameMode.shoot;
            AudioManager.PlaySound(2, false);

            StartNPCCount = 0; // 开始不需要复活的NPC
            SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
        }
    }

    #region NewSetting
    /// <summary>
    /// 同步游戏模式
    /// </summary>
    public void SyncGamemodeState()
    {
        // Each mode's objects are shown only when it matches selectedGamemode. A value that
        // matches no mode hides all three mode objects.
        normalMode.SetActive(selectedGamemode == GameMode.normal);
        normalFBX.SetActive(selectedGamemode == GameMode.normal);

        happyMode.SetActive(selectedGamemode == GameMode.happy);

        shootMode.SetActive(selectedGamemode == GameMode.shoot);
        shootFBX.SetActive(selectedGamemode == GameMode.shoot);

        // Both arrows are always hidden here, whatever the mode.
        leftArrow.SetActive(false);
        rigjtArrow.SetActive(false);

        happyFBX.SetActive(selectedGamemode == GameMode.happy);

        normalShootGameRoot.gameObject.SetActive(selectedGamemode != GameMode.happy);
        happyGameRoot.gameObject.SetActive(selectedGamemode == GameMode.happy);

        superNormal.gameObject.SetActive(selectedGamemode != GameMode.happy);
        superHappyel.gameObject.SetActive(selectedGamemode == GameMode.happy);

        // Example: when the integer value of selectedGamemode is 1, only modeTitle[1] and
        // modeSelectTitle[1] stay active.
        for (int i = 0; i < modeTitle.Count; i++)
        {
            modeTitle[i].SetActive((int)selectedGamemode == i);
            modeSelectTitle[i].SetActive((int)selectedGamemode == i);
        }
    }

    /// <summary>
    /// 改变游戏模式
    /// </summary>
    /// <param name="gamemode"></param>
    public void ChangeMode(int gamemode)
    {
        // The raw integer from the UI button becomes the mode with no range check, and "mode" plus
        // the number is sent as the analytics id.
        Event("mode" + gamemode);
        selectedGamemode = (GameMode)gamemode;
        SyncGamemodeState();
    }

    /// <summary>
    /// Steps the enum by one in either direction without wrapping or clamping, so callers must keep
    /// the result within the defined modes.
    /// </summary>
    public void ChangeGameMode(bool isAdd)
    {
        if (isAdd)
        {
            selectedGamemode = selectedGamemode + 1;
        }
        else
        {
            selectedGamemode = selectedGamemode - 1;
        }
        SyncGamemodeState();
    }

    public void SuperStart()
    {
        // The same level gate as StartShootGame, applied before any ad call, so a locked shoot
        // mode never asks for an ad.
        if (selectedGamemode == GameMode.shoot)
        {
            if (GameCtrl.instance.level < 3)
            {
                if (!TJApp.channel.Equals("oppo"))
                {
                    return;
                }
            }
        }

        AudioManager.PlaySound(1, false);

        TJAds.Param tj = new TJAds.Param();
        // The game starts only inside this reward callback. If no reward is given, nothing below
        // runs and the player stays on the title screen.
        tj.cbi.Add(TJ.DevKit.EventType.发放奖励, () => // 可选的回调，可以不添加
        {
            // Unlike the plain starts, which set 0, a rewarded start asks for 5.
            StartNPCCount = 5; // 需要复活的NPC和自己

            if (selectedGamemode == GameMode.shoot)
            {
                if (GameCtrl.instance.level >= 3 || TJApp.channel.Equals("oppo"))
                {
                    GameCtrl.instance.GameMode = GameMode.shoot;
                    TJGsa.Event(new TJGsa.Param() { id = "dscjmsgg" });
                    PlayerPrefs.SetInt("lastMode", (int)GameMode.shoot);
                    SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
                }
            }
            else if (selectedGamemode == GameMode.normal)
            {
                TJGsa.Param gsaParam = new TJGsa.Param();
                if (GameCtrl.instance.level < 3)
                {
                    gsaParam.id = "xsptmsgg";
                }
                else
                {
                    gsaParam.id = "dsptmsgg";
                }
                TJGsa.Event(gsaParam);

                GameCtrl.instance.GameMode = GameMode.normal;
                PlayerPrefs.SetInt("lastMode", (int)GameMode.normal);
                SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
            }
            else if (selectedGamemode == GameMode.happy)
            {
                TJGsa.Param gsaParam = new TJGsa.Param();
                if (GameCtrl.instance.level < 3)
                {
                    gsaParam.id = "xsklmsgg";
                }
                else
                {
                    gsaParam.id = "dsklmsgg";
                }
                TJGsa.Event(gsaParam);

                PlayerPrefs.SetInt("lastMode", (int)GameMode.happy);

                // In happy mode the reward is an extra life, and the scene is not changed;
                // OpenKuaile switches state instead.
                this.Player.LifeCount++;
                OpenKuaile();
            }
        });
        tj.extraAd = false; // 额外，关闭广告后不发放奖励，默认发放
        // With no ad available, only a log line is written.
        tj.cbi.Add(TJ.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(tj);
    }
    #endregion

    /// <summary>
    /// Flips the global switch, starts or stops sound 0 to match, and then swaps the on and off
    /// icons.
    /// </summary>
    public void SoundSwith()
    {
        Event("syan");

        AudioManager.SoundSwitch = !AudioManager.SoundSwitch;

        if (AudioManager.SoundSwitch)
        {
            AudioManager.PlaySound(0, true);
        }
        else
        {
            AudioManager.Stop(0);
        }

        soundopen.SetActive(AudioManager.SoundSwitch);
        soundClose.SetActive(!AudioManager.SoundSwitch);
    }

    public void PayMan()
    {
       
    }

    /// <summary>
    /// Returning to the main view resets the preview material and circle sprite to the saved
    /// indices, so a skin that was browsed but not equipped is not left on show.
    /// </summary>
    public void OpenMain()
    {
        AudioManager.PlaySound(1, false);

        skin.gameObject.SetActive(false);
        main.gameObject.SetActive(true);

        skinRenderer.SetColor("_Color", GameCtrl.instance.ArrayCircleColor[PlayerPrefs.GetInt("SkinIndex", 0)]);
        CircleSprite.GetComponent<CircelSkin>().SetCircle(PlayerPrefs.GetInt("CircleIndex", 0));
    }

    /// <summary>
    /// Reopening the browser always lands on the circle tab.
    /// </summary>
    public void OpenSkin()
    {
        Event("zpf");

        AudioManager.PlaySound(1, false);

        skin.gameObject.SetActive(true);
        main.gameObject.SetActive(false);

        SelecteSkinState(false);
    }

    /// <summary>
    /// One unlock rule. The meaning of value depends on unLockType: a coin cost, a required level,
    /// a number of login days, or a count of first-place games, as the labels in SetUnLockState
    /// show.
    /// </summary>
    [System.Serializable]
    public class Item
    {
        public UnLockType unLockType;
        public int value;
    }

    /// <summary>
    /// Items of type "no" match none of the checks in CheckUnLock or SelectSkin and show no
    /// condition label.
    /// </summary>
    [System.Serializable]
    public enum UnLockType
    {
        no,
        Coin,
        Level,
        Login,
        First,
    }

    public enum SkinState
    {
        skin,
        circle
    }


    public GameObject happyMode;
    public GameObject leftArrow;
    public GameObject rigjtArrow;
    public GameObject soundopen;
    public GameObject soundClose;
    public GameObject hasPay;
    public GameObject PayBtn;
    public GameObject skinSelected;
    public GameObject circleSelected;
    /// <summary>
    /// Which tab is active. Left, Right, Equip, UnLock and SetUnLockState all branch on it.
    /// </summary>
    SkinState skinState;
    public SpriteRenderer CircleSprite;
    public Material skinRenderer;
    public Button equip;
    public Button unLock;
    public GameObject leftBtn;
    public GameObject rightbtn;
    /// <summary>
    /// The browser positions of the two tabs are kept separately, so switching tabs returns to the
    /// item last viewed there.
    /// </summary>
    int curcircleIndex;
    int skinIndex;
    /// <summary>
    /// Indexed like GameCtrl.instance.ArrayCircleColor; circleItems is indexed like
    /// GameCtrl.instance.cirSprites.
    /// </summary>
    public Item[] skinItems;
    public Item[] circleItems;
    public GameObject ShiyongTip;
    public Slider expSlider;
    public Text level;
    public Text expText;
    public GameObject levelLimit;
    public GameObject unLockRoot;
    public GameObject title;
    public Text unlockCoin;
    public Text unlockLevel;
    public Text unlockLogin;
    public Text unlockFirst;
    public Text firstCount;
    public Text loginCount;
    public InputField reedomInputField;
    public GameObject reedom;
    public Transform reedomTran_Board;
    public CanvasGroup reedomCG;
    public Text tip;
    public GameObject shiyong;
    public GameObject gift;

    /// <summary>
    /// Sets the tab, updates the two selected markers, and redraws the current item of that tab.
    /// </summary>
    public void SelecteSkinState(bool isskin)
    {
        if (isskin)
        {
            Event("pfan");
        }
        else
        {
            Event("gq");
        }

        AudioManager.PlaySound(1, false);
        skinState = isskin ? SkinState.skin : SkinState.circle;
        skinSelected.SetActive(skinState == SkinState.skin);
        circleSelected.SetActive(skinState == SkinState.circle);

        if (isskin)
        {
            SelectSkin(skinIndex);
        }
        else
        {
            SelectCircle(curcircleIndex);
        }
    }

    /// <summary>
    /// Updates every browser control for one skin index: equip, unlock, condition labels, the
    /// extra-coin button, the preview color and the arrows. It then records the index.
    /// </summary>
    public void SelectSkin(int index)
    {
        ShiyongTip.SetActive(false);
        slinExtraCoin.SetActive(false);

        // An unlocked skin offers Equip only if it is not already the saved one, and offers extra
        // coins only when it is the saved one.
        if (PlayerPrefs.GetInt("UnLockSkin" + index, 0) == 1)
        {
            equip.gameObject.SetActive(PlayerPrefs.GetInt("SkinIndex", 0) != index);
            if (showADBtn)
            {
                slinExtraCoin.gameObject.SetActive(PlayerPrefs.GetInt("SkinIndex", 0) == index);
            }
            unLockRoot.SetActive(false);
            unLock.gameObject.SetActive(false);
        }
        else
        {
            // Turning the root off and then on makes Unity run OnEnable again on it and its
            // children.
            unLockRoot.SetActive(false);
            unLockRoot.SetActive(true);

            equip.gameObject.SetActive(false);
            SetUnLockState(index);
            if (showADBtn)
            {
                slinExtraCoin.gameObject.SetActive(true);
            }
            // Unlock appears only for coin items the player can afford. Example: cost 200 with 250
            // coins shows Unlock and hides extra coins; with 150 coins it shows extra coins
            // instead.
            if (skinItems[index].unLockType == UnLockType.Coin &&
                skinItems[index].value <= GameCtrl.instance.coin)
            {
                unLock.gameObject.SetActive(true);
                if (showADBtn)
                {
                    slinExtraCoin.gameObject.SetActive(false);
                }
            }
            else
            {
                unLock.gameObject.SetActive(false);
                if (showADBtn)
                {
                    slinExtraCoin.gameObject.SetActive(true);
                }
            }
        }

        // Any running tween is killed and the scale reset before the endless 1 to 0.9 yoyo starts,
        // so repeated selections don't stack tweens.
        if (slinExtraCoin.activeInHierarchy)
        {
            slinExtraCoin.transform.DOKill();
            slinExtraCoin.transform.localScale = Vector3.one;
            slinExtraCoin.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        skinRenderer.SetColor("_Color", GameCtrl.instance.ArrayCircleColor[index]);

        // Hiding the arrows at both ends keeps Left and Right clicks within 0 to
        // ArrayCircleColor.Length - 1.
        leftBtn.SetActive(index != 0);
        rightbtn.SetActive(index != GameCtrl.instance.ArrayCircleColor.Length - 1);

        skinIndex = index;
    }

    /// <summary>
    /// Works like SelectSkin for circles, with one added case: circle 14 during an active trial.
    /// </summary>
    public void SelectCircle(int index)
    {
        slinExtraCoin.SetActive(false);
        ShiyongTip.SetActive(false);
        // During the one-hour trial, circle 14 counts as owned: the trial tip shows, the unlock
        // controls hide, and Equip appears unless it is already equipped.
        if (index == 14 && CheckInTry())
        {
            ShiyongTip.SetActive(true);
            equip.gameObject.SetActive(PlayerPrefs.GetInt("CircleIndex", 0) != index);
            unLockRoot.SetActive(false);
            unLock.gameObject.SetActive(false);
            if (showADBtn)
            {
                slinExtraCoin.gameObject.SetActive(PlayerPrefs.GetInt("CircleIndex", 0) == index);
            }
            if (slinExtraCoin.activeInHierarchy)
            {
                slinExtraCoin.transform.DOKill();
                slinExtraCoin.transform.localScale = Vector3.one;
                slinExtraCoin.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }

            CircleSprite.GetComponent<CircelSkin>().SetCircle(index);
            leftBtn.SetActive(index != 0);
            // The right arrow bound comes from cirSprites.Count, not from circleItems.Length.
            rightbtn.SetActive(index != GameCtrl.instance.cirSprites.Count - 1);

            curcircleIndex = index;
        }
        else
        {
            // The unlocked and locked paths below follow the same rules as SelectSkin, using the
            // "UnLockCircle" keys and circleItems.
            if (PlayerPrefs.GetInt("UnLockCircle" + index, 0) == 1)
            {
                equip.gameObject.SetActive(PlayerPrefs.GetInt("CircleIndex", 0) != index);
                if (showADBtn)
                {
                    slinExtraCoin.gameObject.SetActive(PlayerPrefs.GetInt("CircleIndex", 0) == index);
                }
                unLockRoot.SetActive(false);
                unLock.gameObject.SetActive(false);
            }
            else
            {
                unLockRoot.SetActive(false);
                unLockRoot.SetActive(true);

                equip.gameObject.SetActive(false);
                SetUnLockState(index);
                if (showADBtn)
                {
                    slinExtraCoin.gameObject.SetActive(true);
                }
                if (circleItems[index].unLockType == UnLockType.Coin &&
                circleItems[index].value <= GameCtrl.instance.coin)
                {
                    unLock.gameObject.SetActive(true);
                    if (showADBtn)
                    {
                        slinExtraCoin.gameObject.SetActive(false);
                    }
                }
                else
                {
                    unLock.gameObject.SetActive(false);
                    if (showADBtn)
                    {
                        slinExtraCoin.gameObject.SetActive(true);
                    }
                }
            }
            if (slinExtraCoin.activeInHierarchy)
            {
                slinExtraCoin.transform.DOKill();
                slinExtraCoin.transform.localScale = Vector3.one;
                slinExtraCoin.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            CircleSprite.GetComponent<CircelSkin>().SetCircle(index);
            leftBtn.SetActive(index != 0);
            rightbtn.SetActive(index != GameCtrl.instance.cirSprites.Count - 1);

            curcircleIndex = index;
        }
    }

    /// <summary>
    /// Moves one item on the active tab; the arrow visibility set by the Select methods keeps the
    /// index in range.
    /// </summary>
    public void LeftBtnClick()
    {
        AudioManager.PlaySound(1, false);
        if (skinState == SkinState.circle)
        {
            SelectCircle(curcircleIndex - 1);
        }
        else
        {
            SelectSkin(skinIndex - 1);
        }
    }

    public void RightBtnClick()
    {
        AudioManager.PlaySound(1, false);
        if (skinState == SkinState.circle)
        {
            SelectCircle(curcircleIndex + 1);
        }
        else
        {
            SelectSkin(skinIndex + 1);
        }
    }

    /// <summary>
    /// Saves the viewed item as equipped and sends an analytics id made of a prefix plus the index,
    /// then hides Equip because the item is now the saved one.
    /// </summary>
    public void Equip()
    {
        AudioManager.PlaySound(1, false);

        if (skinState == SkinState.circle)
        {
            PlayerPrefs.SetInt("CircleIndex", curcircleIndex);
            TJGsa.Event(new TJGsa.Param() { id = "gpf" + curcircleIndex });
        }
        else
        {
            PlayerPrefs.SetInt("SkinIndex", skinIndex);
            TJGsa.Event(new TJGsa.Param() { id = "rpf" + skinIndex });
        }

        equip.gameObject.SetActive(false);
    }

    public void SetCircleState()
    {

    }

    public void SetSkinState()
    {

    }

    /// <summary>
    /// 显示解锁条件状态
    /// </summary>
    /// <param name="index"></param>
    public void SetUnLockState(int index)
    {
        // The item list is chosen by skinState at call time, not by which Select method called
        // this.
        Item unLockItem = null;

        if (skinState == SkinState.skin)
        {
            unLockItem = skinItems[index];
        }
        else
        {
            unLockItem = circleItems[index];
        }

        if (unLockItem != null)
        {
            title.gameObject.SetActive(false);
            unlockCoin.transform.parent.gameObject.SetActive(false);
            unlockLevel.gameObject.SetActive(false);
            unlockLogin.gameObject.SetActive(false);
            unlockFirst.gameObject.SetActive(false);

            // Any pending label timer is removed first, so fast browsing shows only the latest
            // item's condition. The labels appear 0.1 s after being hidden.
            TimerManager.Destroy("delayShowCon");
            TimerManager.AddDelayTimer("delayShowCon", 0.1f, (args) =>
            {
                title.gameObject.SetActive(true);
                unlockCoin.transform.parent.gameObject.SetActive(unLockItem.unLockType == UnLockType.Coin);
                unlockCoin.text = unLockItem.value.ToString();
                unlockLevel.gameObject.SetActive(unLockItem.unLockType == UnLockType.Level);
                unlockLevel.text = "等级" + unLockItem.value + "级";
                unlockLogin.gameObject.SetActive(unLockItem.unLockType == UnLockType.Login);
                unlockLogin.text = unLockItem.value + "日登陆";
                unlockFirst.gameObject.SetActive(unLockItem.unLockType == UnLockType.First);
                unlockFirst.text = "累计" + unLockItem.value + "局第一";
            });
        }
    }

    public void UnLock()
    {
        AudioManager.PlaySound(1, false);
        Item unLockItem = null;
        if (skinState == SkinState.skin)
        {
            unLockItem = skinItems[skinIndex];
            // The cost is taken from the player's coins with no type or balance check here;
            // SelectSkin and SelectCircle show this button only for affordable coin items.
            GameCtrl.instance.coin -= unLockItem.value;
            PlayerPrefs.SetInt("UnLockSkin" + skinIndex, 1);
        }
        else
        {
            unLockItem = circleItems[curcircleIndex];
            GameCtrl.instance.coin -= unLockItem.value;
            PlayerPrefs.SetInt("UnLockCircle" + curcircleIndex, 1);

            // Buying circle 14 outright ends the trial offer; CheckGiftShow then hides the gift
            // because the circle is now unlocked.
            if (curcircleIndex == 14)
            {
                CheckGiftShow();
            }
        }

        unLock.gameObject.SetActive(false);
        equip.gameObject.SetActive(true);
        unLockRoot.SetActive(false);

        coinUnit.SyncCoin();
    }

    /// <summary>
    /// Grants every non-coin item whose threshold is met and which is still locked. Example: a
    /// Login item with value 3 unlocks once LoginCount reaches 3. Coin items are never unlocked
    /// here.
    /// </summary>
    public void CheckUnLock()
    {
        firstCount.text = "已累计" + PlayerPrefs.GetInt("FirstCount", 0) + "局";
        loginCount.text = "已登陆" + PlayerPrefs.GetInt("LoginCount", 0) + "日";
        // For skins only, a few threshold values also send a one-off analytics event at the moment
        // of unlock; circles unlock without events.
        for (int i = 0; i < skinItems.Length; i++)
        {
            if (skinItems[i].unLockType == UnLockType.Level &&
                PlayerPrefs.GetInt("UnLockSkin" + i, 0) == 0 && skinItems[i].value <= GameCtrl.instance.level)
            {
                PlayerPrefs.SetInt("UnLockSkin" + i, 1);

            }

            if (skinItems[i].unLockType == UnLockType.First &&
                PlayerPrefs.GetInt("UnLockSkin" + i, 0) == 0 && skinItems[i].value <= PlayerPrefs.GetInt("FirstCount", 0))
            {
                PlayerPrefs.SetInt("UnLockSkin" + i, 1);
                if (skinItems[i].value == 10)
                {
                    Event("fs");
                }
                if (skinItems[i].value == 20)
                {
                    Event("hs");
                }
            }

            if (skinItems[i].unLockType == UnLockType.Login &&
                PlayerPrefs.GetInt("UnLockSkin" + i, 0) == 0 && skinItems[i].value <= PlayerPrefs.GetInt("LoginCount", 0))
            {
                PlayerPrefs.SetInt("UnLockSkin" + i, 1);
                if (skinItems[i].value == 3)
                {
                    Event("cs");
                }
                if (skinItems[i].value == 5)
                {
                    Event("bs");
                }
            }
        }

        for (int i = 0; i < circleItems.Length; i++)
        {
            if (circleItems[i].unLockType == UnLockType.Level &&
                PlayerPrefs.GetInt("UnLockCircle" + i, 0) == 0 && circleItems[i].value <= GameCtrl.instance.level)
            {
                PlayerPrefs.SetInt("UnLockCircle" + i, 1);

            }

            if (circleItems[i].unLockType == UnLockType.First &&
                PlayerPrefs.GetInt("UnLockCircle" + i, 0) == 0 && circleItems[i].value <= PlayerPrefs.GetInt("FirstCount", 0))
            {
                PlayerPrefs.SetInt("UnLockCircle" + i, 1);

            }

            if (circleItems[i].unLockType == UnLockType.Login &&
                PlayerPrefs.GetInt("UnLockCircle" + i, 0) == 0 && circleItems[i].value <= PlayerPrefs.GetInt("LoginCount", 0))
            {
                PlayerPrefs.SetInt("UnLockCircle" + i, 1);

            }
        }
    }

    /// <summary>
    /// Resets the panel to zero scale and zero alpha, then fades in and scales to 0.6 over 0.2 s.
    /// </summary>
    public void OpenReedom()
    {
        Event("dhm");

        reedomTran_Board.localScale = Vector3.zero;
        reedomCG.DOKill();
        reedomCG.alpha = 0;

        gameObject.SetActive(true);

        // SetUpdate(true) makes these DOTween tweens run on unscaled time, so they still play when
        // Time.timeScale is 0.
        reedomCG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        reedomTran_Board.DOScale(Vector3.one * 0.6f, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        tip.text = string.Empty;
        reedom.SetActive(true);

        reedomInputField.text = string.Empty;
    }

    /// <summary>
    /// The panel is deactivated only in the fade's OnComplete, after the 0.2 s close animation.
    /// </summary>
    public void CloseReedom()
    {
        reedomTran_Board.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        reedomCG.DOFade(0, 0.2f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() =>
        {
            reedom.SetActive(false);
        });
    }

    /// <summary>
    /// Each prefix can be redeemed once, tracked by a PlayerPrefs key of the same name. The rest of
    /// the code, with the prefix removed, must parse as an int.
    /// </summary>
    public void Commit()
    {
        int value = 0;
        string code = reedomInputField.text;
        bool tipShown = false;
        // Example: "AYJCS123" leaves "123", which parses, so 50 coins are granted; "AYJCSabc"
        // leaves "abc", which fails, and the error tip is shown.
        if (code.Contains("AYJCS"))
        {
            if (PlayerPrefs.HasKey("AYJCS"))
            {
                Tip("同种类型的兑换码只能使用一次哦～");
                tipShown = true;
            }
            else if (int.TryParse(code.Replace("AYJCS", string.Empty), out _))
            {
                PlayerPrefs.SetInt("AYJCS", 1);
                value = 50;
            }
            else
            {
                Tip("兑换码错误!!!");
            }
        }
        if (code.Contains("BYJCS"))
        {
            if (PlayerPrefs.HasKey("BYJCS"))
            {
                Tip("同种类型的兑换码只能使用一次哦～");
                tipShown = true;
            }
            else if (int.TryParse(code.Replace("BYJCS", string.Empty), out _))
            {
                PlayerPrefs.SetInt("BYJCS", 1);
                value = 100;
            }
            else
            {
                Tip("兑换码错误!!!");
            }
        }
        if (code.Contains("CYJCS"))
        {
            if (PlayerPrefs.HasKey("CYJCS"))
            {
                Tip("同种类型的兑换码只能使用一次哦～");
                tipShown = true;
            }
            else if (int.TryParse(code.Replace("CYJCS", string.Empty), out _))
            {
                PlayerPrefs.SetInt("CYJCS", 1);
                value = 150;
            }
            else
            {
                Tip("兑换码错误!!!");
            }
        }
        // Coins are granted and the panel closed only for a nonzero value. The generic error tip
        // appears only if no "already used" tip was shown.
        if (value != 0)
        {
            Event("dhcg");
            coinUnit.AddCoin(value, Vector3.zero);
            CloseReedom();
        }
        else if (!tipShown)
        {
            Tip("兑换码错误!!!");
        }


        // Every attempt that grants nothing sends the failure event, including the "already used"
        // case.
        if (value == 0)
        {
            Event("dhsb");
        }
    }

    public void Tip(string s)
    {
        tip.text = s;
    }

    public void OpenShop()
    {
        Event("jbtb");

        SceneManager.instance.OpenScene(SceneManager.SceneName.Shop);
    }

    /// <summary>
    /// Happy mode does not load the game scene: it saves the mode, closes the title scene, shifts
    /// StateManager to Matching, and then requests a banner.
    /// </summary>
    public void OpenKuaile()
    {
        PlayerPrefs.SetInt("lastMode", (int)GameMode.happy);

        GameCtrl.instance.GameMode = GameMode.happy;
        SceneManager.instance.CloseScene(SceneManager.SceneName.Title);
        StateManager.Instance.ShiftTo(StateManager.Matching);
        TJGsa.Param gsaParam = new TJGsa.Param();
        if (GameCtrl.instance.level < 3)
        {
            gsaParam.id = "xsklms";
        }
        else
        {
            gsaParam.id = "dsklms";
        }
        TJGsa.Event(gsaParam);
        TJAds.ShowBanner(new TJAds.Param() { place = TJAds.Place.左下 });
    }

    /// <summary>
    /// The reward callback adds 25 coins from the button's world position, and a declined reward
    /// only logs the failure event.
    /// </summary>
    public void ExtraCoin()
    {
        Event("scggan");

        AudioManager.PlaySound(1, false);

        TJAds.Param tj = new TJAds.Param();
        tj.cbi.Add(TJ.DevKit.EventType.发放奖励, () => // 可选的回调，可以不添加
        {
            Event("mfjbcg");
            coinUnit.AddCoin(25, slinExtraCoin.transform.position, 0);
        });
        tj.extraAd = false; // 额外，关闭广告后不发放奖励，默认发放
        tj.cbi.Add(TJ.DevKit.EventType.不发奖励, () =>
        {
            Event("mfjbsb");
            Debug.Log("没有广告");
        });
        tj.cbi.Add(TJ.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(tj);
    }

    /// <summary>
    /// Shared helper that sends s as the analytics event id.
    /// </summary>
    public void Event(string s)
    {
        TJGsa.Event(new TJGsa.Param() { id = s });
    }

    public void OpenShiYong()
    {
        shiyong.SetActive(true);
        Event("dakailiwu");
    }

    public void CloseShiyong()
    {
        shiyong.SetActive(false);
    }

    /// <summary>
    /// On reward, the current time is saved as BuffTime, the equipped circle is saved in
    /// LastCircleIndex, and circle 14 is equipped for the trial.
    /// </summary>
    public void SHIyong()
    {
        Event("shiyongpifu");

        TJAds.Param tj = new TJAds.Param();
        tj.cbi.Add(TJ.DevKit.EventType.发放奖励, () => // 可选的回调，可以不添加
        {
            // Saved as a tick count, which CheckInTry and CheckGiftShow parse back into a
            // DateTime.
            PlayerPrefs.SetString("BuffTime", System.DateTime.Now.Ticks.ToString());
            CloseShiyong();
            gift.SetActive(false);
            PlayerPrefs.SetInt("LastCircleIndex", PlayerPrefs.GetInt("CircleIndex", 0));
            PlayerPrefs.SetInt("CircleIndex", 14);
            CircleSprite.GetComponent<CircelSkin>().SetCircle(14);
        });
        tj.extraAd = false; // 额外，关闭广告后不发放奖励，默认发放
        tj.cbi.Add(TJ.DevKit.EventType.不发奖励, () =>
        {
            Debug.Log("没有广告");
        });
        tj.cbi.Add(TJ.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(tj);
    }

    /// <summary>
    /// True only while circle 14 is still locked and BuffTime is less than 60 minutes old. Example:
    /// a trial started 45 minutes ago gives true; one started 75 minutes ago gives false.
    /// </summary>
    public bool CheckInTry()
    {
        if (PlayerPrefs.GetInt("UnLockCircle" + 14, 0) == 1)
        {
            return false;
        }

        string timeStr = PlayerPrefs.GetString("BuffTime");
        if (string.IsNullOrEmpty(timeStr)) // 第一次点的时候
        {
            return false;
        }
        else
        {
            long t = long.Parse(timeStr);
            System.DateTime dtTime = new System.DateTime(t);
            if ((System.DateTime.Now - dtTime).TotalMinutes < 60)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Decides whether the trial gift shows. It is hidden once circle 14 is bought or while a trial
    /// is running. Otherwise it pulses between scale 1 and 1.2.
    /// </summary>
    public void CheckGiftShow()
    {
        if (PlayerPrefs.GetInt("UnLockCircle" + 14, 0) == 1)
        {
            gift.SetActive(false);
            return;
        }

        string timeStr = PlayerPrefs.GetString("BuffTime");
        if (string.IsNullOrEmpty(timeStr)) // 第一次点的时候
        {
            gift.SetActive(true);
            gift.transform.DOKill();
            gift.transform.localScale = Vector3.one;
            gift.transform.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            long t = long.Parse(timeStr);
            System.DateTime dtTime = new System.DateTime(t);
            if ((System.DateTime.Now - dtTime).TotalMinutes < 60)
            {
                gift.SetActive(false);
            }
            else
            {
                // After a trial expires, the circle saved before it is equipped again. Then -1 is
                // stored, so the restore happens only once per trial.
                int lastCircle = PlayerPrefs.GetInt("LastCircleIndex", -1);
                if (lastCircle != -1)
                {
                    PlayerPrefs.SetInt("CircleIndex", lastCircle);
                    CircleSprite.GetComponent<CircelSkin>().SetCircle(lastCircle);
                    PlayerPrefs.SetInt("LastCircleIndex", -1);
                }
                gift.SetActive(true);
                gift.transform.DOKill();
                gift.transform.localScale = Vector3.one;
                gift.transform.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }
    }
}
