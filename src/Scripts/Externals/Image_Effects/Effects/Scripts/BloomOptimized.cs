/*
 * Declares bloom HDR mode and screen blend mode options with explicit numbers.
 */
namespace UnityStandardAssets.ImageEffects
{

    public enum HDRBloomMode
    {
        Auto = 0,
        On = 1,
        Off = 2,
    }

    public enum BloomScreenBlendMode
    {
        Screen = 0,
        Add = 1,
    }
}
