// Stands in for the Standard Assets image effects (UnityStandardAssets.ImageEffects): behaviours with no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }

    public class BloomOptimized : PostEffectsBase
    {
        public float intensity = 0.75f;
    }

    public class TiltShift : PostEffectsBase { }

    public class Antialiasing : PostEffectsBase { }
}
