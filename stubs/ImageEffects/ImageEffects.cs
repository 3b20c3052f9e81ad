// Stand-in of Unity Standard Assets' image effects: components that can be enabled and disabled and draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour { }
    public class ColorCorrectionCurves : MonoBehaviour { }
    public class DepthOfField : MonoBehaviour { }
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
    public class VignetteAndChromaticAberration : MonoBehaviour { }
}
