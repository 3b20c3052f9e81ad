/*
 * Small extension helpers for sizing RectTransforms and looking up GameObjects.
 */
using UnityEngine;

/// <summary>
/// Extension helpers for UI layout and objects.
/// </summary>
public static class UIExtensionMethods
{
    public static RectTransform rectTransform(this Component component)
    {
        // Returns null when the component's transform is not a RectTransform.
        return component.transform as RectTransform;
    }

    public static float GetHeight(this RectTransform rt)
    {
        return rt.rect.height;
    }

    public static void SetHeight(this RectTransform rt, float height)
    {
        // Shifts sizeDelta.y by the gap between the wanted and the current height, so it also
        // works with stretched anchors. For example, a height of 100 with sizeDelta.y 20 and a
        // target of 150 gives 70.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + height - rt.rect.height);
    }

    public static bool GetActive(this GameObject go)
    {
        return go.activeSelf;
    }

    public static GameObject FindChild(this GameObject go, string name)
    {
        Transform child = go.transform.Find(name);
        return child != null ? child.gameObject : null;
    }
}
