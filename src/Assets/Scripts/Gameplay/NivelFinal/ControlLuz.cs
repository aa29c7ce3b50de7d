/*
 * Runs the final level's light sequence. Four nested circles centred on the character shrink as
 * the character moves, turning up a looping sound and draining colour from the background. When
 * the first circle is small enough, a long coroutine locks the character and plays the diamonds,
 * flashes and camera moves, then frees the character and leaves the circle pulsing forever. Awake
 * loads the clips and creates five audio sources, Start reads the circles and the darkness mesh
 * from the children, and nothing moves until Encender is called. Update pushes two cutoff fields
 * into the layer mixer each frame, so the public audio methods only tween those fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

public class ControlLuz : MonoBehaviour
{
    private AudioSource _source; 
    /// <summary>
    /// Looping sources on the layer mixer, all starting silent; layer 1 first plays the black
    /// circle loop and is switched to layers_back[0] at the diamond impact, while layers 2 to 4
    /// become audible only through ActivarProximoLayer.
    /// </summary>
    private AudioSource _loopLayer1, _loopLayer2, _loopLayer3, _loopLayer4; 
    private AudioClip loop_black_circle, black_circle_closes, diamonds_closing, diamonds_impact;
    /// <summary>
    /// tiny_diamonds and diamonds_lights hold four clips each and are indexed by the loop counter
    /// over the children of rombos_final and destellos, so those parents can have at most four
    /// children.
    /// </summary>
    private AudioClip[] tiny_diamonds, diamonds_lights, circle_pulses, layers_back;
    public GameObject onda_circular;
    public Transform destellos, rombos_parent, rombos_final;
    private BloomOptimized bloom;

    private Transform circle_1, circle_2, circle_3, circle_4;
    /// <summary>
    /// Flipped on every flicker step to alternate a short shrink with a long swell.
    /// </summary>
    private bool escale_down;
    private bool escala_final;

    /// <summary>
    /// Character position from the previous frame; the distance to the current one sets how much
    /// the circle shrinks.
    /// </summary>
    private Vector3 prev_personaje_position;

    private Camera _camera;
    public ParticleSystem particulas_back;
    private MeshRenderer _darkness;

    /// <summary>
    /// follow_personaje is cleared while the final coroutine moves the character itself and is set
    /// again when it ends.
    /// </summary>
    private bool encendido,follow_personaje=true;
    public GameObject onda;
    //Audio Parameters
    private float parametro_escala_circulo;
    private float velocidad_escala = 10f;
    private float custom_volume_scale = 0.5f;
    private float cutoff_low_min = 500, cutoff_low_max = 5000;
    private float cutoff_high_min = 10, cutoff_high_max = 1000;
    /// <summary>
    /// Values that Update writes into the mixer parameters every frame; the public methods change
    /// them only by tweening.
    /// </summary>
    private float cutoff_layers,cutoff_high_layers;
    private int current_index;
    private int previous_pulse = -1;
    private bool listo_rombos;
    private int current_layer;
    private void Awake()
    {
        //Buscamos los clips de audio
        loop_black_circle = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/loop_back_circle", typeof(AudioClip)) as AudioClip;
        black_circle_closes = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/black_circle_closes", typeof(AudioClip)) as AudioClip;
        diamonds_closing = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/diamonds_closing", typeof(AudioClip)) as AudioClip;
        diamonds_impact = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/diamonds_impact", typeof(AudioClip)) as AudioClip;
        tiny_diamonds = new AudioClip[4];
        for (int i = 0; i < tiny_diamonds.Length; i++)
        {
            tiny_diamonds[i] = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/Appear/"+i, typeof(AudioClip)) as AudioClip;
        }        
        diamonds_lights = new AudioClip[4];
        for (int i = 0; i < diamonds_lights.Length; i++)
        {
            diamonds_lights[i] = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/Lights/"+i, typeof(AudioClip)) as AudioClip;
        }
        circle_pulses = new AudioClip[20];
        for (int i = 0; i < circle_pulses.Length; i++)
        {
            circle_pulses[i] = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/Pulse/"+i, typeof(AudioClip)) as AudioClip;
        }
        //Creamos el source de este controlador
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;        
        
        
        layers_back = new AudioClip[4];
        for (int i = 0; i < layers_back.Length; i++)
        {
            layers_back[i] = Resources.Load("Audio/Cinematicas/NivelFinal/Nivel/Layers/" + i, typeof(AudioClip)) as AudioClip;
        }
        
        _loopLayer1 = gameObject.AddComponent<AudioSource>();        
        _loopLayer1.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer1.loop = true;
        _loopLayer1.clip = loop_black_circle;
        _loopLayer1.volume = 0;        
        
        _loopLayer2 = gameObject.AddComponent<AudioSource>();
        _loopLayer2.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer2.loop = true;
        _loopLayer2.clip = layers_back[1];
        _loopLayer2.volume = 0;
        
        _loopLayer3 = gameObject.AddComponent<AudioSource>();
        _loopLayer3.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer3.loop = true;
        _loopLayer3.clip = layers_back[2];
        _loopLayer3.volume = 0;
        
        _loopLayer4 = gameObject.AddComponent<AudioSource>();        
        _loopLayer4.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer4.loop = true;
        _loopLayer4.clip = layers_back[3];
        _loopLayer4.volume = 0;
    }
    void Start()
    {
        cutoff_layers = cutoff_low_min;
        cutoff_high_layers = cutoff_high_min;
        _camera = Controlador.instance.main_camera;
        circle_1 = transform.GetChild(0);
        circle_2 = transform.GetChild(1);
        circle_3 = transform.GetChild(2);
        circle_4 = transform.GetChild(3);
        // With a starting scale of 4 this is 2, so the loop volume computed in Update is 0.5 at
        // first and 1 once the circle has halved.
        parametro_escala_circulo = circle_1.localScale.x * .5f;
        encendido = false;
        // Child order matters: 0 to 3 are the circles in the order their scales chain in Update,
        // and 4 is the darkness mesh.
        _darkness = transform.GetChild(4).GetComponent<MeshRenderer>();
    }
    //Función para encender luz
    public void Encender()
    {
        _loopLayer1.Play();        
        prev_personaje_position = Personaje.instance.transform.position;
        transform.position = new Vector3(prev_personaje_position.x,prev_personaje_position.y,transform.position.z);
        circle_1.GetComponent<SpriteRenderer>().enabled = true;
        circle_2.GetComponent<SpriteRenderer>().enabled = true;
        circle_3.GetComponent<SpriteRenderer>().enabled = true;
        circle_4.GetComponent<SpriteRenderer>().enabled = true;
        _darkness.enabled = true;        
        encendido = true;
    }
    /// <summary>
    /// Endless pulse loop: each tween's OnComplete calls this method again, so one call keeps
    /// circle_1 alternating between 1.75 over 1 to 1.5 seconds and 1.5 over 0.125 to 0.25 seconds,
    /// starting with 1.75, each step firing the back particles and a pulse clip.
    /// </summary>
    void CircleRandomFlickering()
    {
        particulas_back.Play();
        escale_down = !escale_down;
        if (previous_pulse == -1)
        {
            previous_pulse = Random.Range(0, circle_pulses.Length);
        }
        else
        {
            // Rerolls until the pick differs from the last one, so the same pulse clip never plays
            // twice in a row.
            int value = Random.Range(0, circle_pulses.Length);
            while (value == previous_pulse)
            {
                value = Random.Range(0, circle_pulses.Length);
            }
            previous_pulse = value;
        }
        _source.PlayOneShot(circle_pulses[previous_pulse], custom_volume_scale);
        if (!escale_down)
            circle_1.DOScale(1.5f, Random.Range(0.125f,0.25f)).OnComplete(CircleRandomFlickering);
        else
            circle_1.DOScale(1.75f, Random.Range(1f,1.5f)).OnComplete(CircleRandomFlickering);

    }
    public void HideLayers()
    {
        int total_layers = 5;
        // With five steps of 1000 below the 5000 maximum, calls 0 to 4 target 4000, 3000, 2000,
        // 1000 and 0 over 2.5 seconds.
        float low_cutoff_objetivo = cutoff_low_max - (current_index + 1) * (cutoff_low_max / total_layers);

        DOTween.To(() => cutoff_layers, x => cutoff_layers = x, low_cutoff_objetivo, 2.5f);
        current_index++;
    }
    // Update is called once per frame
    void Update()
    {
        // Written every frame, even before Encender, so any tween on the two fields is heard as it
        // runs.
        AudioController.instance.mixer_layers.audioMixer.SetFloat("param_cutoff_layers", cutoff_layers);
        AudioController.instance.mixer_layers.audioMixer.SetFloat("param_cutoff_high_layers", cutoff_high_layers);
        if (encendido)
        {

            Vector3 pos_personaje = Personaje.instance.transform.position;
            pos_personaje.z = transform.position.z;
            if (!escala_final)
            {
                if (circle_1.localScale.x > .25f)
                {
                    // Shrink is distance moved times 10 times the fixed timestep, on x and y only:
                    // moving 0.1 units with a 0.02 step removes 0.02 from each axis, and standing
                    // still removes nothing.
                    circle_1.localScale -= new Vector3(1f,1f,0)*Vector3.Magnitude(prev_personaje_position-pos_personaje)* velocidad_escala *Time.fixedDeltaTime;
                }
                else
                {
                    // Clamping also sets z to 0.25, which the shrink never touched; escala_final
                    // then blocks this branch, so the coroutine starts once and Update stops
                    // driving circle_1.
                    circle_1.localScale = new Vector3(.25f,.25f,.25f);
                    escala_final = true;
                    StartCoroutine("EjecutarFinalCoroutine");

                }
                // Mathf.Lerp clamps its factor, so volume is parameter over scale capped at 1:
                // with parameter 2, scale 4 gives 0.5 and any scale of 2 or less gives 1.
                _loopLayer1.volume = Mathf.Lerp(0, 1, parametro_escala_circulo / circle_1.localScale.x);
                prev_personaje_position = pos_personaje;
                //Para poner en gris el fondo
                SelectorColoresBase.instance.scale_reference = Mathf.Lerp(.01f, .2f, circle_1.localScale.x / 10f);
                // All three background values map scale 0 to 10 onto their ranges and clamp
                // beyond: at scale 5 grayscale is 0.5, and at 10 or more the background is in full
                // colour.
                SelectorColoresBase.instance.grayscale_value = Mathf.Lerp(1f, 0f, circle_1.localScale.x / 10f);
                Personaje.instance.factor_magnitud_velocidad_densidad = Mathf.Lerp(.1f, 1f, circle_1.localScale.x / 10f);
            }
            if (follow_personaje)
            {
                transform.position += (pos_personaje - transform.position) * Time.deltaTime * 7.5f;
            }
            // Each circle chases the one before it at a slower rate, 7.5, 5 and 2.5, so the later
            // circles lag behind size changes of circle_1.
            circle_2.localScale += (circle_1.localScale - circle_2.localScale) * Time.deltaTime * 7.5f;
            circle_3.localScale += (circle_2.localScale - circle_3.localScale) * Time.deltaTime * 5f;
            circle_4.localScale += (circle_3.localScale - circle_4.localScale) * Time.deltaTime * 2.5f;
        }
    }
    /// <summary>
    /// Tweens the character over 1.5 seconds to circle_1's centre, or 2 units along the character's
    /// own right axis to either side, keeping the character's z.
    /// </summary>
    void MovimientoDesesperadoPersonaje(bool derecha,bool al_centro=false)
    {
        Vector3 pos_objetivo = circle_1.transform.position;
        pos_objetivo.z = Personaje.instance.transform.position.z;

        Transform t_personaje = Personaje.instance.transform;
        if (!al_centro)
        {
            int dir = derecha ? 1 : -1;
            Personaje.instance.transform.DOMove(pos_objetivo + t_personaje.right * 2f * dir, 1.5f).SetEase(Ease.InOutQuart);
        }
        else
        {
            Personaje.instance.transform.DOMove(pos_objetivo, 1.5f).SetEase(Ease.InOutQuart);
        }     
    }   
    /// <summary>
    /// Scripted finale started once by Update: it waits for the character to be controllable, then
    /// locks it and runs the closing circle, the diamonds, the impact and the light beams in timed
    /// steps before handing over to FinalizarAnimacion.
    /// </summary>
    IEnumerator EjecutarFinalCoroutine()
    {

        // Polls once per frame until Personaje reports it can move.
        while (!Personaje.instance.puede_moverse)
        {
            yield return new WaitForEndOfFrame();
        }
        _source.PlayOneShot(black_circle_closes, custom_volume_scale);
        circle_1.DOKill();
        bloom = _camera.GetComponent<BloomOptimized>();        
        Personaje.instance.NoPuedeMoverse();
        follow_personaje = false;
        CameraController.instance.fast_follow = true;
        MovimientoDesesperadoPersonaje(true,false);
        CameraController.instance.Shake(2f);
        circle_1.DOScale(.5f, 2f);
        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, 0, 2f);
        yield return new WaitForSeconds(1.5f);
        MovimientoDesesperadoPersonaje(false, false);        
        yield return new WaitForSeconds(2f);
        MovimientoDesesperadoPersonaje(true, false);
        yield return new WaitForSeconds(2f);
        MovimientoDesesperadoPersonaje(true, true);
        circle_1.DOScale(0f, 2f).SetEase(Ease.InCirc);
        _loopLayer1.DOFade(0f, 1.5f);
        yield return new WaitForSeconds(1.75f);
        Personaje.instance.HideParticulas();
        yield return new WaitForSeconds(5f);//esperamos un tiempo antes de hacer los cambios en la cámara
        _camera.orthographicSize = 36;
        yield return new WaitForSeconds(5f);


        //Aquí comenzamos animaciones de los rombos
        Vector3 nueva_pos_rombos = transform.position;
        nueva_pos_rombos.z = rombos_parent.position.z;
        rombos_parent.position = nueva_pos_rombos;
        rombos_final.position = nueva_pos_rombos;
        rombos_parent.gameObject.SetActive(true);
        rombos_final.gameObject.SetActive(true);
        // Bloom climbs in equal steps to 2, one step per diamond: with four children the targets
        // are 0.5, 1, 1.5 and 2.
        float intensidad_final = 2f,step_intensidad = intensidad_final/rombos_final.childCount,intensidad_actual=0;

        for (int i = 0; i < rombos_final.childCount; i++)
        {
            Transform this_t = rombos_final.GetChild(i);
            this_t.DOScale(1f, 1f).SetEase(Ease.InOutQuint);
            this_t.GetChild(0).DOScale(.6f, 1f).SetEase(Ease.InOutQuint);
            intensidad_actual += step_intensidad;
            DOTween.To(() => bloom.intensity, x => bloom.intensity = x, intensidad_actual, 1f);
            yield return new WaitForSeconds(1f);
            _source.PlayOneShot(tiny_diamonds[i], custom_volume_scale);
            this_t.GetChild(0).DOScale(.3f, 3f);
            GameObject nueva_onda = Instantiate(onda, this_t.position, Quaternion.Euler(0f,0f,45f));

            // Wave i grows to 15 plus 2i times the diamond's scale over 2 plus 0.5i seconds: the
            // first reaches 15 times in 2 seconds, the fourth 21 times in 3.5.
            nueva_onda.GetComponent<OndaController>().EjecutarOnda(this_t.position,this_t.localScale,this_t.localScale*(15f + 2*i),2f+.5f*i,Color.white);
            yield return new WaitForSeconds(Random.Range(.5f,1.5f));
        }
        yield return new WaitForSeconds(2f);
        _source.PlayOneShot(diamonds_closing, custom_volume_scale);
        _camera.DOOrthoSize(16, 10).SetEase(Ease.InOutQuart);
        // Children 0 to 3 of rombos_parent slide to 2 units right, down, up and left over 5
        // seconds while the camera zooms in over 10.
        rombos_parent.GetChild(0).DOLocalMove(new Vector3(2f,0f,0f),5f).SetEase(Ease.InQuart);        
        rombos_parent.GetChild(1).DOLocalMove(new Vector3(0f,-2f,0f),5f).SetEase(Ease.InQuart);
        rombos_parent.GetChild(2).DOLocalMove(new Vector3(0f,2f,0f),5f).SetEase(Ease.InQuart);
        rombos_parent.GetChild(3).DOLocalMove(new Vector3(-2f,0f,0f),5f).SetEase(Ease.InQuart);
        circle_1.DOScale(.1f, 5);
        yield return new WaitForSeconds(5f);//Un descanso antes de los rombos gigantes
        _source.PlayOneShot(diamonds_impact, custom_volume_scale);
        _loopLayer1.Stop();
        // Layer 1 switches from the black circle loop to the first background layer; layers 2 to 4
        // start playing here but stay at volume 0.
        _loopLayer1.clip = layers_back[0];
        _loopLayer1.Play();
        _loopLayer2.Play();
        _loopLayer3.Play();
        _loopLayer4.Play();        
        _loopLayer1.DOFade(1f, 10f);
        // Resets the low cutoff to its minimum so ActivarProximoLayer opens the filter from the
        // bottom.
        cutoff_layers = cutoff_low_min;

        GameObject nueva_onda_circular = Instantiate(onda_circular,new Vector3(circle_1.position.x,circle_1.position.y,rombos_parent.position.z),Quaternion.identity);
        nueva_onda_circular.GetComponent<SpriteRenderer>().color = Color.white;
        nueva_onda_circular.GetComponent<OndaIndicador>().EjecutarUnaVez(true);
        bloom.intensity = 4f;

        DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 2f, 1f);

        //Momento final de las luces
        CameraController.instance.Shake(6f);
        yield return new WaitForSeconds(1.5f);
        float duracion_seccion = 3f;
        // duracion_seccion starts as a 3-second budget; each beam's random delay is taken from it.
        for (int i = 0; i < destellos.childCount; i++)
        {
            LineRenderer lr = destellos.GetChild(i).GetComponent<LineRenderer>();
            lr.widthMultiplier = Random.Range(.25f, .5f);
            DOTween.To(() => lr.widthMultiplier, x => lr.widthMultiplier = x, 6f, Random.Range(1.5f,2f));
            float duracion_tween = Random.Range(.25f,.5f);
            duracion_seccion -= duracion_tween;
            _source.PlayOneShot(diamonds_lights[i], custom_volume_scale);
            yield return new WaitForSeconds(duracion_tween);
        }
        // Waits out the rest of the budget, so with gaps of 0.3, 0.4, 0.25 and 0.5 this waits 1.55
        // seconds and the beams section lasts 3.
        yield return new WaitForSeconds(duracion_seccion);
        for (int i = 0; i < destellos.childCount; i++)
        {
            LineRenderer _line = destellos.GetChild(i).GetComponent<LineRenderer>();
            DOTween.To(() => _line.startWidth, x => _line.startWidth = x, 0f, 3f).SetEase(Ease.InQuart);
            DOTween.To(() => _line.widthMultiplier, x => _line.widthMultiplier = x, 0f, 3f).SetEase(Ease.InQuart);
        }
        circle_1.DOScale(.4f,3f).SetEase(Ease.InQuart);
        yield return new WaitForSeconds(3f);
        listo_rombos = true;
        StartCoroutine("FinalizarAnimacion");
    }
    /// <summary>
    /// Closing step: lets the circle follow again, attaches the four diamonds to circle_1, restores
    /// colour and the character, then frees the character and starts the endless pulse.
    /// </summary>
    IEnumerator FinalizarAnimacion()
    {
        //Final de la animación
        for (int i = 0; i < 3; i++)
        {

            GameObject nueva_onda = Instantiate(onda, rombos_parent.position, Quaternion.Euler(0f,0f,45f));
            nueva_onda.GetComponent<OndaController>().EjecutarOnda(rombos_parent.position,rombos_parent.localScale,rombos_parent.localScale*(15f + 2*i),2f+.5f*i,Color.white);
        }

        follow_personaje = true;
        circle_1.DOScale(1.5f,5f);
        circle_1.GetChild(0).gameObject.SetActive(true);
        Transform T1 = rombos_parent.GetChild(0), T2 = rombos_parent.GetChild(1), T3 = rombos_parent.GetChild(2), T4 = rombos_parent.GetChild(3);
        // Reparented to circle_1, the diamonds follow the light and their local offsets of 5.125
        // are scaled by circle_1, so they move with its pulses.
        T1.parent = circle_1;
        T2.parent = circle_1;
        T3.parent = circle_1;
        T4.parent = circle_1;
        T1.DOLocalMove(new Vector3(5.125f,0,0),5f);
        rombos_final.GetChild(0).GetChild(0).GetComponent<TrailRenderer>().time = .25f;
        T2.DOLocalMove(new Vector3(0,-5.125f,0),5f);
        rombos_final.GetChild(1).GetChild(0).GetComponent<TrailRenderer>().time = .25f;
        T3.DOLocalMove(new Vector3(0,5.125f,0),5f);
        rombos_final.GetChild(2).GetChild(0).GetComponent<TrailRenderer>().time = .25f;
        T4.DOLocalMove(new Vector3(-5.125f,0,0),5f);
        rombos_final.GetChild(3).GetChild(0).GetComponent<TrailRenderer>().time = .25f;

        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, .1f, 5f);
        DOTween.To(() => SelectorColoresBase.instance.grayscale_value, x => SelectorColoresBase.instance.grayscale_value = x, 0f, 5f);
        DOTween.To(() => Personaje.instance.factor_magnitud_velocidad_densidad, x => Personaje.instance.factor_magnitud_velocidad_densidad = x, 1f, 5f);
                
        Vector3 initial_scale_personaje = Personaje.instance.transform.localScale;
        Personaje.instance.transform.localScale = Vector3.zero;
        Personaje.instance.ShowParticulas();
        yield return new WaitForSeconds(1f);
        Personaje.instance.transform.DOScale(initial_scale_personaje,1.5f);
        yield return new WaitForSeconds(3f);
        DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 0, 3f);
        CameraController.instance.fast_follow = false;
        _camera.DOOrthoSize(18, 3f).SetEase(Ease.OutQuart);
        yield return new WaitForSeconds(1f);

        // Movement is restored before the pulse starts; CircleRandomFlickering then keeps tweening
        // circle_1, which Update no longer shrinks.
        Personaje.instance.PuedeMoverse();
        CircleRandomFlickering();
    }
    public void IncrementarHighPass()
    {
        // A step of 990 divided by 23, about 43; 23 calls take the high cutoff from 10 to 1000,
        // with no cap beyond that.
        float steps = (cutoff_high_max - cutoff_high_min) / 23;
        float duracion = .25f;
        DOTween.To(() => cutoff_high_layers, x => cutoff_high_layers = x, cutoff_high_layers + steps, duracion);
    }
    public void ActivarProximoLayer()
    {
        // Raises the low cutoff by a quarter of its 4500 range, 1125, capped at 5000: from 500,
        // four calls give 1625, 2750, 3875 and 5000.
        float steps = (cutoff_low_max - cutoff_low_min) / 4f, objetivo = cutoff_layers + steps;
        if (objetivo > cutoff_low_max)
            objetivo = cutoff_low_max;
        float duracion = 10f;
        DOTween.To(() => cutoff_layers, x => cutoff_layers = x, objetivo, duracion);
        // Call 0 only opens the filter; calls 1 to 3 also fade in layers 2 to 4, and later calls
        // change only the cutoff.
        switch (current_layer)
        {
            case 0:
                break;
            case 1:
                _loopLayer2.DOFade(1f, duracion);
                break;
            case 2:
                _loopLayer3.DOFade(1f, duracion);
                break;
            case 3:
                _loopLayer4.DOFade(1f, duracion);
                break;
            case 4:
                break;
            default:
                break;
        }
        current_layer++;
    }
}
