using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows the coins.</summary>
public class CoinUnit : MonoBehaviour
{
    public Text coinText;

    public void SyncCoin()
    {
        coinText.text = GameCtrl.instance.coin.ToString();
    }

    /// <summary>Adds to the coins and shows the new sum after the delay.</summary>
    public void AddCoin(int count, Vector3 from, float delay = 0)
    {
        GameCtrl.instance.coin += count;
        if (delay > 0)
            Invoke("SyncCoin", delay);
        else
            SyncCoin();
    }
}
