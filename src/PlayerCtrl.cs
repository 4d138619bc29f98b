/*
 * Turns a press and drag on the UI into movement of the target rigidbody. The offset from the
 * press point to the current pointer sets the direction, with screen x mapped to world x and
 * screen y to world z, at a fixed speed of 3.
 */
using UnityEngine;
using TJ;
using UnityEngine.EventSystems;
using TJ.DevKit;

public class PlayerCtrl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Camera TargetCamera;
    public Rigidbody Target;
    public Transform Role;
    private bool touching;
    private Vector3 TouchPos;
    private float Speed = 3;

    void OnDisable()
    {
        touching = false;
    }
    void Update()
    {

        if (touching && GameCtrl.isStart)
        {
            Vector3 dis = Input.mousePosition - TouchPos;
            // Within 0.2 pixels of the press point the target stops. The first real move fades the
            // tutorial overlay out if it is fully visible.
            if (dis.magnitude > 0.2)
            {
                if (GameScene.instance.TeachCG.alpha == 1)
                {
                    GameScene.instance.FadeOutTeach();
                }

                dis = dis.normalized;
                DateSetting.SetEulerAnglesY(Role, Vector3.Angle(new Vector3(dis.x, 0, dis.y), Vector3.forward) * (dis.x < 0 ? -1 : 1));
                Target.velocity = new Vector3(dis.x, 0, dis.y) * Speed;
            }
            else
            {
                Target.velocity = Vector3.zero;
            }
        }
        else
        {
            Target.velocity = Vector3.zero;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TouchPos = Input.mousePosition;
        touching = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        touching = false;
        Target.velocity = Vector3.zero;
    }
}
