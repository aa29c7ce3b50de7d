/*
 * Drives a shared eye material and a set of eye transforms: ShowEyes and HideEyes start coroutines
 * that point CameraController at this object or Personaje, tween the material color and the
 * private _value, and scale each eye's centro and halo children. Update copies _value into the
 * material's _Threshold every frame, which is how those tweens reach the shader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BigEyesController : MonoBehaviour
{
    public Transform[] eyes;
    private Transform centro;
    private Transform halo;
    public Material _material;
    private float _value;

    public GameObject particulas;

    // Start is called before the first frame update
    void Start()
    {
        _material.color = Color.black;
    }

    IEnumerator OpenEyes()
    {
        CameraController.instance.ChangeTarget(transform, false);
        CameraController.instance.ResumeFollow();
        // The rise to y 10 takes 3 seconds while the camera follows, and the waits below schedule
        // the shine and particles within that rise.
        transform.DOMoveY(10f, 3f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(1.5f);

        for (int i = 0; i < eyes.Length; i++)
        {
            DOTween.To(() => _value, x => _value = x, 0.35f, 3f);
        }

        yield return new WaitForSeconds(1.5f);
        FondoOpaco.instance.ShineEffect(1f);

        yield return new WaitForSeconds(0.25f);
        particulas.SetActive(true);

        for (int i = 0; i < eyes.Length; i++)
        {
            TweenColor(Color.white, 1f);
            // Each eye must have children named centro and halo, or the scale lines throw.
            centro = eyes[i].FindChild("centro");
            halo = eyes[i].FindChild("halo");
            centro.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            halo.localScale = new Vector3(0.1f, 0.75f, 0.1f);
        }
    }

    IEnumerator CloseEyes()
    {
        CameraController.instance.ChangeTarget(Personaje.instance.transform, false);
        CameraController.instance.ResumeFollow();

        for (int i = 0; i < eyes.Length; i++)
        {
            TweenColor(Color.black, 1f);
            DOTween.To(() => _value, x => _value = x, 0.4f, 3f);

            centro = eyes[i].FindChild("centro");
            halo = eyes[i].FindChild("halo");

            centro.DOScale(0f, 0.25f);
            halo.DOScale(0f, 0.25f);
        }

        // Waiting 1.5 seconds lets the 0.25-second shrinks finish before the material fades out
        // over 1 second.
        yield return new WaitForSeconds(1.5f);
        _material.DOFade(0f, 1f);
    }

    public void TweenColor(Color dest, float time)
    {
        _material.DOColor(dest, time);
    }

    public void ShowEyes()
    {
        StartCoroutine("OpenEyes");
    }

    public void HideEyes()
    {
        StartCoroutine("CloseEyes");
    }

    void Update()
    {
        _material.SetFloat("_Threshold", _value);
    }
}
