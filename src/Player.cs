/*
 * Drives one competitor, either the local player or an AI opponent as set by isOpponent. Size is
 * the central state: its setter rescales the body, model, name label and mass. When Score crosses
 * a threshold it calls Grow or Smaller, which tween Size by half steps, and trigger contacts in
 * normal mode let a clearly bigger player kill one without NPC followers. OnEnable picks the model
 * for the game mode and calls Init to reset position, colour, scores and starting followers.
 * Update steers opponents by fleeing, chasing or wandering and keeps NPC followers checked, while
 * BeKilled and GameOver stop the repeating NPC jump call and freeze physics.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Player : MonoBehaviour
{
    #region 引用
    public Camera FollowCamera;
    public Transform RoleTran;
    public Rigidbody PlayerRig;
    public bool isOpponent = false;
    public int PlayerID = 0;
    public Material mMaterial;
    public Text mName;
    public Transform Arrow;
    public SpriteRenderer RangeCircle;
    public int Rank;
    public bool isAlive = true;
    #endregion
    #region 参数
    private Vector2 SizeRange = new Vector2(1f, 5);
    /// <summary>
    /// Maps scale to a stage number: an x of 1 gives 1, 1.5 gives 2, and the cap of 5 gives 9. Mass
    /// and the arrow offset follow it.
    /// </summary>
    public float SizeStage { get { return (transform.localScale.x - 1) / 0.5f + 1; } }

    public Animator animator;

    public List<NPC> ListNPC;

    private Vector3 _dir = Vector3.zero;

    private float _playerscore;
    public int killPoint;

    #region 游戏模式
    public GameObject normalFBX;
    public GameObject shootFBX;
    public Vector3 norStartPos;
    public Vector3 shootStartPos;
    #endregion




    public float PlayerScore
    {
        get { return _playerscore; }
        set
        {
            // Negative values are stored as 0.
            _playerscore = value < 0 ? 0 : value;
        }
    }
    private float _score;
    public float Score
    {
        set
        {
            if (!GameCtrl.isStart) //未开始状态不接受加分
            {
                // Before the round starts only positive values are dropped; zero and negative
                // values still go through.
                if (value > 0)
                    return;
            }
            //小于0掉级
            if (value >= Size * 10 + (Size - 1) * 10)
            {
                // The threshold is 20 × Size − 10: Size 1 needs 10 and Size 1.5 needs 20. Reaching
                // it grows the player one step and restarts the score at 0.
                Grow();
                _score = 0;
            }
            else if (value < 0)
            {
                // Going below zero at the smallest sizes only floors the score. Otherwise the
                // player shrinks a step, and the score is set one below the threshold of the
                // smaller size: from Size 2, currentSize 1.5 gives 15 + 5 − 1 = 19. Size is read
                // before the shrink tween has moved it.
                if (Size < 1.5f)
                {
                    _score = 0;
                }
                else
                {
                    Smaller();
                    float currentSize = Size - 0.5f;
                    _score = currentSize * 10 + (currentSize - 1) * 10 - 1;
                }
            }
            else
            {
                _score = value;
            }
        }
        get { return _score; }
    }
    public float Size
    {
        get { return transform.localScale.x; }
        set
        {
            // Only the top is clamped, to SizeRange.y of 5. The role model is scaled to 4 + size
            // (size 1 gives 5), and the name label's height and scale follow that model.
            float currentValue = Mathf.Min(SizeRange.y, value);
            RoleTran.localScale = Vector3.one * (4 + currentValue);
            DateSetting.SetLocalPositionY(mName.transform, RoleTran.localScale.y / 5 * 0.9f);
            mName.transform.localScale = Vector3.one * RoleTran.localScale.y / 50;

            // The root is flattened to a fifth of its width on y. It is set before the mass, so
            // SizeStage reads the new scale: size 2 gives stage 3 and mass 45.
            transform.localScale = new Vector3(currentValue, currentValue / 5, currentValue);
            PlayerRig.mass = 15 * SizeStage;
            if (!isOpponent)
            {
                // Only the local player's arrow is pushed forward as the stage grows.
                DateSetting.SetLocalPositionZ(Arrow, 0.1f + Mathf.Lerp(0.03f, 0.023f, SizeStage / 8) * SizeStage);
            }
        }
    }

    public GameObject matmesh;


    public Vector3 StartPos;//记录起始位置
    #endregion



    #region AI专属
    private float OpponentAngle = 0f;//避免运行轨迹单一问题，直接随机（目前AI逻辑为：被撞后反弹以及奔跑中每帧都有几率偏移移动）
    private bool checkingCorner;
    private Vector3 checkingPos;//检测是否走入角落

    private bool needChangeDir;//切换方向，不然会出现往前跑一段距离后回头跑的感觉;
    private bool FreeSeek;//停止追赶或跑开，恢复随机方向运动。

    #endregion
    void Awake()
    {
        // Recorded once, so OnDisable can return opponents here.
        StartPos = gameObject.transform.position;
    }
    void SetSpeed(float speed)
    {
        animator.SetFloat("speed", speed);
    }
    void OnEnable()
    {
        GameObject role = null;
        // Both models are hidden, then the one for the mode is shown: normal uses normalFBX and
        // every other mode uses shootFBX. The animator is taken from it before Init, which needs
        // it.
        normalFBX.SetActive(false);
        shootFBX.SetActive(false);
        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            role = normalFBX;
        }
        else
        {
            role = shootFBX;
        }

        role.SetActive(true);
        animator = role.GetComponentInChildren<Animator>();
        Init();
        // Subscribed here and removed in OnDisable, so a disabled player does not react to game
        // over.
        GameCtrl.GameOverEvent += GameOver;
    }
    void OnDisable()
    {
        GameCtrl.GameOverEvent -= GameOver;
        if (isOpponent)//解决由于关闭处于撞墙状态物体无法被关闭影响下次游戏的bug
            PlayerRig.transform.position = StartPos;
    }
    void GameOver()
    {
        // Stops the repeating ScenedRepeat call and freezes physics.
        CancelInvoke();
        PlayerRig.isKinematic = true;
    }
    void ScenedRepeat()
    {
        // Runs once a second. The chance of a jump is the NPC count out of 50 (10 NPCs give 20%),
        // and with 50 or more a random NPC jumps every time.
        if (ListNPC.Count > 0 && Random.Range(0, 50) < ListNPC.Count)
            ListNPC[Random.Range(0, ListNPC.Count)].Jump();
    }

    void CheckInCorner()
    {
        // Only one check runs at a time. It compares the position now with the one 0.3 s later;
        // moving under 0.3 units counts as stuck, which forces a turn and 0.5 s of free wandering.
        // Timer names carry the instance ID, so each player has its own.
        if (checkingCorner) return;
        checkingPos = transform.position;
        checkingCorner = true;
        TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "CheckInCorner", 0.3f, x =>
        {
            checkingCorner = false;
            if (Vector3.Distance(checkingPos, gameObject.transform.position) < 0.3f)
            {

                needChangeDir = true;
                FreeSeek = true;
                TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "FreeSeek", 0.5f, y =>
                {
                    FreeSeek = false;
                });
            }
        });
    }
    /// <summary>
    /// 寻找更大体型的用于规避
    /// </summary>
    /// <returns></returns>
    Vector3 GetBiggerEnemyDir()
    {
        // Returns the position of the threat, not a direction, and Vector3.zero means none. Among
        // other active players within 5 units whose score is above 10 and above this player's, the
        // highest scorer wins. Shoot mode never flees.
        if (GameCtrl.instance.GameMode == GameMode.shoot) return Vector3.zero;
        float maxScore = 0;
        Vector3 Dir = Vector3.zero;
        foreach (var item in GameCtrl.ListPlayers)
        {
            if (item == this) continue;
            if (!item.transform.parent.gameObject.activeInHierarchy) continue;
            if (item.PlayerScore <= 10) continue;
            if (item.PlayerScore <= PlayerScore) continue; //仅规避大于自己级别但靠近自己的人  10是初始级别规避不合理 
            if (Vector3.Distance(item.transform.position, transform.position) >= 5) continue;
            if (maxScore >= item.PlayerScore) continue;
            maxScore = item.PlayerScore;
            Dir = item.transform.position;
        }
        return Dir;
    }


    Vector3 GetSmallerEnemyDir()
    {
        // Returns the first player in list order that scores below this one and is within 8 units,
        // and only once this player's own score is above 10. Vector3.zero means no target, and
        // shoot mode never chases.
        if (GameCtrl.instance.GameMode == GameMode.shoot) return Vector3.zero;
        foreach (var item in GameCtrl.ListPlayers)
        {
            if (item == this) continue;
            if (!item.transform.parent.gameObject.activeInHierarchy) continue;
            if (PlayerScore <= 10) continue;
            if (item.PlayerScore >= PlayerScore) continue;//仅搜索比自己小的玩家
            if (Vector3.Distance(item.transform.position, transform.position) >= 8) continue;
            return item.transform.position;
        }
        return Vector3.zero;
    }

    void Update()
    {
        if (isOpponent && GameCtrl.isStart && transform.parent.gameObject.activeInHierarchy)
        {
            // AI steering runs in this order of priority: a forced turn after getting stuck;
            // random drift when nothing is near or FreeSeek is set; fleeing the biggest nearby
            // threat; then chasing a smaller player.
            CheckInCorner();

            if (needChangeDir)
            {
                needChangeDir = false;
                // Adds 90 to the angle in either direction with even odds, then rebuilds the
                // heading from its cosine and sine.
                OpponentAngle += UnityEngine.Random.Range(0, 100) < 50 ? -90 : 90;
                _dir.x = Mathf.Cos(OpponentAngle);
                _dir.z = Mathf.Sin(OpponentAngle);
            }
            else if ((GetBiggerEnemyDir().Equals(Vector3.zero) && GetSmallerEnemyDir().Equals(Vector3.zero)) || FreeSeek)
            {
                // Drift nudges the angle by 0.1 in either direction each frame.
                OpponentAngle += 0.1f * (UnityEngine.Random.Range(0, 100) < 50 ? -1 : 1);
                _dir.x = Mathf.Cos(OpponentAngle);
                _dir.z = Mathf.Sin(OpponentAngle);
            }
            else if (!GetBiggerEnemyDir().Equals(Vector3.zero))
            {
                Vector3 dir = GetBiggerEnemyDir() - transform.position;
                // The heading points straight away from the threat.
                _dir.x = -dir.normalized.x;
                _dir.z = -dir.normalized.z;
            }
            else if (!GetSmallerEnemyDir().Equals(Vector3.zero))
            {
                //持续追赶
                TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "stopChase", Random.Range(3, 6), x =>
                {
                    FreeSeek = true;
                    TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "FreeSeek1", 4f, y =>
                    {
                        FreeSeek = false;
                    });
                });
                // The timer above ends the chase after 3, 4 or 5 seconds by setting FreeSeek for 4
                // s. The heading toward the target gets a random jitter of up to 0.05 per axis.
                Vector3 dir = GetSmallerEnemyDir() - transform.position;
                _dir.x = dir.normalized.x + Random.Range(-0.05f, 0.05f);
                _dir.z = dir.normalized.z + Random.Range(-0.05f, 0.05f);
            }

            // Opponents move at 3 times the heading. Yaw is the angle from world forward, negated
            // when heading toward negative x.
            PlayerRig.velocity = _dir * 3;
            DateSetting.SetEulerAnglesY(RoleTran, Vector3.Angle(_dir, Vector3.forward) * (_dir.x < 0 ? -1 : 1));
        }
        // Runs for every player, so the local player's animation follows the velocity PlayerCtrl
        // sets.
        SetSpeed(PlayerRig.velocity.magnitude);

        for (int i = 0; i < ListNPC.Count; i++)
        {
            if (isOpponent)//其他人检测自己关闭则位置依附主角
            {
                // Opponents more than 8 units from the first listed player hide their NPCs. Coming
                // back within range shows each NPC again at the opponent's position before its
                // position check.
                if ((GameCtrl.ListPlayers[0].transform.position - transform.position).magnitude > 8)
                {
                    if (ListNPC[i] != null && ListNPC[i].gameObject.activeSelf)
                    {
                        ListNPC[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (ListNPC[i] != null && !ListNPC[i].gameObject.activeSelf)
                    {
                        ListNPC[i].transform.position = transform.position;
                        ListNPC[i].gameObject.SetActive(true);
                    }
                    ListNPC[i].CheckPos();
                }
            }
            else
            {
                ListNPC[i].CheckPos();
            }
        }
    }

    /// <summary>
    /// 开始初始化
    /// </summary>
    void Init()
    {
        // The start position depends on mode: normal uses norStartPos and any other mode uses
        // shootStartPos.
        PlayerRig.transform.position = GameCtrl.instance.GameMode == GameMode.normal ? norStartPos : shootStartPos;

        PlayerRig.transform.localScale = Vector3.one;
        isAlive = true;
        PlayerRig.isKinematic = false;
        if (isOpponent)
        {
            // ListColor holds 1-based colour indices per PlayerID, while ArrayArrow and ListName
            // are indexed by PlayerID − 1, so opponent IDs start at 1. The local player's colour
            // comes from the SkinIndex preference.
            mColor = GameCtrl.instance.ArrayCircleColor[GameCtrl.ListColor[PlayerID] - 1];
        }
        else
        {
            mColor = GameCtrl.instance.ArrayCircleColor[PlayerPrefs.GetInt("SkinIndex", 0)];
        }
        mMaterial.SetColor("_Color", mColor);
        if (Arrow != null)
            Arrow.GetComponent<SpriteRenderer>().color = mColor;
        if (isOpponent)
        {
            GameScene.instance.ArrayArrow[PlayerID - 1].GetComponent<Image>().color = mColor;
            mName.text = GameCtrl.ListName[PlayerID - 1];
        }
        else
        {
            mName.text = NameCreater.GetPlayerName();
        }
        mName.color = mColor;
        ListNPC.Clear();
        PlayerScore = 0;
        killPoint = 0;
        Score = 0;

        Size = SizeRange.x;
        // Random starting heading for the AI drift.
        OpponentAngle = UnityEngine.Random.Range(0, 360);

        //添加队伍
        if (!isOpponent || isOpponent && UnityEngine.Random.Range(0, 100) < 10)
        {
            // The local player always starts with TitleScene.StartNPCCount followers, and an
            // opponent does with a 10% chance. For the local player only, preferences add 2 more
            // when Rate is 1 and 7 more when Pay is 1.
            for (int i = 0; i < TitleScene.StartNPCCount; i++)
            {
                AddChild();
            }
        }
        // Clears the shared static initAdd flag 0.2 s after any player initialises.
        TimerManager.AddDelayTimer("waitinitAdd", 0.2f, x =>
        {
            initAdd = false;
        });

        if (PlayerPrefs.GetInt("Rate", 0) == 1 && !isOpponent)//送2个NPC
        {
            for (int i = 0; i < 2; i++)
            {
                AddChild();
            }
        }
        if (PlayerPrefs.GetInt("Pay", 0) == 1 && !isOpponent)//送7个NPC
        {
            for (int i = 0; i < 7; i++)
            {
                AddChild();
            }
        }
        // ScenedRepeat starts after 1 s and repeats each second until CancelInvoke.
        InvokeRepeating("ScenedRepeat", 1, 1);
    }
    /// <summary>
    /// 如果有队伍 则不会得到大小改变，产生等级将死效果
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerStay(Collider other)//进入检测
    {
        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            // In normal mode a dead player ignores contacts; outside normal mode this method has
            // no alive check.
            if (!isAlive)
            {
                return;
            }
            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null)
            {
                npc.Draw(this);
            }
            else
            {
                var player = other.transform.GetComponent<Player>();
                if (player != null && player.isAlive)
                {
                    // A kill needs a size lead of more than 0.3 and a loser with no NPCs. Size 2
                    // against 1.5 kills, 1.5 against 1.5 does nothing, and having any follower
                    // protects a player. Only the local player's kills are counted.
                    if (Size - player.Size > 0.3f && player.ListNPC.Count == 0)
                    {
                        player.BeKilled(this);
                        GameScene.instance.ShowKillInfo(mName, player.mName);
                        if (!isOpponent)
                            GameCtrl.KillCount++;
                    }
                    else if (player.Size - Size > 0.3f && ListNPC.Count == 0)
                    {
                        BeKilled(player);
                        GameScene.instance.ShowKillInfo(player.mName, mName);
                    }
                }
            }
        }
        else
        {
            // Outside normal mode players never fight, and only NPCs with no Master are drawn.
            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null && npc.Master == null)
            {
                npc.Draw(this);
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        // Same rules as OnTriggerStay, except that a dead player ignores contacts in every mode.
        if (!isAlive)
        {
            return;
        }
        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null)
            {
                npc.Draw(this);
            }
            else
            {
                var player = other.transform.GetComponent<Player>();
                if (player != null && player.isAlive)
                {
                    if (Size - player.Size > 0.3f && player.ListNPC.Count == 0)
                    {
                        player.BeKilled(this);
                        GameScene.instance.ShowKillInfo(mName, player.mName);
                        if (!isOpponent)
                            GameCtrl.KillCount++;
                    }
                    else if (player.Size - Size > 0.3f && ListNPC.Count == 0)
                    {
                        BeKilled(player);
                        GameScene.instance.ShowKillInfo(player.mName, mName);
                    }
                }
            }
        }
        else
        {
            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null && npc.Master == null)
            {
                npc.Draw(this);
            }
        }
    }
    void Grow()
    {
        if (!GameCtrl.isStart)
            return;
        float cache = Size;
        // Tweens a local copy from the current size to 0.5 more over 0.5 s and writes it back
        // through Size on each update, so scale, mass and label follow. OutBack easing overshoots
        // the target briefly, still capped at 5 by the setter. Nothing happens before the round
        // starts.
        DOTween.To(() => cache, x => cache = x, Size + 0.5f, 0.5f).OnUpdate(() =>
        {
            Size = cache;
        }).SetEase(Ease.OutBack);
        if (!isOpponent)
            GameScene.instance.ShowSizeUp();
    }

    void Smaller()
    {
        if (!GameCtrl.isStart)
            return;
        float cache = Size;
        // Shrinks by 0.5 in the same way, with InBack easing.
        DOTween.To(() => cache, x => cache = x, Size - 0.5f, 0.5f).OnUpdate(() =>
        {
            Size = cache;
        }).SetEase(Ease.InBack);
        // The collider stays off for 0.1 s until waitOpen turns it back on, so no trigger
        // callbacks fire for this player in that time.
        GetComponent<Collider>().enabled = false;
        StartCoroutine(waitOpen());
    }

    IEnumerator waitOpen()
    {
        yield return new WaitForSeconds(0.1f);
        GetComponent<Collider>().enabled = true;
    }
    /// <summary>
    /// 死亡
    /// </summary>
    void BeKilled(Player _killer)
    {
        // The player is marked dead and frozen at once, so other players' contact checks skip it.
        // Its body then shrinks to nothing over 0.5 s and is deactivated.
        isAlive = false;

        PlayerRig.isKinematic = true;
        PlayerScore = 0;
        killPoint = 0;
        CancelInvoke();
        PlayerRig.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            PlayerRig.gameObject.SetActive(false);
        });
        // The local player's death raises GameOverEvent, which also reaches this player's own
        // GameOver handler.
        if (!isOpponent)
            GameCtrl.GameOverEvent();
        AudioManager.PlaySound(4);
    }

    public void AddChild()
    {
        // A dead player spawns nothing. Otherwise a new PrefNode goes under NPCParentTran[0] at
        // the player's position; for the local player it is offset by up to 0.3 on x and z.
        if (!isAlive)
        {
            return;
        }
        var npcObj = Instantiate(GameCtrl.instance.PrefNode, transform.position, Quaternion.identity, GameCtrl.instance.NPCParentTran[0]);
        if (!isOpponent)
        {
            npcObj.transform.position = transform.position + new Vector3(Random.Range(-0.3f, 0.3f), 0, Random.Range(-0.3f, 0.3f));
        }
    }

    public static bool initAdd = true;

    #region 颜色相关
    public Color mColor;//当前颜色

    #endregion
}
