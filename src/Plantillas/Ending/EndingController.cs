/*
 * Plays a timed ending cinematic and then reloads scene 0. Awake removes any object named
 * "Interface", loads four sound clips, and zooms the camera almost onto one randomly picked part
 * under rombo's "Parte1". Start launches Final, a coroutine that paces tweens with waits: the
 * parts grow and turn one by one, the camera pans while bloom rises, the central piece swells and
 * the other parts are hidden, waves spread out, colours invert, and the logo group fades in and
 * out. The parte_salida field carries Awake's pick into Final.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;

public class EndingController : MonoBehaviour
{
    AudioSource _source;
    AudioClip crece_rombo, inicio_rombitos, personaje_entra_limbo, rombo_gira;

    BloomOptimized bloom;

    public GameObject onda;
    public Transform rombo;
    Transform parte_salida;
    public CanvasGroup grupo_logo;
    // Use this for initialization
    void Awake()
    {
        if (GameObject.Find("Interface"))
        {
            Destroy(GameObject.Find("Interface"));
        }
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        crece_rombo = Resources.Load("Audio/Cinematicas/Limbo Inicio/crece_rombo", typeof(AudioClip)) as AudioClip;
        inicio_rombitos = Resources.Load("Audio/Cinematicas/Limbo Inicio/inicio_rombitos", typeof(AudioClip)) as AudioClip;
        personaje_entra_limbo = Resources.Load("Audio/Cinematicas/Limbo Inicio/personaje_entra_limbo", typeof(AudioClip)) as AudioClip;
        rombo_gira = Resources.Load("Audio/Cinematicas/Limbo Inicio/rombo_gira", typeof(AudioClip)) as AudioClip;

        Camera camera = Camera.main;
        bloom = camera.GetComponent<BloomOptimized>();

        Transform partes = rombo.FindChild("Parte1");
        Transform rombo_central = partes.GetChild(0);
        // The integer Random.Range excludes its upper bound, so child 0 (the central piece) is
        // never picked: with 5 children the index is 1 to 4.
        parte_salida = partes.GetChild(Random.Range(1, partes.childCount));
        Vector3 posicion_central = parte_salida.position;
        camera.transform.position = new Vector3(posicion_central.x, posicion_central.y, -15f);
        // At z -15 with this tiny size, the picked part fills the view until Final zooms out to
        // size 20.
        camera.orthographicSize = 0.005f;

        parte_salida.localScale = new Vector3(1f, 1f, 1f) * 0.1f;
        camera.backgroundColor = Color.black;
        bloom.intensity = 1f;
    }

    // Use this for initialization
    void Start()
    {
        // The coroutine is started by its name string, so StopCoroutine("Final") can stop it.
        StartCoroutine("Final");
    }

    IEnumerator Final()
    {
        AudioController.instance.ModificarVolumenAmbiente(0f, 5f);
        Camera camera = Camera.main;
        bloom = camera.GetComponent<BloomOptimized>();
        Transform partes = rombo.FindChild("Parte1");
        Transform rombo_central = partes.GetChild(0);
        yield return new WaitForSeconds(3f); 
        _source.PlayOneShot(inicio_rombitos);
        parte_salida.DOScale(0.75f, 0.5f);
        // The integer Random.Range(0, 2) returns 0 or 1, so the part turns -45 or +45 degrees over
        // 1 to 2 seconds.
        parte_salida.DORotate(new Vector3(0f, 0f, Random.Range(0, 2) == 0 ? -45f : 45f), Random.Range(1f, 2f));
        camera.DOOrthoSize(20f, 15f).SetEase(Ease.OutQuart);
        float duracion_paneo_camara = (partes.childCount - 1) * 0.05f + 1f + 1f + 2.5f;
        yield return new WaitForSeconds(0.05f);
        for (int i = 1; i < partes.childCount; i++)
        {
            // The part chosen in Awake already animated, so it is skipped and does not add a 0.05
            // second step to the stagger.
            if (parte_salida != partes.GetChild(i))
            {
                partes.GetChild(i).DOScale(0.75f, 0.5f);
                partes.GetChild(i).DORotate(new Vector3(0f, 0f, Random.Range(0, 2) == 0 ? -45f : 45f), Random.Range(1f, 2f));
                yield return new WaitForSeconds(0.05f);
            }
        }
        yield return new WaitForSeconds(1f);
        camera.transform.DOMove(new Vector3(-71f, -60f, -15f), 3f).SetEase(Ease.InOutQuart);
        // SetTarget(bloom) tags this tween so that DOTween.Kill(bloom) can stop it before bloom
        // fades back to 0.
        DOTween.To(() => { return bloom.intensity; }, x => { bloom.intensity = x; }, 2f, 2f).SetTarget(bloom);
        rombo_central.DOScale(0.75f, 2f);
        yield return new WaitForSeconds(2f);
        rombo_central.GetChild(0).DOScale(0f, 8f).SetEase(Ease.InQuart);        
        _source.PlayOneShot(crece_rombo);
        yield return new WaitForSeconds(0.25f);
        float duracion_escala_rombo_central = 3f;
        // The rotation sound plays only when this 3 second swell finishes.
        rombo_central.DOScale(8f, duracion_escala_rombo_central).SetEase(Ease.InExpo).OnComplete(EjecutarEfectoRomboGira);
        yield return new WaitForSeconds(1f);
        // One of the 3 swell seconds has already passed, so the glitch changes ramp over the
        // remaining 2 and end with the swell.
        duracion_escala_rombo_central -= 1;
        for (int i = 1; i < partes.childCount; i++)
        {
            for (int j = 0; j < partes.GetChild(i).childCount; j++)
            {
                partes.GetChild(i).GetChild(j).GetComponent<GlitchyMovement>().ActivarEfecto(false);
                partes.GetChild(i).GetChild(j).GetComponent<GlitchyMovement>().ModificarFrecuencia(10f, duracion_escala_rombo_central);
                partes.GetChild(i).GetChild(j).GetComponent<GlitchyMovement>().ModificarDistancia(0.15f, duracion_escala_rombo_central);
            }
        }
        yield return new WaitForSeconds(duracion_escala_rombo_central);
        // The central piece is moved out of Parte1 first, otherwise deactivating Parte1 would hide
        // it as well.
        rombo_central.parent = rombo;
        partes.gameObject.SetActive(false);
        // Once the central piece is reparented, index 0 is the former child 1, so starting at 0
        // covers every remaining part.
        for (int i = 0; i < partes.childCount; i++)
        {
            for (int j = 0; j < partes.GetChild(i).childCount; j++)
            {
                partes.GetChild(i).GetChild(j).GetComponent<GlitchyMovement>().TerminarEfecto();
            }
        }
        for (int i = 0; i < 3; i++)
        {
            GameObject onda_copy = Instantiate(onda, rombo_central.position, rombo_central.rotation);
            // Wave i grows from the current scale to (2 + 0.5i) times it over 1 + 0.5i seconds: 2x
            // in 1 s, 2.5x in 1.5 s, 3x in 2 s.
            onda_copy.GetComponent<OndaController>().EjecutarOnda(rombo_central.position, rombo_central.localScale, rombo_central.localScale * (2f + 0.5f * i), 1f + 0.5f * i, Color.white);
        }
        DOTween.Kill(bloom);
        DOTween.To(() => { return bloom.intensity; }, x => { bloom.intensity = x; }, 0f, 2f).SetTarget(bloom);
        yield return new WaitForSeconds(2f);
        camera.DOOrthoSize(1f, 7f).SetEase(Ease.InExpo);
        float duracion = 4f;
        // -405 degrees is one full turn plus 45.
        rombo_central.DORotate(new Vector3(0, 0, -405), duracion).SetEase(Ease.InOutQuart);
        rombo_central.GetComponent<SpriteRenderer>().DOColor(Color.black, duracion).SetEase(Ease.InOutQuart);
        camera.DOColor(Color.white, duracion).SetEase(Ease.InOutQuart);
        yield return new WaitForSeconds(duracion + 2.5f);
        grupo_logo.DOFade(1f, 3f);
        yield return new WaitForSeconds(5f);
        grupo_logo.DOFade(0f, 1.5f);
        rombo_central.GetComponent<SpriteRenderer>().DOColor(Color.white, 3f);
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene(0);
    }

    void EjecutarEfectoRomboGira()
    {
        _source.PlayOneShot(rombo_gira);
    }
}
