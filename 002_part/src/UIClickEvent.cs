/*
 * Treats a press followed by a release with no drag in between as a click. On release it uses
 * SendMessage to call functionName on target, or on self when target is null, passing this
 * GameObject; receivers are optional.
 */
using UnityEngine;

/// <summary>
/// 指定のオブジェクトに対して、クリックイベントをセットする
/// （NGUIのOnClickイベントが機能せず、OnPressとOnDragの組み合わせで実現）
/// またClickされても次のレイヤーへの通知を有効にする
/// </summary>

public class UIClickEvent : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public bool includeChildren = false;

    public bool isEnable;

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            isEnable = true;
        }
        else if (isEnable)
        {
            Send();
        }
    }

    void OnDrag(Vector2 delta)
    {
        // Any drag while pressed cancels the pending click until the next press.
        isEnable = false;
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;

        if (target == null) target = gameObject;

        if (includeChildren)
        {
            // GetComponentsInChildren includes the target itself along with its active
            // descendants.
            var targets = target.GetComponentsInChildren<Transform>();
            for (int i = 0, imax = targets.Length; i < imax; ++i)
            {
                var t = targets[i];
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
