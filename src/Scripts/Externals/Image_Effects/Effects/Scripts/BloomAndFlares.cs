/*
 * Enum selecting Basic or Complex tweak mode, with explicit values.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{

    public enum TweakMode34
    {
        Basic = 0,
        Complex = 1,
    }
}
