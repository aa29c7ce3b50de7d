/*
 * Toggles between a wallpaper view showing only "Background"-tagged objects and the normal game
 * view. ShowBack saves this camera's culling mask, narrows it to layers 12 and 5, moves those
 * objects to layer 12, fades them in and grows the Mirror camera's orthographic size from zero.
 * HideBack restores the mask, returns them to layer 0 and fades them down. HideBack needs ShowBack
 * to have run first to store the mask.
 */
using UnityEngine;
using DG.Tweening;
using Kino;

public class WallpaperController : MonoBehaviour 
{
    private LayerMask game_mask; 
    private LayerMask background_mask = 1 << 12;
    private LayerMask ui_mask = 1 << 5;

    float velocidad = 5;

    private float previous_ortho;
    private bool wallpaper_mode;

    public void ShowBack()
    {
        SelectorColoresBase.instance.scale_reference = 1;

        previous_ortho = Mirror.instance.GetComponent<Camera>().orthographicSize;
        Mirror.instance.GetComponent<Camera>().orthographicSize = 0;
        Mirror.instance.GetComponent<Camera>().DOOrthoSize(previous_ortho, 3).SetEase(Ease.OutCubic);

        // Combines bits 12 and 5, so 4096 | 32 gives 4128.
        LayerMask new_mask = background_mask | ui_mask;
        game_mask = GetComponent<Camera>().cullingMask;
        GetComponent<Camera>().cullingMask = new_mask;

        GameObject[] bgs = GameObject.FindGameObjectsWithTag("Background");
        foreach (GameObject go in bgs)
        {
            go.layer = 12;
            go.GetComponent<Renderer>().material.DOFade(Random.Range(0.75f, 0.95f), 1);
        }

		velocidad = 50;
		Mirror.instance.SetConstantRotation (velocidad, true);            
    }

    public void HideBack()
    {
        SelectorColoresBase.instance.scale_reference = 0.2f;

        GetComponent<Camera>().cullingMask = game_mask;

        GameObject[] bgs = GameObject.FindGameObjectsWithTag("Background");
        foreach (GameObject go in bgs)
        {
            go.layer = 0;
            go.GetComponent<Renderer>().material.DOFade(0.1f, 1);            
        }
    }
}
