/*
 * Draw moves the NPC into a player's crowd. Its previous master loses it and one point on both
 * scores, and the new master gains it, one point on each, and colours it. CheckPos needs a master
 * and moves the NPC toward it at up to Speed per second until it is within 0.4 × Size; Size 5
 * gives a radius of 2. Jump raises its local height to 0.5 and back over 0.3 s.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>A follower: free until a player draws it into its crowd.</summary>
public class NPC : MonoBehaviour
{
    public Player Master;
    public float Speed = 4;

    public void Draw(Player player)
    {
        if (player == Master) return;
        if (Master != null)
        {
            Master.ListNPC.Remove(this);
            Master.Score -= 1;
            Master.PlayerScore -= 1;
        }
        Master = player;
        player.ListNPC.Add(this);
        player.Score += 1;
        player.PlayerScore += 1;
        GetComponent<Renderer>().material.SetColor("_Color", player.mColor);
    }

    /// <summary>Runs after the master, to stay inside its circle.</summary>
    public void CheckPos()
    {
        Vector3 dis = Master.transform.position - transform.position;
        dis.y = 0;
        float range = Master.Size * 0.4f;
        if (dis.magnitude > range)
            transform.position += dis.normalized * Mathf.Min(dis.magnitude - range, Speed * Time.deltaTime);
    }

    public void Jump()
    {
        DOTween.To(() => 0f, y => DateSetting.SetLocalPositionY(transform, y), 0.5f, 0.15f).SetLoops(2, LoopType.Yoyo);
    }
}
