// Stand-in for Standard Assets' image effects: plain components, they draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
    }

    public class Bloom : MonoBehaviour
    {
    }

    public class ColorCorrectionCurves : MonoBehaviour
    {
    }

    public class EdgeDetection : MonoBehaviour
    {
    }
}
