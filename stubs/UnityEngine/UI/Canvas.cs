// Stand-in of Unity's canvas types (Canvas, CanvasGroup, RectTransformUtility, RectOffset, ICanvasRaycastFilter): plain values and plane maths, nothing drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        // A screen-space canvas covers the whole screen.
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class RectOffset
    {
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        // Where the ray through a screen point (from the camera, or straight into an overlay canvas) meets the rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f), dir = Vector3.forward;
            if (cam != null)
            {
                origin = cam.transform.position;
                dir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
            }
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(dir, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            if (t < 0) return false;
            worldPoint = origin + dir * t;
            return true;
        }
    }
}
