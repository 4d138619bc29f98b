using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void BootOpensTheTitleWithSavedProgress()
    {
        Scene.Boot(before: () =>
        {
            PlayerPrefs.SetInt("coin", 120);
            PlayerPrefs.SetInt("level", 4);
            PlayerPrefs.SetInt("exp", 40);
            PlayerPrefs.SetInt("MaxScore", 33);
            PlayerPrefs.SetString("PlayerName", "阿福");
        });
        var title = Scene.Find<TitleScene>();
        Assert.Equal("120", title.coinUnit.coinText.text);
        Assert.Equal("4", title.level.text);
        Assert.Equal("40/80", title.expText.text);
        Assert.Equal(0.5f, title.expSlider.value);
        Assert.Equal("最高分：33", title.MaxScore.text);
        Assert.Equal("阿福", title.inputField.text);
        Assert.Null(Scene.Find<GameScene>());
    }
}
