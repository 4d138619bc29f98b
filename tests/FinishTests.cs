/*
 * Drives whole rounds through the Scene helper and checks the results screen that FinishScene
 * shows: medals, score line, kill count, coin and experience rewards, saved prefs, interstitial
 * calls and the return to the title. PlayRound starts a normal round, lets 0.1 seconds pass, runs
 * an optional action, ends the round with GameCtrl.GameOverEvent and hands back the FinishScene it
 * finds. Each test begins with Scene.Boot, some with a channel name or with prefs saved before
 * booting. Medals turns the Rank object's first three children into an array of their active
 * flags.
 */
using System.Linq;
using HyperCasual;
using UnityEngine;
using Xunit;

public class FinishTests
{
    static FinishScene PlayRound(System.Action during = null)
    {
        Scene.Title.StartGame();
        Scene.Wait(0.1f);
        during?.Invoke();
        GameCtrl.GameOverEvent();
        return Scene.Find<FinishScene>();
    }

    /// <summary>
    /// Index 0 is read as first place, 1 as second and 2 as third, so {false, true, false} means
    /// the second-place medal and all false means no medal.
    /// </summary>
    static bool[] Medals(FinishScene finish)
    {
        return Enumerable.Range(0, 3).Select(i => finish.Rank.transform.GetChild(i).gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void AWinnerGetsTheFirstPlaceRewards()
    {
        Scene.Boot();
        var finish = PlayRound(() => Scene.Human.PlayerScore = 30);
        Assert.Equal(new[] { true, false, false }, Medals(finish));
        Assert.Equal("30", finish.Score.text);
        Assert.Equal("+0", finish.KillCount.text);
        Assert.True(finish.KillCount.transform.parent.gameObject.activeSelf);
        Assert.Equal("+20", finish.addcoin.text);
        Assert.Equal("+20", finish.addexp.text);
        Assert.Equal(1, PlayerPrefs.GetInt("FirstCount"));
        Scene.Wait(2.5f);
        Assert.Equal("2", finish.level.text);
        Assert.Equal("0/40", finish.expText.text);
        Assert.Equal("20", finish.coinUnit.coinText.text);
    }

    [Fact]
    public void WhenTimeIsUpTheRankGoesByScore()
    {
        Scene.Boot();
        // With a 0.5 second round time, the 0.1 and 0.5 second waits together pass it, so the
        // round ends by itself and no GameOverEvent is called.
        GameCtrl.instance.RoundTime = 0.5f;
        Scene.Title.StartGame();
        Scene.Wait(0.1f);
        GameCtrl.ListPlayers[1].PlayerScore = 30;
        Scene.Human.PlayerScore = 20;
        Scene.Wait(0.5f);
        var finish = Scene.Find<FinishScene>();
        Assert.Equal(new[] { false, true, false }, Medals(finish));
        Assert.Equal("+15", finish.addcoin.text);
        // MaxScore keeps the human's 20, not the rival's 30, even though the rival took first
        // place.
        Assert.Equal(20, PlayerPrefs.GetInt("MaxScore"));
    }

    [Fact]
    public void ShootModeShowsKillPointsAndNoKills()
    {
        Scene.Boot(before: () => PlayerPrefs.SetInt("level", 3));
        Scene.Title.StartShootGame();
        Scene.Human.killPoint = 7;
        GameCtrl.GameOverEvent();
        var finish = Scene.Find<FinishScene>();
        Assert.Equal("7", finish.Score.text);
        Assert.False(finish.KillCount.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void TheDeadPlaceBehindTheLiving()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Scene.Wait(0.1f);
        // At size 2 and on the human's spot, that opponent kills the human within the next 0.1
        // seconds, which ends the round without GameOverEvent.
        GameCtrl.ListPlayers[1].Size = 2;
        GameCtrl.ListPlayers[1].transform.position = Scene.Human.transform.position;
        Scene.Wait(0.1f);
        var finish = Scene.Find<FinishScene>();
        Assert.Equal(new[] { false, false, false }, Medals(finish));
        // A dead human gets +5 coin and +10 experience, against +20 and +20 for first place and
        // +15 coin for second in the tests above.
        Assert.Equal("+5", finish.addcoin.text);
        Assert.Equal("+10", finish.addexp.text);
    }

    /// <summary>
    /// Plays rounds back to back, each sent back to the title and followed by 2.6 seconds, and
    /// counts the lines of captured output that mention TJAds.ShowNormal.
    /// </summary>
    static int Interstitials(int rounds)
    {
        return Scene.Output(() =>
        {
            for (int i = 0; i < rounds; i++)
            {
                PlayRound().ChangeToTitle();
                Scene.Wait(2.6f);
            }
        }).Split('\n').Count(l => l.Contains("TJAds.ShowNormal"));
    }

    [Fact]
    public void InterstitialsGoByChannel()
    {
        // Three rounds give one interstitial on the meizu channel with TJCfg.adOpen off and three
        // on the default channel; on vivo none is shown while the round ends, only within the 2.6
        // seconds after.
        Scene.Boot("meizu");
        TJCfg.adOpen = false;
        Assert.Equal(1, Interstitials(3));
        Scene.Boot();
        Assert.Equal(3, Interstitials(3));
        Scene.Boot("vivo");
        Assert.DoesNotContain("TJAds.ShowNormal", Scene.Output(() => PlayRound()));
        Assert.Contains("TJAds.ShowNormal", Scene.Output(() => Scene.Wait(2.6f)));
    }

    [Fact]
    public void EnablingTheResultsTwiceWithinASecondRewardsOnce()
    {
        Scene.Boot();
        var finish = PlayRound();
        // Switching the results object off and on sends it a second OnEnable at once; the coin
        // total staying at 20 shows the reward was paid only once.
        finish.gameObject.SetActive(false);
        finish.gameObject.SetActive(true);
        Assert.Equal(20, GameCtrl.instance.coin);
    }

    [Fact]
    public void EveryThirdResultsScreenAsksForARating()
    {
        Scene.Boot();
        for (int i = 0; i < 2; i++)
        {
            // Two results screens pass with 1.1 seconds after each return to the title; the Rate
            // scene opens only with the third.
            PlayRound().ChangeToTitle();
            Scene.Wait(1.1f);
        }
        Assert.False(SceneManager.instance.scenes[(int)SceneManager.SceneName.Rate].gameObject.activeSelf);
        PlayRound();
        Assert.True(SceneManager.instance.scenes[(int)SceneManager.SceneName.Rate].gameObject.activeSelf);
    }

    [Fact]
    public void ExtraCoinGives25AndHidesItsButton()
    {
        Scene.Boot();
        var finish = PlayRound();
        Scene.Wait(1);
        finish.ExtraCoin();
        // The round's 20 coin plus the 25 from ExtraCoin gives 45, and the button that offered it
        // is switched off.
        Assert.Equal(45, GameCtrl.instance.coin);
        Assert.False(finish.adBtn.activeSelf);
    }

    [Fact]
    public void ChangeToTitleShowsTheBestScoreAndClearsTheMap()
    {
        Scene.Boot();
        PlayRound(() => Scene.Human.PlayerScore = 12).ChangeToTitle();
        Assert.Equal("最高分：12", Scene.Title.MaxScore.text);
        Assert.Null(GameCtrl.instance.MapObj);
        Assert.Empty(GameCtrl.instance.NPCParentTran[0].GetComponentsInChildren<NPC>());
    }

    [Fact]
    public void HappyModeResultsComeFromTheHappyGame()
    {
        Scene.Boot();
        // In the happy mode the medal comes from happyRank, here 1 for second place, and the score
        // and kill count from ScoreManager and GameRuleController.
        Scene.Title.OpenKuaile();
        GameCtrl.instance.happyRank = 1;
        ScoreManager.Instance.KillPerOneGame = 6;
        GameRuleController.Instance.Player.killCount = 3;
        SceneManager.instance.ChangeTo(SceneManager.SceneName.Finish);
        var finish = Scene.Find<FinishScene>();
        Assert.Equal(new[] { false, true, false }, Medals(finish));
        Assert.Equal("6", finish.Score.text);
        Assert.Equal("+3", finish.KillCount.text);
        finish.ChangeToTitle();
        // Leaving the results of a happy round puts its state machine in Back and resets happyRank
        // to 0.
        Assert.Equal(StateManager.Back, StateManager.Instance.CurrentState);
        Assert.Equal(0, GameCtrl.instance.happyRank);
    }
}
