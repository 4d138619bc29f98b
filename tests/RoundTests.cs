/*
 * Plays rounds through the Scene helper and checks the movement and crowd rules: drag steering,
 * followers joining and following, opponents fleeing or chasing by score, opponents' followers
 * hiding far from the human, stealing followers, killing by size, the human's death ending the
 * round, shoot mode, starting followers and buildings turning see-through. Time passes through
 * Scene.Wait, and positions, sizes and scores are set directly between waits to build each
 * situation. Scene.Feed gives a player the stated number of followers, as the ListNPC counts after
 * it show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RoundTests
{
    [Fact]
    public void TouchAndDragSteersTheHuman()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        var ctrl = Scene.Find<PlayerCtrl>();
        // The pointer goes down at x 100 and is dragged to x 200, a drag along +x, which the
        // asserts read as a move toward positive x with the body turned 90 degrees about y.
        Input.mousePosition = new Vector3(100, 100, 0);
        ctrl.OnPointerDown(new PointerEventData());
        Input.mousePosition = new Vector3(200, 100, 0);
        Scene.Wait(1);
        Assert.InRange(Scene.Human.transform.position.x, 2.8f, 3.2f);
        Assert.Equal(90, Scene.Human.RoleTran.eulerAngles.y, 1);
        Assert.True(GameScene.instance.TeachCG.alpha < 1);
        // A drag of only 0.1 pixels from where the pointer went down is taken as no input, so the
        // human's velocity drops to zero.
        Input.mousePosition = new Vector3(100.1f, 100, 0);
        Scene.Wait(0.1f);
        Assert.Equal(Vector3.zero, Scene.Human.PlayerRig.velocity);
        Input.mousePosition = new Vector3(100, 300, 0);
        Scene.Wait(0.1f);
        // Once the pointer is released the human stops, although the last drag pointed up the
        // screen.
        ctrl.OnPointerUp(new PointerEventData());
        Scene.Wait(0.1f);
        Assert.Equal(Vector3.zero, Scene.Human.PlayerRig.velocity);
    }

    [Fact]
    public void FollowersGrowTheCrowdAndFollowIt()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Scene.Human.transform.position = new Vector3(20, 0, 20);
        Scene.Wait(0.1f);
        Scene.Feed(Scene.Human, 10);
        Assert.Equal(10, Scene.Human.ListNPC.Count);
        Assert.True(GameScene.instance.sizeUp.activeSelf);
        // Ten followers raise the size to 1.5 and the mass to 30 within 0.6 seconds, and they
        // count toward PlayerScore but not toward Score.
        Scene.Wait(0.6f);
        Assert.Equal(1.5f, Scene.Human.Size, 2);
        Assert.Equal(30, Scene.Human.PlayerRig.mass, 1);
        Assert.Equal(0, Scene.Human.Score);
        Assert.Equal(10, Scene.Human.PlayerScore);
        // Moving the human 3 units along x and waiting 1.5 seconds checks that every follower
        // catches up to within 1 unit.
        Scene.Human.transform.position = new Vector3(23, 0, 20);
        Scene.Wait(1.5f);
        Assert.All(Scene.Human.ListNPC, n => Assert.True(Vector3.Distance(n.transform.position, Scene.Human.transform.position) < 1));
    }

    [Fact]
    public void OpponentsFleeBiggerAndChaseSmallerPlayers()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Scene.Wait(0.1f);
        Player rival = GameCtrl.ListPlayers[1];
        Scene.Human.transform.position = new Vector3(20, 0, 20);
        rival.transform.position = new Vector3(23, 0, 20);
        // With the human at 20 points the rival 3 units to its +x side runs away along +x; after
        // the scores swap to 5 and 20 and the rival is put at x 26, it heads back along -x toward
        // the human.
        Scene.Human.PlayerScore = 20;
        Scene.Wait(0.1f);
        Assert.True(rival.PlayerRig.velocity.x > 2.5f);
        Scene.Human.PlayerScore = 5;
        rival.PlayerScore = 20;
        rival.transform.position = new Vector3(26, 0, 20);
        Scene.Wait(0.1f);
        Assert.True(rival.PlayerRig.velocity.x < -2.5f);
    }

    [Fact]
    public void OpponentsFollowersHideFarFromTheHuman()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Scene.Wait(0.1f);
        Player rival = GameCtrl.ListPlayers[1];
        // Three followers of the rival are all switched off with the rival at x 20 and all on
        // again at x 4.
        Scene.Feed(rival, 3);
        rival.transform.position = new Vector3(20, 0, 0);
        Scene.Wait(0.1f);
        Assert.All(rival.ListNPC, n => Assert.False(n.gameObject.activeSelf));
        rival.transform.position = new Vector3(4, 0, 0);
        Scene.Wait(0.1f);
        Assert.All(rival.ListNPC, n => Assert.True(n.gameObject.activeSelf));
    }

    [Fact]
    public void CrowdsStealFollowersAndBiggerPlayersKill()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Scene.Human.transform.position = new Vector3(-20, 0, -20);
        Player victim = GameCtrl.ListPlayers[2];
        // At size 2 the human is the bigger one, so sharing the victim's spot kills it and
        // KillCount goes to 1.
        Scene.Human.Size = 2;
        victim.transform.position = Scene.Human.transform.position;
        Scene.Wait(0.1f);
        Assert.False(victim.isAlive);
        Assert.Equal(1, GameCtrl.KillCount);
        Assert.Equal(Scene.Human.mName.text + " 击败了 " + victim.mName.text, GameScene.instance.killInfo.text);
        Assert.True(GameScene.instance.killInfo.gameObject.activeSelf);
        // Running into it again while it shrinks away does not kill it twice.
        Scene.Human.transform.position = new Vector3(-10, 0, -10);
        Scene.Wait(0.1f);
        Scene.Human.transform.position = victim.transform.position;
        Scene.Wait(0.1f);
        Assert.Equal(1, GameCtrl.KillCount);

        Player rival = GameCtrl.ListPlayers[1];
        // Held 5 units from the human: an opponent's followers hide beyond 8.
        rival.PlayerRig.isKinematic = true;
        rival.transform.position = new Vector3(-20, 0, -15);
        Scene.Feed(rival, 10);
        Scene.Wait(0.6f);
        Assert.Equal(1.5f, rival.Size, 2);
        // A follower that wanders into the human's circle changes crowds; the rival falls below 0 and shrinks.
        rival.ListNPC[0].transform.position = Scene.Human.transform.position;
        Scene.Wait(0.6f);
        Assert.Single(Scene.Human.ListNPC);
        Assert.Equal(9, rival.ListNPC.Count);
        Assert.Equal(1f, rival.Size, 2);
        Assert.Equal(9, rival.Score);
    }

    [Fact]
    public void TheHumansDeathEndsTheRound()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Scene.Wait(0.1f);
        Player rival = GameCtrl.ListPlayers[1];
        // Now the rival is the bigger one: the overlap kills the human and stops the round at
        // once, and 0.6 seconds later the results screen is there to leave.
        rival.Size = 2;
        rival.transform.position = Scene.Human.transform.position;
        Scene.Wait(0.1f);
        Assert.False(Scene.Human.isAlive);
        Assert.False(GameCtrl.isStart);
        Scene.Wait(0.6f);
        Scene.Find<FinishScene>().ChangeToTitle();
        // The next round brings the switched-off player back.
        Scene.Title.StartGame();
        Assert.True(Scene.Human.isAlive && Scene.Human.gameObject.activeSelf);
    }

    [Fact]
    public void ShootModeDrawsOnlyFreeNpcsAndKillsNobody()
    {
        Scene.Boot(before: () => PlayerPrefs.SetInt("level", 3));
        Scene.Title.StartShootGame();
        Scene.Wait(0.1f);
        Player rival = GameCtrl.ListPlayers[1];
        rival.transform.position = new Vector3(20, 0, 20);
        Scene.Feed(rival, 1);
        Assert.Single(rival.ListNPC);
        // In shoot mode a human twice the size sits on the rival for 0.2 seconds, yet the rival
        // keeps its one follower and stays alive.
        Scene.Human.Size = 2;
        Scene.Human.transform.position = rival.transform.position;
        Scene.Wait(0.2f);
        Assert.Single(rival.ListNPC);
        Assert.True(rival.isAlive);
        // No fleeing: a wandering heading drifts every frame, a fleeing one stays put.
        Scene.Human.PlayerScore = 20;
        rival.transform.position = Scene.Human.transform.position + new Vector3(3, 0, 0);
        Scene.Wait(0.1f);
        Vector3 heading = rival.PlayerRig.velocity;
        Scene.Wait(1 / 30f);
        Assert.NotEqual(heading, rival.PlayerRig.velocity);
    }

    [Fact]
    public void StartingFollowersComeFromSuperStartRateAndPay()
    {
        Scene.Boot(before: () =>
        {
            PlayerPrefs.SetInt("Rate", 1);
            PlayerPrefs.SetInt("Pay", 1);
        });
        // With Rate and Pay both saved as 1 before booting, SuperStart begins the round with 14
        // followers.
        Scene.Title.SuperStart();
        Scene.Wait(0.1f);
        Assert.Equal(14, Scene.Human.ListNPC.Count);
        // Followers jump now and then: with 14, one in about 4 seconds.
        for (float t = 0; t < 30 && !Scene.Human.ListNPC.Exists(n => n.transform.localPosition.y > 0); t += 1 / 30f)
            Scene.Wait(1 / 30f);
        Assert.Contains(Scene.Human.ListNPC, n => n.transform.localPosition.y > 0);
    }

    [Fact]
    public void BuildingsInFrontTurnTransparentOneAtATime()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Scene.Wait(0.1f);
        // Every Renderer under the map counts as a building here, and each starts on the diffuse
        // shader.
        var buildings = GameCtrl.instance.MapObj.transform.GetComponentsInChildren<Renderer>().ToList();
        // The see-through trigger travels 2 units behind the human: here it meets the two buildings at x 7.
        Scene.Human.transform.position = new Vector3(7, 0, 6);
        Scene.Wait(0.1f);
        var seeThrough = buildings.Where(b => b.material.shader.name == "ApcShader/OcclusionTransparent").ToList();
        Assert.Single(seeThrough);
        // Standing 2 units in +z of the see-through building keeps it see-through; once the human
        // is far off at (-20, 0, -20), all buildings are back on the diffuse shader.
        Scene.Human.transform.position = seeThrough[0].transform.position + new Vector3(0, 0, 2);
        Scene.Wait(0.1f);
        Assert.Equal("ApcShader/OcclusionTransparent", seeThrough[0].material.shader.name);
        Scene.Human.transform.position = new Vector3(-20, 0, -20);
        Scene.Wait(0.1f);
        Assert.All(buildings, b => Assert.Equal("Legacy Shaders/Diffuse", b.material.shader.name));
    }
}
