// Stand-in of EasyTouch Controls' ETCInput: an axis reads 0 until something sets it (no touch screen here).
using System.Collections.Generic;

public static class ETCInput
{
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
    public static void SetAxis(string axisName, float value) => axes[axisName] = value;
}
