/*
 * Runs the one-time limbo cutscene that reveals five doors when the player first walks into this
 * trigger. Awake loads the clips and the wave prefab, and Start either switches the trigger off
 * (when the first global state flag is 1) or arms it and grabs the camera's bloom. ShowOndas
 * pulses the glow until the player enters. Entering the trigger starts ShowPuertas, which locks
 * the player and camera and runs the timeline. That timeline calls ShowPuertaFinal and
 * ShowPuertaNormal as overlapping coroutines, which share the bloom tween. puertas needs at least
 * five entries, with index 0 as the final door and index 4 as the door the camera ends on.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class TriggerShowPuertaLimbo : MonoBehaviour {
    public Transform glow_centro;
    AudioSource _source;
    AudioClip aparece_puerta;
    AudioClip crece_rombo;
    AudioClip call;

    public FocusController focus;
    /// <summary>
    /// Only fetched when the event is armed in Start, so it stays null when the first state flag is
    /// already 1.
    /// </summary>
    BloomOptimized bloom;
    public PuertaGlobal[] puertas;
    Transform[] partes_externas;
    DrawLineController[] lines;
    Camera _camera;
    public MoveOnCompletedZone[] bloques_primera_puerta;

    bool efecto_onda_on;
    GameObject prefab_onda;

    /// <summary>
    /// Set while a reveal coroutine is brightening a door; reveals can overlap, and each one clears
    /// it when it finishes.
    /// </summary>
    bool showing_puerta;

    void Awake() {
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        crece_rombo = Resources.Load("Audio/Cinematicas/Limbo Inicio/crece_rombo", typeof(AudioClip)) as AudioClip;
        aparece_puerta = Resources.Load("Audio/Cinematicas/Limbo Inicio/aparece_puerta", typeof(AudioClip)) as AudioClip;
        call = Resources.Load("Audio/Nodos/call", typeof(AudioClip)) as AudioClip;

        prefab_onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;
    }

	void Start () {
        _camera = Controlador.instance.main_camera;	
        // Disabling the collider is enough to skip the cutscene, because OnTriggerEnter2D is its
        // only entry point.
        if(ValoresGlobales.instance.global_estado[0] == 1) { //Si ya tiene la primera clave, desactivo el evento
            GetComponent<BoxCollider2D>().enabled = false;
        } else {
            focus.gameObject.SetActive(true);
            bloom = _camera.GetComponent<BloomOptimized>();
        }
    }

    public void ShowOndas() {
        efecto_onda_on = true;
        StartCoroutine("EfectoCalling");
    }
    /// <summary>
    /// The collider is disabled first so the cutscene can run only once, and efecto_onda_on is
    /// cleared so the EfectoCalling loop exits after its current pulse.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision) {
        if(collision.tag == "Player") {
            GetComponent<BoxCollider2D>().enabled = false;
            efecto_onda_on = false;
            focus.StopFocusing();
            focus.gameObject.SetActive(false);
            StartCoroutine("ShowPuertas");
        }
    }

    /// <summary>
    /// Pulses child 4 of the glow between scale 0.3 and 0.2, spending one second on each tween. It
    /// checks the flag only once per full two-second cycle.
    /// </summary>
    IEnumerator EfectoCalling() {
        Transform target = puertas[0]._puerta.transform;
        GameObject onda = prefab_onda;

        glow_centro.localScale = new Vector3(1, 1, 1);
        float duracion = 1f;

        while (efecto_onda_on) {
            glow_centro.GetChild(4).DOScale(0.3f, duracion);
            yield return new WaitForSeconds(duracion);
            glow_centro.GetChild(4).DOScale(0.2f, duracion);
            yield return new WaitForSeconds(duracion);
        }
    }

    /// <summary>
    /// Timed with fixed waits that line up with the tween durations started just before them, so
    /// changing a tween length usually means changing the wait that follows it.
    /// </summary>
    IEnumerator ShowPuertas() {
        Personaje.instance.NoPuedeMoverse();
        GameObject onda = Instantiate(prefab_onda, glow_centro.position, glow_centro.rotation);
        onda.GetComponent<OndaController>().EjecutarOnda(glow_centro.position, glow_centro.localScale, glow_centro.localScale * 16, 5f, Color.white);
        glow_centro.GetChild(4).GetComponent<SpriteRenderer>().DOFade(0f, 1f);
        for (int i = 0; i < 4; i++) {
            // Dividing by 0.25 and multiplying by 3 pushes each of the four glow pieces out to 12
            // times its local offset, e.g. (0.5, 0) ends at (6, 0).
            glow_centro.GetChild(i).DOLocalMove(glow_centro.GetChild(i).localPosition / 0.25f * 3, 2f).SetEase(Ease.OutQuint);
        }
        _source.PlayOneShot(call);
        Vector3 nueva_pos = puertas[0].transform.position;
        // Keeping the player's own z means the player only moves in the plane toward the door.
        nueva_pos.z = Personaje.instance.transform.position.z;
        // Walking takes 0.75 s per unit of distance, e.g. 8 units away gives a 6 s walk.
        float duracion = (Vector3.Distance(Personaje.instance.transform.position, nueva_pos) * 0.75f);
        CameraController.instance.PauseFollow();
        CameraController.instance.ChangePosition(puertas[0].transform.position, 2f, false);
        _camera.DOOrthoSize(14f, 5f);
        Personaje.instance.transform.DOMove(nueva_pos, duracion).SetEase(Ease.InOutQuad);
        yield return new WaitForSeconds(2f);

        _source.PlayOneShot(crece_rombo);
        float duracion_rombo_creciendo = 3f;
        // Tweens a shared scale value on SelectorColoresBase down to 0.01 while the rhombus grows;
        // it is raised to 0.2 again once the door appears.
        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, 0.01f, duracion_rombo_creciendo);
        for (int i = 0; i < 4; i++) {
            glow_centro.GetChild(i).DOLocalRotate(new Vector3(0f, 0f, 45f), duracion_rombo_creciendo).SetEase(Ease.InOutQuart);
        }
        glow_centro.DORotate(new Vector3(0f, 0f, 0f), duracion_rombo_creciendo).SetEase(Ease.InOutQuart);
        puertas[0].transform.GetChild(0).DOScale(6.25f, duracion_rombo_creciendo).SetEase(Ease.InCirc);
        yield return new WaitForSeconds(duracion_rombo_creciendo);

        for (int i = 0; i < 4; i++) {
            glow_centro.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0, 1f);
        }
        _camera.DOOrthoSize(30f, 14f).SetEase(Ease.OutQuart);
        for (int i = 0; i < 3; i++) {
            GameObject onda2 = Instantiate(prefab_onda, puertas[0].transform.GetChild(0).position, puertas[0].transform.GetChild(0).rotation);
            // Three waves leave the door sprite together and grow to 2, 2.5 and 3 times its scale
            // over 1, 1.5 and 2 s, so the rings spread apart.
            onda2.GetComponent<OndaController>().EjecutarOnda(puertas[0].transform.GetChild(0).position, puertas[0].transform.GetChild(0).localScale, puertas[0].transform.GetChild(0).localScale * (2f + (0.5f * i)), 1f + (0.5f * i), Color.white);
        }
        puertas[0].transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0f, 1f);
        puertas[0].transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOFade(0f, 1f);
        _source.PlayOneShot(aparece_puerta);
        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, 0.2f, 2.5f);
        // Not awaited: the 4.3 s wait below overlaps the final door's own reveal.
        StartCoroutine("ShowPuertaFinal", puertas[0]);
        yield return new WaitForSeconds(4.3f);
        // Each normal door first gets its detail lit, but unpowered, on the final door. Doors 1
        // and 2 are revealed in the same frame, which is why the reveals kill each other's bloom
        // tweens.
        puertas[0].MostrarDetalleFinalApagado(puertas[1].id_puerta);
        StartCoroutine("ShowPuertaNormal", puertas[1]);
        puertas[0].MostrarDetalleFinalApagado(puertas[2].id_puerta);
        StartCoroutine("ShowPuertaNormal", puertas[2]);

        yield return new WaitForSeconds(4.3f);
        puertas[0].MostrarDetalleFinalApagado(puertas[3].id_puerta);
        yield return new WaitForSeconds(1.2f);
        StartCoroutine("ShowPuertaNormal", puertas[3]);

        yield return new WaitForSeconds(3.1f);
        puertas[0].MostrarDetalleFinalApagado(puertas[4].id_puerta);
        yield return new WaitForSeconds(1.2f);
        StartCoroutine("ShowPuertaNormal", puertas[4]);

        yield return new WaitForSeconds(1.1f);

        puertas[0].activa = true;
        puertas[0].ToggleEstadoSprites();
        nueva_pos = puertas[4].transform.position;
        nueva_pos.z = _camera.transform.position.z;
        // The camera pan takes 0.25 s per unit, e.g. 40 units away gives a 10 s pan.
        duracion = (Vector3.Distance(_camera.transform.position, nueva_pos) * 0.25f);
        _camera.DOOrthoSize(18f, duracion);
        _camera.transform.DOMove(nueva_pos, duracion).SetEase(Ease.InOutQuart);

        yield return new WaitForSeconds(3f);
        var lz = puertas[4].GetComponent<LimboDoorZone>();
        lz.AbrirZonaLimbo(false);

        // This wait is measured from the pan's start: 3 s here plus (duracion - 4) is one second
        // before the pan ends. For a 10 s pan the door opens at 9 s.
        yield return new WaitForSeconds(duracion - 4f);

        puertas[4].Abrir(); //Hago esto, para que cuando busque la puerta, ya esté abierta para que el emergente de click no salga feo tratando de estar fuera de la posición de camara
        puertas[4].GetComponent<Tutorial>().enabled = true;

        yield return new WaitForSeconds(3f);

        CameraController.instance.ResumeFollow();
        Personaje.instance.PuedeMoverse();
    }

    /// <summary>
    /// Brightens every detail and final-detail sprite of the door to white, one every 0.05 s, while
    /// bloom rises to 2. Bloom then fades back to 0 and the final details settle to gray.
    /// </summary>
    IEnumerator ShowPuertaFinal(PuertaGlobal puerta) { //Para mostrar el cuarto global
        showing_puerta = true;
        CameraController.instance.Shake(1.5f);
        // Tweens are tagged with bloom as their target, so this kill stops any overlapping
        // reveal's intensity tween before starting a new one.
        DOTween.Kill(bloom);
        DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 2f, 3f).SetTarget(bloom);
        for (int i = 0; i < puerta.detalles.Length; i++) {
            puerta.detalles[i].GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f);
            yield return new WaitForSeconds(0.05f);
        }

        for (int i = 0; i < puerta.detalles_puerta_final.transform.childCount; i++) {
            puerta.detalles_puerta_final.transform.GetChild(i).GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f);
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(1.5f);

        DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 0f, 3f).SetTarget(bloom);
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < puerta.detalles_puerta_final.transform.childCount; i++) {
            puerta.detalles_puerta_final.transform.GetChild(i).GetComponent<SpriteRenderer>().DOColor(Color.gray, 0.5f);
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.5f);
        showing_puerta = false;
    }

    /// <summary>
    /// Sends three waves from a scale of 3 up to 6, 7.5 and 9 at a 45 degree tilt. It then
    /// brightens the door's details and global details under a bloom pulse, and finally marks the
    /// door active.
    /// </summary>
    IEnumerator ShowPuertaNormal(PuertaGlobal puerta) { //Para mostrar las normales
        for (int i = 0; i < 3; i++) {
            GameObject onda2 = Instantiate(prefab_onda, puerta.transform.position, Quaternion.Euler(0, 0, 45));
            onda2.GetComponent<OndaController>().EjecutarOnda(puerta.transform.position, new Vector3(3, 3, 3), new Vector3(3, 3, 3) * (2f + (0.5f * i)), 1f + (0.5f * i), Color.white);
        }
        showing_puerta = true;
        DOTween.Kill(bloom);
        DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 2f, 3f).SetTarget(bloom);
        CameraController.instance.Shake(1f);
        for (int i = 0; i < puerta.detalles.Length; i++) {
            puerta.detalles[i].GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f);
            yield return new WaitForSeconds(0.05f);
        }
        puerta.detalles_puerta_global.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f);
        yield return new WaitForSeconds(0.05f);
        // Child 0 of the global details is a single sprite, while child 1 groups sprites that are
        // lit one by one.
        for (int i = 0; i < puerta.detalles_puerta_global.transform.GetChild(1).childCount; i++) {
            puerta.detalles_puerta_global.transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f);
            yield return new WaitForSeconds(0.05f);
        }
        //Ahora sí paro el efecto del Bloom

        yield return new WaitForSeconds(0.5f);
        DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 0f, 3f).SetTarget(bloom);
        yield return new WaitForSeconds(0.5f);
        // Activation happens only after the bloom has started fading, so ToggleEstadoSprites
        // applies the active look at the end of the reveal.
        puerta.activa = true;
        puerta.ToggleEstadoSprites();
        showing_puerta = false;
    }
}
