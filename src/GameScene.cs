/*
 * Each time the Game screen is shown, it shows the tutorial group fully and starts a round in
 * GameCtrl; FadeOutTeach fades the group out over half a second. Kill news and the size-up badge
 * show for 1.5 s through a TimerManager timer keyed by the object's name. The pending timer is
 * destroyed first, so a repeat shows the object for a full 1.5 s again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The Game screen.</summary>
public class GameScene : SceneCtrl
{
    public static GameScene instance;
    public CanvasGroup TeachCG;
    public GameObject[] ArrayArrow;
    public Text killInfo;
    public GameObject sizeUp;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        TeachCG.alpha = 1;
        GameCtrl.instance.StartRound();
    }

    public void FadeOutTeach()
    {
        TeachCG.DOFade(0, 0.5f);
    }

    public void ShowKillInfo(Text killer, Text victim)
    {
        killInfo.text = killer.text + " 击败了 " + victim.text;
        ShowForAMoment(killInfo.gameObject);
    }

    public void ShowSizeUp()
    {
        ShowForAMoment(sizeUp);
    }

    void ShowForAMoment(GameObject go)
    {
        go.SetActive(true);
        TimerManager.Destroy(go.name);
        TimerManager.AddDelayTimer(go.name, 1.5f, x =>
        {
            go.SetActive(false);
        });
    }
}
