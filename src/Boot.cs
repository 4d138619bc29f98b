/*
 * Builds the whole game scene in code, in an order the scripts depend on. Each object is kept
 * inactive while its fields are set and is activated afterwards, so that, as in Unity, Awake and
 * OnEnable find filled fields. The managers come first, because the title reads
 * GameRuleController.Instance and SceneManager needs GameCtrl.instance. The screens follow, and
 * then SceneManager opens the title. Fill gives every serialised field still left empty an object
 * of its own, so explicit fields are set before it runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scene, built in code as Unity would load it: the managers, then the screens, then the title opens.</summary>
public static class Boot
{
    /// <summary>
    /// This is the number of opponents, so there are Opponents + 1 players, and it also divides the
    /// circle that MakePlayer places them on.
    /// </summary>
    public const int Opponents = 4;

    public static void Start()
    {
        // ListPlayers is static and outlives Engine.Reset, so it is cleared here; otherwise a
        // second Start would add five more players.
        Engine.Reset();
        Application.productName = "CrowdRush";
        GameCtrl.ListPlayers.Clear();

        var managers = new GameObject("Managers");
        managers.SetActive(false);
        var gameCtrl = managers.AddComponent<GameCtrl>();
        managers.AddComponent<TimerManager>();
        // This creates seven children, Sound0 to Sound6, each with its own AudioSource.
        managers.AddComponent<AudioManager>().sounds = Enumerable.Range(0, 7).Select(i => Child(managers.transform, "Sound" + i).AddComponent<AudioSource>()).ToArray();
        managers.AddComponent<StateManager>();
        managers.AddComponent<ScoreManager>();
        managers.AddComponent<GameRuleController>().Player = Child(managers.transform, "HappyPlayer").AddComponent<BallHolderController>();
        // There are eight colours, numbered from 1 in GameCtrl.StartRound, which deals them out to
        // the opponents.
        gameCtrl.ArrayCircleColor = new[] { new Color(1, 0.3f, 0.3f), new Color(0.3f, 0.6f, 1), new Color(1, 0.85f, 0.2f), new Color(0.4f, 0.9f, 0.4f),
            new Color(0.8f, 0.4f, 1), new Color(1, 0.6f, 0.2f), new Color(0.2f, 0.9f, 0.9f), new Color(1, 0.5f, 0.8f) };
        // The 15 sprites, circle0 to circle14, carry names only and match the 15 circle items in
        // BuildTitle.
        gameCtrl.cirSprites = Enumerable.Range(0, 15).Select(i => new Sprite { name = "circle" + i }).ToList();
        var prefabs = new GameObject("Prefabs");
        // The prefab templates stay inactive and only act once StartRound instantiates them.
        prefabs.SetActive(false);
        gameCtrl.PrefNode = Child(prefabs.transform, "NPC");
        gameCtrl.PrefNode.AddComponent<NPC>();
        gameCtrl.PrefNode.AddComponent<Renderer>();
        gameCtrl.PrefNode.AddComponent<Collider>().radius = 0.15f;
        gameCtrl.MapPrefab = Child(prefabs.transform, "Map");
        // The five buildings go on layer 8, the layer whose renderer shaders host Show prints.
        foreach (var pos in new[] { new Vector3(0, 0, -8), new Vector3(7, 0, 2), new Vector3(7, 0, 6), new Vector3(-7, 0, 3), new Vector3(0, 0, 9) })
        {
            var building = Child(gameCtrl.MapPrefab.transform, "Building");
            building.layer = 8;
            building.transform.localPosition = pos;
            building.AddComponent<Renderer>();
            building.AddComponent<Collider>().radius = 1.5f;
        }
        // Activation runs the managers' Awake, which sets GameCtrl.instance and
        // GameRuleController.Instance, both needed below.
        managers.SetActive(true);

        var canvas = new GameObject("SceneManager");
        canvas.SetActive(false);
        var title = Screen<TitleScene>(canvas, "Title");
        var game = Screen<GameScene>(canvas, "Game");
        var finish = Screen<FinishScene>(canvas, "Finish");
        // The array follows SceneName's order, Title, Game, Finish, Rate, Shop, because
        // SceneManager indexes it by the enum's value.
        canvas.AddComponent<SceneManager>().scenes = new SceneCtrl[] { title, game, finish, Screen<SceneCtrl>(canvas, "Rate"), Screen<SceneCtrl>(canvas, "Shop") };
        BuildTitle(title);
        BuildGame(game, gameCtrl);
        // Rank and KillCount are set before Fill(finish), which skips fields that are not null.
        finish.Rank = Child(finish.transform, "Rank");
        for (int i = 1; i <= 3; i++)
            Image(finish.Rank.transform, "Rank" + i);
        finish.KillCount = Child(Child(finish.transform, "KillCountPanel").transform, "KillCount").AddComponent<Text>();
        Fill(finish);
        canvas.SetActive(true);
        // ChangeTo needs SceneManager.instance, which only exists once the canvas above is active.
        SceneManager.instance.ChangeTo(SceneManager.SceneName.Title);
    }

    static void BuildTitle(TitleScene title)
    {
        // Unlock conditions: one per skin colour and one per circle; circle 14 is the trial circle.
        title.skinItems = Items("no:0 Coin:100 Level:3 Login:3 First:10 Coin:300 Login:5 First:20");
        // The circle list has 15 entries, one for each sprite in cirSprites.
        title.circleItems = Items("no:0 Coin:100 Level:2 Login:2 First:3 Coin:200 Level:4 Login:4 First:5 Coin:300 Level:6 Login:6 First:8 Coin:400 Coin:500");
        title.unlockCoin = Child(Child(title.transform, "unlockCoinPanel").transform, "unlockCoin").AddComponent<Text>();
        title.CircleSprite = Child(title.transform, "CircleSprite").AddComponent<SpriteRenderer>();
        title.CircleSprite.gameObject.AddComponent<CircelSkin>();
        // This reads the Instance set when the managers were activated.
        title.Player = GameRuleController.Instance.Player;
        Fill(title);
        // Panels that the title opens on demand.
        title.skin.SetActive(false);
        title.reedom.SetActive(false);
        title.shiyong.SetActive(false);
    }

    static void BuildGame(GameScene game, GameCtrl gameCtrl)
    {
        var players = Child(game.transform, "Players").transform;
        // The ids run from 0 to 4, and ListPlayers[i] is the player with id i.
        for (int id = 0; id <= Opponents; id++)
            GameCtrl.ListPlayers.Add(MakePlayer(players, id));
        Player human = GameCtrl.ListPlayers[0];
        human.Arrow = Child(human.transform, "Arrow").AddComponent<SpriteRenderer>().transform;
        var rap = Child(human.transform, "RapHelper");
        // The RapHelper sits 2 units behind the human, with a trigger of radius 1.
        rap.transform.localPosition = new Vector3(0, 0, -2);
        rap.AddComponent<RapHelper>()._color = new Color(1, 1, 1, 0.3f);
        var rapCollider = rap.AddComponent<Collider>();
        rapCollider.isTrigger = true;
        rapCollider.radius = 1;

        // This is the PlayerCtrl that host touch and release find and press.
        var touch = Child(game.transform, "TouchPanel").AddComponent<PlayerCtrl>();
        touch.Target = human.PlayerRig;
        touch.Role = human.RoleTran;
        Fill(touch);
        // The array has only one parent, and StartRound places the map under that parent's own
        // parent, which is the Game screen.
        gameCtrl.NPCParentTran = new[] { Child(game.transform, "NPCs").transform };
        // There is one arrow for each opponent, ArrayArrow1 to ArrayArrow4. It is set by hand
        // because Fill leaves array fields alone.
        game.ArrayArrow = Enumerable.Range(1, Opponents).Select(i => Child(game.transform, "ArrayArrow" + i)).ToArray();
        foreach (var arrow in game.ArrayArrow)
            arrow.AddComponent<Image>();
        Fill(game);
        // Shown for a moment when they happen.
        game.killInfo.gameObject.SetActive(false);
        game.sizeUp.SetActive(false);
    }

    /// <summary>A root holding the player object; the human is 0, the opponents start around it.</summary>
    static Player MakePlayer(Transform parent, int id)
    {
        // Each player gets a PlayerN root with a Body child that holds the scripts.
        var body = Child(Child(parent, "Player" + id).transform, "Body");
        var p = body.AddComponent<Player>();
        p.PlayerID = id;
        p.isOpponent = id > 0;
        p.PlayerRig = body.AddComponent<Rigidbody>();
        body.AddComponent<Collider>().isTrigger = true;
        p.RoleTran = Child(body.transform, "Role").transform;
        p.mMaterial = p.RoleTran.gameObject.AddComponent<Renderer>().material;
        p.normalFBX = Child(p.RoleTran, "normalFBX");
        p.normalFBX.AddComponent<Animator>();
        p.shootFBX = Child(p.RoleTran, "shootFBX");
        p.shootFBX.AddComponent<Animator>();
        p.mName = Child(body.transform, "Name").AddComponent<Text>();
        p.ListNPC = new List<NPC>();
        // The opponents spread by quarter turns at radius 6. Id 1 is at 90° giving (0,0,6), id 2
        // gives (-6,0,0), id 3 gives (0,0,-6), and id 4 at 360° gives about (6,0,0). The human
        // starts at (0,0,-1).
        float angle = id * 2 * 3.14159f / Opponents;
        p.norStartPos = id == 0 ? new Vector3(0, 0, -1) : new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * 6;
        // In shoot mode each start lies 1.2 times farther out; id 1 starts at (0,0,7.2).
        p.shootStartPos = p.norStartPos * 1.2f;
        body.transform.position = p.norStartPos;
        return p;
    }

    static T Screen<T>(GameObject canvas, string name) where T : SceneCtrl
    {
        var screen = Child(canvas.transform, name);
        // Screens start hidden; only SceneManager shows them.
        screen.SetActive(false);
        return screen.AddComponent<T>();
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>A UI element: buttons, icons, panels.</summary>
    static GameObject Image(Transform parent, string name)
    {
        var go = Child(parent, name);
        go.AddComponent<Image>();
        return go;
    }

    static TitleScene.Item[] Items(string spec)
    {
        // "Coin:100" gives unLockType Coin with value 100. An unknown type name makes Enum.Parse
        // throw, and a word without a colon throws on index 1.
        return spec.Split(' ').Select(s => new TitleScene.Item
        {
            unLockType = (TitleScene.UnLockType)System.Enum.Parse(typeof(TitleScene.UnLockType), s.Split(':')[0]),
            value = int.Parse(s.Split(':')[1]),
        }).ToArray();
    }

    /// <summary>Gives each empty serialised field of a script an object of its own under the script's object.</summary>
    static void Fill(MonoBehaviour script)
    {
        foreach (var f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Only public or [SerializeField] fields that are still null are filled. Value types
            // are never null, so they are skipped, as are types not handled below, arrays
            // included.
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(script) != null) continue;
            System.Type t = f.FieldType;
            // A GameObject field gets an Image child named after the field.
            if (t == typeof(GameObject))
                f.SetValue(script, Image(script.transform, f.Name));
            else if (t == typeof(Transform))
                f.SetValue(script, Child(script.transform, f.Name).transform);
            else if (t == typeof(Material))
                f.SetValue(script, new Material(Shader.Find("Standard")));
            else if (t == typeof(List<GameObject>))
                f.SetValue(script, System.Enum.GetNames(typeof(GameMode)).Select(m => Image(script.transform, f.Name + "_" + m)).ToList());
            else if (t.IsSubclassOf(typeof(Component)))
            {
                var c = Child(script.transform, f.Name).AddComponent(t);
                f.SetValue(script, c);
                // Only the game's own scripts are filled in turn; a library component such as Text
                // is left with its defaults.
                if (t.Assembly == typeof(Boot).Assembly)
                    Fill((MonoBehaviour)c);
            }
        }
    }
}
