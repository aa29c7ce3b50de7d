/*
 * Runs the final light sequence on the character. After a 2.5 second delay, Encender centres four
 * child circles on the character, darkens the camera and tweens the first circle from scale 10
 * down to 0 over duracion seconds. Each frame, Update moves the object toward the character and
 * eases each following circle toward the one before it. It also drives camera size, bloom, the
 * colour scale reference and the character's speed factor from the first circle's scale. When that
 * scale reaches zero, it fires three white waves once, fades camera and backdrop to white and then
 * shows the logo. Awake loads the audio clips and builds silent looping sources beforehand.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;

public class ControlLuzTrailer : MonoBehaviour
{

    AudioSource _source, _loopLayer1, _loopLayer2, _loopLayer3, _loopLayer4;
    AudioClip loop_black_circle, black_circle_closes, diamonds_closing, diamonds_impact;

    AudioClip[] tiny_diamonds, diamonds_lights, circle_pulses, layers_back;

    public GameObject onda_circular;
    public Transform destellos, rombos_parent, rombos_final;

    Transform circle_1, circle_2, circle_3, circle_4;

    bool escale_down, escala_final;

    public float duracion = 60f;
    /// <summary>
    /// escala_inicial is the first circle's starting scale in Encender; velocidad_escala is the
    /// base rate for the per-frame easing in Update.
    /// </summary>
    float escala_inicial = 10f, velocidad_escala = 10f;
    bool follow_personaje = true;

    int previous_pulse = -1;
    Vector3 prev_personaje_position;
    private Camera _camera;
    bool encendido;
    BloomOptimized _bloom;

    float parametro_escala_circulo;

    /// <summary>
    /// Latches the zero-scale ending so the waves and the white fade start only once.
    /// </summary>
    bool ending;

    public GameObject onda;
    private void Awake()
    {
        // Update writes this intensity every frame once lit, so a BloomOptimized must exist in the
        // scene.
        _bloom = FindObjectOfType<BloomOptimized>();

        // Clips come from Resources folders; a path with no asset leaves the field null.
        loop_black_circle = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/loop_back_circle", typeof(AudioClip)) as AudioClip;
        black_circle_closes = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/black_circle_closes", typeof(AudioClip)) as AudioClip;
        diamonds_closing = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/diamonds_closing", typeof(AudioClip)) as AudioClip;
        diamonds_impact = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/diamonds_impact", typeof(AudioClip)) as AudioClip;

        tiny_diamonds = new AudioClip[4];
        for (int i = 0; i < tiny_diamonds.Length; i++)
        {
            // Numbered clips are loaded by index, so each folder must hold assets named 0 up to
            // the array length minus one (0 to 19 for the pulses).
            tiny_diamonds[i] = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/Appear/" + i, typeof(AudioClip)) as AudioClip;
        }

        diamonds_lights = new AudioClip[4];
        for (int i = 0; i < diamonds_lights.Length; i++)
        {
            diamonds_lights[i] = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/Lights/" + i, typeof(AudioClip)) as AudioClip;
        }

        circle_pulses = new AudioClip[20];
        for (int i = 0; i < circle_pulses.Length; i++)
        {
            circle_pulses[i] = Resources.Load("Audio/Cinematicas/NivelFinal/LuzFinal/Pulse/" + i, typeof(AudioClip)) as AudioClip;
        }

        _source = gameObject.AddComponent<AudioSource>();
        // Reads AudioController.instance, so that instance must already be set when this Awake
        // runs.
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;

        //LOOP LAYERS
        layers_back = new AudioClip[4];
        for (int i = 0; i < layers_back.Length; i++)
        {
            layers_back[i] = Resources.Load("Audio/Cinematicas/NivelFinal/Nivel/Layers/" + i, typeof(AudioClip)) as AudioClip;
        }

        _loopLayer1 = gameObject.AddComponent<AudioSource>();
        _loopLayer1.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer1.loop = true;
        // Layer 1 loops the black circle clip; layers 2 to 4 take layers_back entries 1 to 3, so
        // entry 0 gets no source here.
        _loopLayer1.clip = loop_black_circle;
        _loopLayer1.volume = 0f;

        _loopLayer2 = gameObject.AddComponent<AudioSource>();
        _loopLayer2.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer2.loop = true;
        _loopLayer2.clip = layers_back[1];
        _loopLayer2.volume = 0f;

        _loopLayer3 = gameObject.AddComponent<AudioSource>();
        _loopLayer3.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer3.loop = true;
        _loopLayer3.clip = layers_back[2];
        _loopLayer3.volume = 0f;

        _loopLayer4 = gameObject.AddComponent<AudioSource>();
        _loopLayer4.outputAudioMixerGroup = AudioController.instance.mixer_layers;
        _loopLayer4.loop = true;
        _loopLayer4.clip = layers_back[3];
        _loopLayer4.volume = 0f;
    }

    int index, total_scenes;
    // Use this for initialization
    IEnumerator Start()
    {
        // Stored so the J and L keys in Update can step through build indexes starting from the
        // current scene.
        index = SceneManager.GetActiveScene().buildIndex;
        total_scenes = SceneManager.sceneCountInBuildSettings;

        _camera = Controlador.instance.main_camera;

        // The first four children must be the circles in order; circle_1 is the tweened one and
        // the others trail it.
        circle_1 = transform.GetChild(0);
        circle_2 = transform.GetChild(1);
        circle_3 = transform.GetChild(2);
        circle_4 = transform.GetChild(3);

        parametro_escala_circulo = circle_1.localScale.x * 0.5f;

        // Until Encender runs, encendido is false, so Update skips the follow and lerp work.
        yield return new WaitForSeconds(2.5f);
        Encender();
    }


    public void Encender()
    {
        _camera.DOColor(Color.black, 1f);
        // Size 22 matches the top of the orthographic lerp in Update, reached whenever circle_1's
        // scale is 8 or more.
        _camera.orthographicSize = 22f;
        prev_personaje_position = Personaje.instance.transform.position;

        // Keeps this object's z while jumping to the character's x and y, so the first follow step
        // in Update starts with no gap.
        transform.position = new Vector3(prev_personaje_position.x, prev_personaje_position.y, transform.position.z);
        circle_1.GetComponent<SpriteRenderer>().enabled = true;
        circle_2.GetComponent<SpriteRenderer>().enabled = true;
        circle_3.GetComponent<SpriteRenderer>().enabled = true;
        circle_4.GetComponent<SpriteRenderer>().enabled = true;
        encendido = true;

        circle_1.localScale = new Vector3(1f, 1f, 1f) * escala_inicial;

        Transform rombo_left = rombos_parent.GetChild(0);
        Transform rombo_down = rombos_parent.GetChild(1);
        Transform rombo_up = rombos_parent.GetChild(2);
        Transform rombo_right = rombos_parent.GetChild(3);

        // Reparenting the four diamonds under circle_1 makes them shrink and move inward with its
        // scale tween; their local offsets of 5.125 are multiplied by circle_1's scale, which
        // starts at 10.
        rombo_left.parent = circle_1;
        rombo_down.parent = circle_1;
        rombo_up.parent = circle_1;
        rombo_right.parent = circle_1;

        rombo_left.localPosition = new Vector3(5.125f, 0f, 0f);
        rombo_down.localPosition = new Vector3(0f, -5.125f, 0f);
        rombo_up.localPosition = new Vector3(0f, 5.125f, 0f);
        rombo_right.localPosition = new Vector3(-5.125f, 0f, 0f);

        // Starting values; once encendido is true, Update overwrites scale_reference every frame.
        SelectorColoresBase.instance.scale_reference = 0.1f;
        SelectorColoresBase.instance.grayscale_value = 0f;

        // Ease.InCirc keeps the shrink slow at first and fastest near the end, and the tween
        // finishes exactly on 0, which Update's ending check relies on.
        circle_1.DOScale(0f, duracion).SetEase(Ease.InCirc);
    }

    void CircleRandomFlickering()
    {
        escale_down = !escale_down;
        if (!escale_down)
        {
            circle_1.DOScale(escala_inicial, Random.Range(0.125f, 0.25f)).OnComplete(CircleRandomFlickering);
        }
        else
        {
            circle_1.DOScale(escala_inicial + 0.25f, Random.Range(1f, 1.5f)).OnComplete(CircleRandomFlickering);
        }
    }
    void Update()
    {
        // J steps to the previous build index, wrapping from 0 to the last one; L steps forward,
        // wrapping from the last to 0 (with 5 scenes, index 4 goes to 0).
        if (Input.GetKeyDown(KeyCode.J))
        {
            index--;
            if (index == -1)
            {
                index = total_scenes - 1;
            }
            SceneManager.LoadScene(index);
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            index++;
            if (index == total_scenes)
            {
                index = 0;
            }
            SceneManager.LoadScene(index);
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
             // R toggles the camera controller's fast_follow flag.
             CameraController.instance.fast_follow = !CameraController.instance.fast_follow;
        }

        // The exact comparison with zero works because the scale tween ends on 0; ending keeps
        // this block from running twice.
        if (circle_1.localScale.x == 0f && !ending)
        {
            ending = true;
            escala_inicial = 0f;
            // DOKill stops any tween still acting on circle_1 before the scale is forced to zero.
            circle_1.DOKill();
            circle_1.localScale = Vector3.zero;

            Vector3 escala = new Vector3(1f, 1f, 1f);
            // Three waves start at the circle's centre, rotated 45 degrees: i = 0 grows to scale
            // 15 in 2 s, i = 1 to 17 in 2.5 s, and i = 2 to 19 in 3 s, so each later wave is
            // larger and slower.
            for (int i = 0; i < 3; i++)
            {
                GameObject onda_copy = Instantiate(onda, circle_1.position, Quaternion.Euler(0f, 0f, 45f));
                onda_copy.GetComponent<OndaController>().EjecutarOnda(circle_1.position, escala, escala * (15f + 2f * i), 2f + 0.5f * i, Color.white);
            }

            // MostrarLogo runs only once the 4 second fade to white completes.
            Camera.main.DOColor(Color.white, 4f).OnComplete(MostrarLogo);
            FondoOpaco.instance.ChangeAlpha(1f, 4f);
        }

        if (encendido)
        {
            Vector3 posicion_personaje = Personaje.instance.transform.position;
            posicion_personaje.z = transform.position.z;
            if(follow_personaje)
            {
                // Covers a fraction 7.5 × deltaTime of the remaining gap each frame, about 12.5%
                // at 60 fps, so the light lags behind and then settles on the character.
                transform.position += (posicion_personaje - transform.position) * Time.deltaTime * velocidad_escala * 0.75f;
            }
            // All four values use t = scale / 8, which Mathf.Lerp clamps to 0 to 1. At the
            // starting scale 10, t = 1 (size 22, bloom 0). At scale 4, t = 0.5 (size 18, bloom
            // 0.25, speed factor 0.55). At scale 0 the size is 14 and bloom is 0.5.
            SelectorColoresBase.instance.scale_reference = Mathf.Lerp(0.01f, 0.2f, circle_1.localScale.x / 8f);
            Personaje.instance.factor_magnitud_velocidad_densidad = Mathf.Lerp(0.1f, 1f, circle_1.localScale.x / 8f);
            Camera.main.orthographicSize = Mathf.Lerp(14f, 22f, circle_1.localScale.x / 8f);
            _bloom.intensity = Mathf.Lerp(0.5f, 0f, circle_1.localScale.x / 8f);

            // Each circle eases toward the one before it at falling rates of 7.5, 5 and 2.5 times
            // deltaTime, so circle_4 lags most and the rings shrink in a staggered trail.
            circle_2.localScale += (circle_1.localScale - circle_2.localScale) * Time.deltaTime * velocidad_escala * 0.75f;
            circle_3.localScale += (circle_2.localScale - circle_3.localScale) * Time.deltaTime * velocidad_escala * 0.5f;
            circle_4.localScale += (circle_3.localScale - circle_4.localScale) * Time.deltaTime * velocidad_escala * 0.25f;
        }

    }

    void MostrarLogo()
    {
        // A LogoEthereal must be in the scene when the white fade finishes.
        FindObjectOfType<LogoEthereal>().MostrarLogo();
    }
}
