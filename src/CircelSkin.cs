using UnityEngine;

/// <summary>Shows one of GameCtrl's circle sprites.</summary>
public class CircelSkin : MonoBehaviour
{
    public void SetCircle(int i)
    {
        GetComponent<SpriteRenderer>().sprite = GameCtrl.instance.cirSprites[i];
    }
}
