/*
 * Tests the title screen by booting it through Scene on new PlayerPrefs, seeding saved progress in
 * the before callback and reading the result back from the title's widgets, PlayerPrefs and
 * GameCtrl. Scene.Boot points PlayerPrefs at a new temp file, so each Boot starts from empty
 * saves. A bare Boot.Start() keeps the current file, which lets a test check what a second session
 * sees. Scene.Output captures console text to check what Debug printed.
 */
using System;
using System.Linq;
using HyperCasual;
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void BootOpensTheTitleWithSavedProgress()
    {
        // The seeding runs inside the Output capture, so the log covers the whole boot.
        string log = Scene.Output(() => Scene.Boot(before: () =>
        {
            PlayerPrefs.SetInt("coin", 120);
            PlayerPrefs.SetInt("level", 4);
            PlayerPrefs.SetInt("exp", 40);
            PlayerPrefs.SetInt("MaxScore", 33);
            PlayerPrefs.SetInt("lastMode", 1);
            PlayerPrefs.SetInt("SoundSwitch", 0);
            PlayerPrefs.SetString("PlayerName", "阿福");
        }));
        // The title image is found by the product name.
        Assert.DoesNotContain("没有找到", log);
        var title = Scene.Title;
        Assert.Equal("120", title.coinUnit.coinText.text);
        Assert.Equal("4", title.level.text);
        // 40 exp against 80 needed fills half the slider, hence 0.5 below.
        Assert.Equal("40/80", title.expText.text);
        Assert.Equal(0.5f, title.expSlider.value);
        Assert.Equal("最高分：33", title.MaxScore.text);
        Assert.Equal("阿福", title.inputField.text);
        Assert.True(title.soundClose.activeSelf && !title.soundopen.activeSelf);
        // A saved lastMode of 1 selects the second mode title.
        Assert.True(title.modeTitle[1].activeSelf && !title.modeTitle[0].activeSelf);
        // Skin 0 and circle 0 are unlocked even though the seed never set them.
        Assert.True(PlayerPrefs.GetInt("UnLockSkin0") == 1 && PlayerPrefs.GetInt("UnLockCircle0") == 1);
        Assert.Null(Scene.Find<GameScene>());
        // A login counts once a day.
        Assert.Equal(1, PlayerPrefs.GetInt("LoginCount"));
        // A second start on the same PlayerPrefs file, within the same day, must leave LoginCount
        // at 1.
        Boot.Start();
        Assert.Equal(1, PlayerPrefs.GetInt("LoginCount"));
    }

    [Fact]
    public void SubmitSavesANameWithoutListedWords()
    {
        Scene.Boot(before: () => PlayerPrefs.SetString("PlayerName", "阿福"));
        var title = Scene.Title;
        title.inputField.text = "";
        // An empty name is refused with a log message, and the field falls back to the saved name.
        Assert.Contains("名字不能为空", Scene.Output(title.Submit));
        Assert.Equal("阿福", title.inputField.text);
        title.inputField.text = "大笨蛋王";
        // A name containing a listed word is refused the same way.
        Assert.Contains("名字包含敏感词汇", Scene.Output(title.Submit));
        Assert.Equal("阿福", title.inputField.text);
        title.inputField.text = "新名字";
        title.Submit();
        // Restarting on the same PlayerPrefs shows the name was saved, not only typed into the
        // field.
        Boot.Start();
        Scene.Wait(0.1f);
        Assert.Equal("新名字", Scene.Title.inputField.text);
    }

    [Fact]
    public void RandomNameFillsTheFieldAndSavesIt()
    {
        Scene.Boot();
        Scene.Title.inputField.text = "";
        Scene.Title.RandomName();
        Assert.NotEqual("", Scene.Title.inputField.text);
        // The generated name is also what NameCreater reports as the stored player name.
        Assert.Equal(Scene.Title.inputField.text, NameCreater.GetPlayerName());
    }

    [Fact]
    public void ModeChoiceSwitchesTitlesAndPreviews()
    {
        Scene.Boot();
        var title = Scene.Title;
        title.ChangeMode(1);
        Assert.True(title.modeTitle[1].activeSelf && title.modeSelectTitle[1].activeSelf && title.shootFBX.activeSelf);
        Assert.False(title.modeTitle[0].activeSelf || title.normalFBX.activeSelf);
        // true switches the chosen mode to happy, with its own title, preview and root; false
        // returns to shoot.
        title.ChangeGameMode(true);
        Assert.True(title.modeTitle[2].activeSelf && title.happyFBX.activeSelf && title.superHappyel.activeSelf);
        Assert.False(title.superNormal.activeSelf || title.normalShootGameRoot.activeSelf);
        title.ChangeGameMode(false);
        Assert.True(title.modeTitle[1].activeSelf);
    }

    [Fact]
    public void StartGameOpensANormalRound()
    {
        Scene.Boot();
        Scene.Title.StartGame();
        Assert.NotNull(Scene.Find<GameScene>());
        // The game scene replaces the title rather than opening over it.
        Assert.Null(Scene.Find<TitleScene>());
        Assert.Equal(GameMode.normal, GameCtrl.instance.GameMode);
        Assert.True(GameCtrl.isStart);
    }

    [Fact]
    public void ShootModeOpensFromLevel3OrOnOppo()
    {
        Scene.Boot();
        // With no channel and a new save below level 3, shoot mode stays locked and the title
        // remains.
        Scene.Title.StartShootGame();
        Assert.NotNull(Scene.Find<TitleScene>());
        // Each Boot uses new PlayerPrefs, so here only the channel differs from the first try.
        Scene.Boot("oppo");
        Scene.Title.StartShootGame();
        Assert.Equal(GameMode.shoot, GameCtrl.instance.GameMode);
        Scene.Boot(before: () => PlayerPrefs.SetInt("level", 3));
        Scene.Title.StartShootGame();
        Assert.NotNull(Scene.Find<GameScene>());
        Assert.Equal(GameMode.shoot, GameCtrl.instance.GameMode);
        // Starting shoot mode records 1 as the last mode.
        Assert.Equal(1, PlayerPrefs.GetInt("lastMode"));
    }

    [Fact]
    public void SuperStartGivesFiveFollowersOrAHappyLife()
    {
        Scene.Boot();
        Scene.Title.SuperStart();
        // The followers need frames to join, so the count is read after a short wait.
        Scene.Wait(0.1f);
        Assert.Equal(5, Scene.Human.ListNPC.Count);
        Scene.Boot();
        var title = Scene.Title;
        // In mode 2 the same button gives one extra life instead of followers.
        title.ChangeMode(2);
        title.SuperStart();
        Assert.Equal(1, title.Player.LifeCount);
        Assert.Equal(GameMode.happy, GameCtrl.instance.GameMode);
    }

    [Fact]
    public void SoundSwitchTurnsTheMusicOffAndOn()
    {
        Scene.Boot();
        var title = Scene.Title;
        Assert.True(AudioManager.instance.sounds[0].isPlaying);
        title.SoundSwith();
        // Switching off stops track 0, clears the static flag and swaps the icons.
        Assert.False(AudioManager.instance.sounds[0].isPlaying || AudioManager.SoundSwitch || title.soundopen.activeSelf);
        Assert.True(title.soundClose.activeSelf);
        title.SoundSwith();
        // Switching on again saves 1 under SoundSwitch.
        Assert.True(AudioManager.instance.sounds[0].isPlaying && PlayerPrefs.GetInt("SoundSwitch") == 1 && title.soundopen.activeSelf);
    }

    [Fact]
    public void SkinsUnlockWithCoinsAndTheEquippedOneIsWorn()
    {
        Scene.Boot(before: () => PlayerPrefs.SetInt("coin", 150));
        var title = Scene.Title;
        title.OpenSkin();
        Assert.True(title.skin.activeSelf && !title.main.activeSelf);
        // Two right clicks on the skin list reach skin 1, priced at 100; the waits let the page
        // change settle.
        title.SelecteSkinState(true);
        title.RightBtnClick();
        Scene.Wait(0.2f);
        Assert.True(title.unlockCoin.transform.parent.gameObject.activeSelf);
        Assert.Equal("100", title.unlockCoin.text);
        Assert.True(title.unLock.gameObject.activeSelf);
        title.UnLock();
        // Unlocking takes 100 of the seeded 150 coins, leaving 50.
        Assert.Equal(50, GameCtrl.instance.coin);
        title.Equip();
        Assert.Equal(1, PlayerPrefs.GetInt("SkinIndex"));
        title.RightBtnClick();
        Scene.Wait(0.2f);
        // The next skin asks for level 3 instead of coins.
        Assert.Equal("等级3级", title.unlockLevel.text);
        title.LeftBtnClick();
        // Going back to skin 1 hides the equip button, since it is already worn.
        Assert.False(title.equip.gameObject.activeSelf);
        title.OpenMain();
        title.StartGame();
        // The worn skin 1 gives the human player circle colour 1.
        Assert.Equal(GameCtrl.instance.ArrayCircleColor[1], Scene.Human.mColor);
    }

    [Fact]
    public void CheckUnLockOpensSkinsAndCirclesByLevelLoginsAndFirsts()
    {
        Scene.Boot(before: () =>
        {
            PlayerPrefs.SetInt("level", 3);
            // With level 3, two logins and ten firsts, skins 2 and 4 and circle 3 open, while skin
            // 3 and circle 1 stay locked.
            PlayerPrefs.SetInt("LoginCount", 1); // 2 with this login
            PlayerPrefs.SetInt("FirstCount", 10);
        });
        Assert.Equal(new[] { 1, 0, 1, 1, 0 }, new[] { "UnLockSkin2", "UnLockSkin3", "UnLockSkin4", "UnLockCircle3", "UnLockCircle1" }.Select(k => PlayerPrefs.GetInt(k)));
    }

    [Fact]
    public void RedeemCodesPayOncePerKind()
    {
        Scene.Boot();
        var title = Scene.Title;
        title.OpenReedom();
        Assert.True(title.reedom.activeSelf);
        title.reedomInputField.text = "AYJCS123";
        // From 0 coins the first code pays 50.
        title.Commit();
        Assert.Equal(50, GameCtrl.instance.coin);
        title.reedomInputField.text = "AYJCS9";
        title.Commit();
        // A second code of the same kind pays nothing and shows a tip.
        Assert.Equal("同种类型的兑换码只能使用一次哦～", title.tip.text);
        title.reedomInputField.text = "XYZ";
        title.Commit();
        Assert.Equal("兑换码错误!!!", title.tip.text);
        title.reedomInputField.text = "BYJCS1";
        title.Commit();
        title.reedomInputField.text = "CYJCS1";
        title.Commit();
        // The two other kinds together bring the total from 50 to 300.
        Assert.Equal(300, GameCtrl.instance.coin);
        title.CloseReedom();
        // Closing is not immediate: the panel hides only after frames have run.
        Scene.Wait(0.3f);
        Assert.False(title.reedom.activeSelf);
    }

    [Fact]
    public void OpenShopShowsTheShopOverTheTitle()
    {
        Scene.Boot();
        Scene.Title.OpenShop();
        // The shop opens as a separate scene while the title stays loaded.
        Assert.True(SceneManager.instance.scenes[(int)SceneManager.SceneName.Shop].gameObject.activeSelf);
        Assert.NotNull(Scene.Find<TitleScene>());
    }

    [Fact]
    public void OpenKuaileStartsHappyMode()
    {
        Scene.Boot();
        var title = Scene.Title;
        // Opening happy mode prints the banner call and moves the state machine to Matching.
        Assert.Contains("TJAds.ShowBanner", Scene.Output(title.OpenKuaile));
        Assert.Null(Scene.Find<TitleScene>());
        Assert.Equal(GameMode.happy, GameCtrl.instance.GameMode);
        Assert.Equal(2, PlayerPrefs.GetInt("lastMode"));
        Assert.Equal(StateManager.Matching, StateManager.Instance.CurrentState);
    }

    [Fact]
    public void ExtraCoinGives25AfterTheAd()
    {
        Scene.Boot();
        Scene.Title.ExtraCoin();
        // Starting from 0 coins, one rewarded ad adds 25 and the title's counter shows it.
        Assert.Equal(25, GameCtrl.instance.coin);
        Assert.Equal("25", Scene.Title.coinUnit.coinText.text);
    }

    [Fact]
    public void TheTrialCircleLastsAnHour()
    {
        Scene.Boot();
        var title = Scene.Title;
        Assert.True(title.gift.activeSelf);
        title.OpenShiYong();
        title.SHIyong();
        // Accepting the trial wears circle 14 and hides both the gift and the trial panel.
        Assert.Equal(14, PlayerPrefs.GetInt("CircleIndex"));
        Assert.False(title.gift.activeSelf || title.shiyong.activeSelf);
        title.CheckGiftShow();
        Assert.False(title.gift.activeSelf);
        // An hour and a minute later.
        PlayerPrefs.SetString("BuffTime", DateTime.Now.AddMinutes(-61).Ticks.ToString());
        title.CheckGiftShow();
        Assert.True(title.gift.activeSelf);
        // On expiry the gift comes back and the circle returns to 0.
        Assert.Equal(0, PlayerPrefs.GetInt("CircleIndex"));
    }

    [Fact]
    public void PayChannelsRestoreOnlyUnconsumedPurchases()
    {
        Scene.Boot("huawei");
        // On this pay channel a boot with nothing pending adds no coins.
        Assert.Equal(0, GameCtrl.instance.coin);
        var purchase = new TJIap.Param();
        purchase.product.name = "金币300";
        // A purchase still pending when the game boots is paid out on boot (300 coins) and removed
        // from the list, so it pays only once.
        Scene.Boot("huawei", () => TJIap.unconsumed.Add(purchase));
        Assert.Equal(300, GameCtrl.instance.coin);
        Assert.Empty(TJIap.unconsumed);
    }
}
