// Stand-in for the NGUI kit: UIButtonMessage calls a method by name on its target when its trigger happens.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    /// <summary>
    /// Only the click, press and release triggers are handled here, so hover and double-click never
    /// send, unlike in NGUI.
    /// </summary>
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject go = target != null ? target : gameObject;
        if (includeChildren)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>())
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
