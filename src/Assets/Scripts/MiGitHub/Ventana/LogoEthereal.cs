/*
 * Plays an animated logo intro. Awake creates an audio source and loads the sounds from Resources.
 * LogoCoroutine runs a timed chain of DOTween fades, resizes and moves on UI elements, the main
 * camera background and a second camera, with a sound cue at each stage. Start triggers it after
 * 2.5 s when play_on_awake is set; otherwise MostrarLogo must be called after Awake has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LogoEthereal : MonoBehaviour {

    private AudioSource _source;
    private AudioClip diamond_appears;
    private AudioClip wave0;
    private AudioClip wave1;
    private AudioClip wave2;
    private AudioClip title_appears;

    public bool play_on_awake = true;

    public Transform otra_camara;
    public RectTransform linea;
    public RectTransform rombo;
    public RectTransform onda_sup;
    public RectTransform onda_cen;
    public RectTransform onda_inf;

    public Image back;
    public Text title;

    private void Awake() {
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        diamond_appears = Resources.Load("Audio/Menu/diamond_0", typeof(AudioClip)) as AudioClip;
        wave0 = Resources.Load("Audio/Menu/diamond_wave_0", typeof(AudioClip)) as AudioClip;
        wave1 = Resources.Load("Audio/Menu/diamond_wave_1", typeof(AudioClip)) as AudioClip;
        wave2 = Resources.Load("Audio/Menu/diamond_wave_2", typeof(AudioClip)) as AudioClip;
        title_appears = Resources.Load("Audio/Menu/title", typeof(AudioClip)) as AudioClip;
    }

    private IEnumerator Start() {
        if (play_on_awake) {
            yield return new WaitForSeconds(2.5f);
            MostrarLogo();
        }
    }

    public void MostrarLogo() {
        // The coroutine is started by name, so renaming LogoCoroutine means changing this string
        // as well.
        StartCoroutine("LogoCoroutine");
    }

    private IEnumerator LogoCoroutine() {

        // PlayOneShot scales every clip in the sequence by this factor, on top of the source's own
        // volume.
        float volume_sfx = 0.25f;
        _source.PlayOneShot(title_appears, volume_sfx);
        title.DOFade(1f, 4);

        linea.DOSizeDelta(new Vector3(128, 2), 3);
        // Converts the 8-bit value 235 to the 0 to 1 range that Color uses, giving a light gray.
        float fondo_final = 235f / 255f;
        Camera.main.DOColor(new Color(fondo_final, fondo_final, fondo_final), 3);
        // Timeline from the start of the coroutine: diamond at 1.5 s, lower wave at 1.75 s, upper
        // wave at 2.3 s, centre wave at 2.95 s, backdrop fade and darkening at 3.45 s. Tweens
        // started earlier keep running across these waits.
        yield return new WaitForSeconds(1.5f);
        _source.PlayOneShot(diamond_appears, volume_sfx);
        // OutBack with overshoot 2.5 carries the diamond past local Y 0 before it settles there.
        rombo.DOLocalMoveY(0f, 1.5f).SetEase(Ease.OutBack, 2.5f);
        otra_camara.DOMoveY(-5, 5);
        yield return new WaitForSeconds(0.25f);
        _source.PlayOneShot(wave0, volume_sfx);
        onda_inf.DOSizeDelta(new Vector3(128, 128), 1f).SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.55f);
        _source.PlayOneShot(wave1, volume_sfx);
        onda_sup.DOSizeDelta(new Vector3(128, 128), 1f).SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.65f);
        _source.PlayOneShot(wave2, volume_sfx);
        onda_cen.DOSizeDelta(new Vector3(128, 128), 1f).SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.5f);
        back.DOFade(1, 3);
        onda_cen.GetComponent<Image>().DOColor(Color.black, 1.5f);
        onda_sup.GetComponent<Image>().DOColor(Color.black, 1.5f);
        onda_inf.GetComponent<Image>().DOColor(Color.black, 1.5f);
        rombo.GetComponent<Image>().DOColor(Color.black, 1.5f);
    }

}
