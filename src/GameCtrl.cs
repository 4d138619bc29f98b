/*
 * Keeps the player's progress and runs each round. Level, exp and coin go straight to PlayerPrefs
 * on each read and write. The round state is static, so other scripts reach it without the
 * instance. Opening the Game screen calls StartRound. Update then counts RoundTime down and calls
 * GameOverEvent, which Awake points at RoundOver, and RoundOver ranks the players and changes to
 * the Finish screen. GameClearEvent, pointed at ClearMap, destroys the map and its NPCs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameCtrl : MonoBehaviour
{
    public static GameCtrl instance;

    #region 进度
    /// <summary>
    /// The getter defaults to level 1 when nothing is saved.
    /// </summary>
    public int level { get { return PlayerPrefs.GetInt("level", 1); } set { PlayerPrefs.SetInt("level", value); } }
    public int exp { get { return PlayerPrefs.GetInt("exp", 0); } set { PlayerPrefs.SetInt("exp", value); } }
    public int coin { get { return PlayerPrefs.GetInt("coin", 0); } set { PlayerPrefs.SetInt("coin", value); } }
    public GameMode GameMode;
    public Color[] ArrayCircleColor;
    public List<Sprite> cirSprites;
    public int happyRank;
    #endregion

    #region 对局
    public static bool isStart;
    public static List<Player> ListPlayers = new List<Player>();
    public static int[] ListColor;
    public static string[] ListName;
    public static int KillCount;
    public static System.Action GameOverEvent;
    public static System.Action GameClearEvent;
    public GameObject PrefNode;
    public Transform[] NPCParentTran;
    public GameObject MapObj;
    public GameObject MapPrefab;
    public int FreeNPCCount = 40;
    public float MapSize = 10;
    public float RoundTime = 90;
    private float time;
    #endregion

    void Awake()
    {
        instance = this;
        isStart = false;
        GameOverEvent = RoundOver;
        GameClearEvent = ClearMap;
    }

    /// <summary>The exp that the current level needs.</summary>
    public int GetTotleExp()
    {
        // For example, level 1 needs 20 exp and level 3 needs 60.
        return 20 * level;
    }

    /// <summary>Adds exp, levelling up while it reaches the total; true when it levelled up.</summary>
    public bool Addexp(int n)
    {
        int total = exp + n;
        bool levelUp = false;
        // Starting at level 1 with exp 15, Addexp(30) gives a total of 45. That reaches 20, so the
        // total drops to 25 at level 2. Level 2 needs 40, so the loop stops with exp 25 and
        // returns true.
        while (total >= GetTotleExp())
        {
            total -= GetTotleExp();
            level++;
            levelUp = true;
        }
        exp = total;
        return levelUp;
    }

    public void resetHappyRank()
    {
        happyRank = 0;
    }

    /// <summary>The Game screen opens: opponents' colours and names, the map and its NPCs, then the players.</summary>
    public void StartRound()
    {
        KillCount = 0;
        // Colours are numbered from 1, so the human's saved skin index 0 stands for colour 1.
        int skin = PlayerPrefs.GetInt("SkinIndex", 0) + 1;
        // With eight colours and skin 0, colours 2 to 8 are shuffled, and opponents 1 to 4 take
        // the first four. ListColor[0] stays 0.
        var colors = Enumerable.Range(1, ArrayCircleColor.Length).Where(c => c != skin).OrderBy(c => Random.Range(0f, 1f)).ToList();
        ListColor = new int[ListPlayers.Count];
        for (int i = 1; i < ListPlayers.Count; i++)
            ListColor[i] = colors[i - 1];
        // Names are drawn for the opponents only.
        ListName = NameCreater.GetName(ListPlayers.Count - 1);

        MapObj = Instantiate(MapPrefab, Vector3.zero, Quaternion.identity, NPCParentTran[0].parent);
        for (int i = 0; i < FreeNPCCount; i++)
        {
            var pos = new Vector3(Random.Range(-MapSize, MapSize), 0, Random.Range(-MapSize, MapSize));
            // None on a player's start: a crowd starts with the followers that it is given.
            if (ListPlayers.Any(p => Vector3.Distance(pos, GameMode == GameMode.normal ? p.norStartPos : p.shootStartPos) < 2))
                i--;
            else
                Instantiate(PrefNode, pos, Quaternion.identity, NPCParentTran[0]);
        }

        isStart = true;
        time = RoundTime;
        foreach (var player in ListPlayers)
            player.gameObject.SetActive(true);
    }

    void Update()
    {
        if (!isStart) return;
        // The timer only runs while isStart is true.
        time -= Time.deltaTime;
        if (time <= 0)
            GameOverEvent();
    }

    /// <summary>Ends the round once: ranks by PlayerScore, the best score, then the results.</summary>
    void RoundOver()
    {
        // The guard lets a second call after the round has ended do nothing.
        if (!isStart) return;
        isStart = false;
        // Only the living players are ranked, from 1 by descending PlayerScore; dead players keep
        // whatever Rank they had.
        var alive = ListPlayers.Where(p => p.isAlive).OrderByDescending(p => p.PlayerScore).ToList();
        for (int i = 0; i < alive.Count; i++)
            alive[i].Rank = i + 1;
        // Index 0 is the human, whose score alone can raise MaxScore.
        int score = (int)ListPlayers[0].PlayerScore;
        if (score > PlayerPrefs.GetInt("MaxScore", 0))
            PlayerPrefs.SetInt("MaxScore", score);
        SceneManager.instance.ChangeTo(SceneManager.SceneName.Finish);
    }

    void ClearMap()
    {
        Destroy(MapObj);
        MapObj = null;
        // The list is copied before the NPCs are destroyed.
        foreach (var npc in NPCParentTran[0].GetComponentsInChildren<NPC>().ToList())
            Destroy(npc.gameObject);
    }
}
