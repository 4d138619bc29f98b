/*
 * Builds the end-of-round results screen each time it is enabled: it ranks the local player, fills
 * in score and kill labels, grants coins and experience by rank, animates the experience bar,
 * shows interstitial ads depending on the distribution channel and sometimes opens the rating
 * scene. OnEnable runs the whole sequence, calling SetRank to pick the rank badge and Addexp to
 * apply and animate experience. Addexp must run after the slider has been set to the pre-reward
 * ratio, so the animation starts from the old value. ChangeToTitle leaves for the title scene, and
 * ExtraCoin offers a bonus through a rewarded ad.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using HyperCasual;

public class FinishScene : SceneCtrl
{
    public GameObject Rank;
    public Text Score;
    public Text KillCount;
    public CoinUnit coinUnit;


    /// <summary>
    /// Static, so it is shared by every instance and never reset here; it counts results screens
    /// for the every-third-screen interstitial rule in one channel.
    /// </summary>
    private static int count = 0;
    public Text level;
    public Text addexp;
    public Text addcoin;

    public GameObject adBtn;
    /// <summary>
    /// Set on entry and cleared by a timer one second later, so an enable within that window skips
    /// the whole results setup and cannot grant rewards twice.
    /// </summary>
    private bool justRewarded = false;

    public Slider expSlider;
    public Text expText;


    Dictionary<string, Sprite> titleDic = new Dictionary<string, Sprite>();
    private void Awake()
    {
        // Every sprite in the Resources "Title" folder is keyed by its name; Dictionary.Add throws
        // if two sprites share a name.
        var arr = Resources.LoadAll<Sprite>("Title");
        foreach (var item in arr)
        {
            titleDic.Add(item.name, item);
        }
    }
    void OnEnable()
    {
        if (!justRewarded)
        {
            coinUnit.SyncCoin();
            // The slider and text show the experience from before this round's reward; Addexp
            // below animates onward from here.
            expSlider.value = (float)GameCtrl.instance.exp / GameCtrl.instance.GetTotleExp();
            expText.text = GameCtrl.instance.exp + "/" + GameCtrl.instance.GetTotleExp();
            level.text = "" + GameCtrl.instance.level;
            justRewarded = true;
            TimerManager.AddDelayTimer("DelayJustRewarded", 1, x =>
            {
                justRewarded = false;
            });


            count++;

            TJAds.Param param = new TJAds.Param();
            // One channel shows the reward button according to the ad switch; every other channel
            // shows it only when a rewarded ad is ready.
            if (TJApp.channel.Equals("vivo"))
                adBtn.SetActive(TJCfg.adOpen);
            else
                adBtn.SetActive(TJAds.RewardReady());

            if (adBtn.activeInHierarchy)
            {
                adBtn.transform.localScale = Vector3.one;
                // The scale is reset and any earlier pulse is killed, so looping yoyo tweens from
                // previous showings do not stack and each pulse runs between 1 and 0.9.
                adBtn.transform.DOKill();
                adBtn.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            if (TJApp.channel.Equals("meizu"))
            {
                if (TJCfg.adOpen)
                {
                    TJAds.ShowNormal(param);
                }
                else
                {
                    // With ads switched off, this channel shows the interstitial only on every
                    // third results screen: count 3, 6, 9 and so on.
                    if (count % 3 == 0)
                        TJAds.ShowNormal(param);
                }
            }
            else if (TJApp.channel.Equals("vivo"))
            {
                //vivo随机播放插屏， 等待0.5-2.5s再显示
                TimerManager.AddDelayTimer("waitvivoChaping", UnityEngine.Random.Range(0.5f, 2.5f), x =>
                {
                    TJAds.ShowNormal(param);
                });

            }
            else
            {
                TJAds.ShowNormal(param);
            }

            int _rank = 0;

            if (GameCtrl.instance.GameMode == GameMode.happy)
            {
                // happyRank is zero-based, so 0 becomes rank 1.
                _rank = GameCtrl.instance.happyRank + 1;

                SetRank(_rank);
                if (_rank == 1)
                {
                    AudioManager.PlaySound(6);
                }
                else
                {
                    AudioManager.PlaySound(5);
                }
            }
            else
            {
                if (GameCtrl.ListPlayers[0].isAlive)
                {
                    _rank = GameCtrl.ListPlayers[0].Rank;
                    SetRank(GameCtrl.ListPlayers[0].Rank);
                    AudioManager.PlaySound(6);
                }
                else
                {
                    // When the first listed player is dead, it ranks just behind every player
                    // still alive: with two alive, its rank is 3.
                    int aliveCount = 0;
                    foreach (var item in GameCtrl.ListPlayers)
                    {
                        if (item.isAlive)
                        {
                            aliveCount++;
                        }
                    }
                    _rank = aliveCount + 1;
                    SetRank(_rank);
                    AudioManager.PlaySound(5);
                }
            }

            // The score shown depends on mode: PlayerScore rounded down in normal, killPoint in
            // shoot, and the per-game kill total from ScoreManager otherwise.
            if (GameCtrl.instance.GameMode == GameMode.normal)
            {
                Score.text = ((int)GameCtrl.ListPlayers[0].PlayerScore).ToString();
            }
            else if (GameCtrl.instance.GameMode == GameMode.shoot)
            {
                Score.text = GameCtrl.ListPlayers[0].killPoint.ToString();
            }
            else
            {
                Score.text = ScoreManager.Instance.KillPerOneGame.ToString();
            }


            // Shoot mode hides the kill row. A mode other than the three listed leaves the row as
            // the last showing set it.
            if (GameCtrl.instance.GameMode == GameMode.normal)
            {
                KillCount.text = "+" + GameCtrl.KillCount.ToString();
                KillCount.transform.parent.gameObject.SetActive(true);
            }
            else if (GameCtrl.instance.GameMode == GameMode.shoot)
            {
                KillCount.transform.parent.gameObject.SetActive(false);
            }
            else if (GameCtrl.instance.GameMode == GameMode.happy)
            {
                KillCount.text = "+" + GameRuleController.Instance.Player.killCount.ToString();
                KillCount.transform.parent.gameObject.SetActive(true);

            }
            

            int coin = 0;
            int exp = 0;
            // Rewards by rank: 1st gets 20 coins and 20 exp, 2nd 15 and 15, 3rd 10 coins and 12
            // exp, any other rank 5 and 10. A first place also increments the FirstCount
            // preference.
            if (_rank == 1)
            {
                coin = 20;
                exp = 20;
                var firstCount = PlayerPrefs.GetInt("FirstCount", 0);
                firstCount++;
                PlayerPrefs.SetInt("FirstCount", firstCount);
            }
            else if (_rank == 2)
            {
                coin = 15;
                exp = 15;
            }
            else if (_rank == 3)
            {
                coin = 10;
                exp = 12;
            }
            else
            {
                coin = 5;
                exp = 10;
            }

            addexp.text = "+" + exp;
            addcoin.text = "+" + coin;
            Addexp(exp);
            coinUnit.AddCoin(coin, addcoin.transform.position, 0.5f);

            // The counter is incremented before the check and saved after it. The rating scene
            // therefore opens on the 3rd, 6th, 9th results screen overall, but only while the Rate
            // preference is still 0 and ads are on.
            int rateCount = PlayerPrefs.GetInt("rateCount", 0);
            rateCount++;
            if (rateCount % 3 == 0 && PlayerPrefs.GetInt("Rate", 0) == 0 && TJCfg.adOpen)
            {
                SceneManager.instance.OpenScene(SceneManager.SceneName.Rate);
            }
            PlayerPrefs.SetInt("rateCount", rateCount);
        }
    }

    /// <summary>
    /// 设置
    /// </summary>
    public void SetRank(int rank)
    {
        // Only the child at index rank − 1 is shown; a rank of 0 or one above the child count
        // hides them all.
        for (int i = 0; i < Rank.transform.childCount; i++)
        {
            Rank.transform.GetChild(i).gameObject.SetActive(i + 1 == rank);
        }
    }

    public void Addexp(int _exp)
    {
        // Old experience and the level total are read first because GameCtrl.Addexp changes them.
        // Each experience point is worth 0.1 s of tween time.
        int oldExp = GameCtrl.instance.exp;
        int total = GameCtrl.instance.GetTotleExp();
        float speed = 0.1f;
        //是否升级
        bool isLevelUp = GameCtrl.instance.Addexp(_exp);

        if (isLevelUp)
        {
            // On a level-up the bar fills to full over the points that were missing (90 of 100
            // takes 1 s). It then restarts from empty, fills to the new level's ratio and shows
            // the new level number.
            expSlider.DOValue(1, (total - oldExp) * speed).OnComplete(() =>
            {
                expSlider.value = 0;
                float value = (float)GameCtrl.instance.exp / GameCtrl.instance.GetTotleExp();
                expSlider.DOValue(value, (int)(value * GameCtrl.instance.GetTotleExp()) * speed).OnUpdate(() =>
                {
                    expText.text = (int)(GameCtrl.instance.GetTotleExp() * expSlider.value) + "/" + GameCtrl.instance.GetTotleExp();
                });

                level.text = "" + GameCtrl.instance.level;
            }).OnUpdate(() =>
            {
                expText.text = (int)(total * expSlider.value) + "/" + total;
            });
        }
        else
        {
            float value = (float)GameCtrl.instance.exp / GameCtrl.instance.GetTotleExp();

            // Without a level-up, the duration follows the total experience now held, not the
            // amount gained: holding 50 points gives a 5 s tween. The text uses the total read
            // before the call.
            expSlider.DOValue(value, (int)(value * GameCtrl.instance.GetTotleExp()) * speed).OnUpdate(() =>
            {
                expText.text = (int)(total * expSlider.value) + "/" + total;
            });

        }

    }

    public void ChangeToTitle()
    {
        // An analytics event is sent before switching to the title scene. Happy mode also shifts
        // the state machine back and resets its rank.
        TJGsa.Param param = new TJGsa.Param();
        param.id = "jxyx";
        TJGsa.Event(param);

        SceneManager.instance.ChangeTo(SceneManager.SceneName.Title);
        if (GameCtrl.instance.GameMode == GameMode.happy)
        {
            StateManager.Instance.ShiftTo(StateManager.Back);

            GameCtrl.instance.resetHappyRank();
        }
    }

    public void ExtraCoin()
    {
       
        AudioManager.PlaySound(1);

        TJAds.Param param = new TJAds.Param();
        // The first callback grants 25 coins from the button's position and hides the button, so
        // the bonus can be taken once per showing; the other callback only logs.
        param.cbi.Add(TJ.DevKit.EventType.发放奖励, () =>
        {
            coinUnit.AddCoin(25, adBtn.transform.position);
            adBtn.SetActive(false);
        });
        param.extraAd = false;
        param.cbi.Add(TJ.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(param);
    }
}
