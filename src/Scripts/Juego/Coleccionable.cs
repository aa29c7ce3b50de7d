/*
 * Runs the collectible pickup: Awake builds a looping 3D audio source on a child object and Start
 * either hides an already taken item or starts its idle particles, pulse effect and loop. The
 * first trigger contact from an object tagged Player sets the guard flags and starts the
 * Activation coroutine, which locks the character and plays a timed camera, bloom, scale and
 * background sequence. Activation gives movement back only at its last step.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Coleccionable : MonoBehaviour
{
    private GameObject sound_object;
    private AudioSource _source;
    private AudioClip loop;
    private AudioClip taken;
    public int id_coleccionable;
    public bool already_taken;
    /// <summary>
    /// Set by Start for taken items and by the first pickup, so OnTriggerEnter2D starts Activation
    /// at most once per instance.
    /// </summary>
    private bool on_activation;
    private Transform shape;
    private ParticleSystem particles;
    // Use this for initialization
    void Awake()
    {
        // The child source sits at the item's x and y but at the camera's depth, so its 3D
        // attenuation follows the planar offset rather than the item's own z.
        sound_object = new GameObject("SoundObject");
        sound_object.transform.parent = this.transform;
        sound_object.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, Camera.main.transform.position.z);
        this.taken = Resources.Load("Audio/Coleccionable/taken", typeof(AudioClip)) as AudioClip;
        this.loop = Resources.Load("Audio/Coleccionable/loop", typeof(AudioClip)) as AudioClip;
        _source = sound_object.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        _source.loop = true;
        _source.clip = this.loop;
        // Full 3D blend for the idle loop; Activation sets it back to 0 before the pickup clip so
        // that clip plays at full volume wherever the camera is.
        _source.spatialBlend = 1.0f; //Agregar spatial blend al audio source
    }
    void Start()
    {
        this.shape = this.transform.FindChild("Shape");
        this.particles = this.transform.FindChild("Particles").GetComponent<ParticleSystem>();
        // A taken item keeps its collider but shows no mesh and sets on_activation so the trigger
        // is ignored; particles, pulse and loop are started only for untaken items.
        if (this.already_taken)
        {
            this.shape.GetComponent<MeshRenderer>().enabled = false;
            this.on_activation = true;
        }
        else
        {
            this.particles.Play();
            this.shape.GetComponent<ScaleInOut>().StartEffect(2.0f);
            _source.Play();
        }
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        if (!this.on_activation)
        {
            if (col.tag == "Player")
            {
                this.on_activation = true;
                this.already_taken = true;
                this.StartCoroutine("Activation");
            }
        }
    }

    private IEnumerator Activation()
    {
        Camera _camera = Controlador.instance.main_camera;
        Transform kali = Kino.Mirror.instance.transform;
        // The Kino.Mirror object keeps its own z and slides over 5 seconds onto the item's x and
        // y; DOKill first drops any tween already moving it.
        Vector3 kali_pos = this.transform.position;
        kali_pos.z = kali.position.z;
        kali.DOKill();
        kali.DOMove(kali_pos, 5f);

        Vector3 nueva_pos = this.transform.position;
        nueva_pos.z = Personaje.instance.transform.position.z;
        Personaje.instance.transform.DOMove(nueva_pos, 1f).SetEase(Ease.OutQuint);
        Personaje.instance.NoPuedeMoverse();
        // Movement is blocked before this wait; it is restored only by PuedeMoverse at the end of
        // the coroutine.
        yield return new WaitForSeconds(0.5f);

        _source.Stop();
        _source.spatialBlend = 0.0f;
        _source.PlayOneShot(taken);

        // The x scale is saved before the character is tweened to zero so it can be restored
        // later, uniformly on all axes.
        float escala_inicial = Personaje.instance.transform.localScale.x;
        this.particles.Stop();
        this.shape.GetComponent<ScaleInOut>().StopEffect(false);

        float initial_orthosize = Controlador.instance.ortho_size_global;

        float bloom_value = 0f;
        float bloom_step = 1f / 6f;
        // Three 0.5 s pulses: bloom rises by 1/6 each time (1/6, 1/3, 1/2) while the shape grows 5
        // units per axis per pulse, 1.5 s in all.
        for (int i = 0; i < 3; i++)
        {
            bloom_value += bloom_step;
            FondoOpaco.instance.ChangeBloomValue(bloom_value, 0.5f);
            this.shape.transform.DOScale(new Vector3(this.shape.transform.localScale.x + 5f, this.shape.transform.localScale.y + 5f, 1.0f), 0.5f).SetEase(Ease.InOutElastic);
            yield return new WaitForSeconds(0.5f);
        }

        float duracion_shine = 3.0f;
        _camera.DOKill();
        // With duracion_shine = 3, the camera zooms out by 5 over 1.5 s while the character and
        // shape shrink to zero over 0.75 s, the length of the wait below.
        _camera.DOOrthoSize(initial_orthosize + 5f, duracion_shine * 0.5f).SetEase(Ease.InOutCubic);
        Personaje.instance.transform.DOScale(0.0f, duracion_shine * 0.25f).SetEase(Ease.InQuint);
        this.shape.DOScale(0.0f, duracion_shine * 0.25f).SetEase(Ease.InQuint);
        FondoOpaco.instance.ShineEffect(duracion_shine);
        yield return new WaitForSeconds(duracion_shine * 0.25f);

        WallpaperController wall_controller = GameObject.FindObjectOfType<WallpaperController>();
        wall_controller.ShowBack();
        yield return new WaitForSeconds(0.1f);
        _camera.backgroundColor = Color.black;
        // The black background and wallpaper back are held for 5 seconds before the zoom back to
        // the saved size.
        yield return new WaitForSeconds(5.0f);

        _camera.DOKill();
        _camera.DOOrthoSize(initial_orthosize, duracion_shine * 0.5f).SetEase(Ease.InOutCubic);
        Personaje.instance.transform.localScale = new Vector3(1f, 1f, 1f) * escala_inicial;
        FondoOpaco.instance.ShineEffect(duracion_shine);
        yield return new WaitForSeconds(duracion_shine * 0.25f);
        
        wall_controller.HideBack();
        // The background ends as a fixed light grey, not the colour it had before the sequence.
        _camera.backgroundColor = new Color(0.9f, 0.9f, 0.9f);

        Personaje.instance.PuedeMoverse();
    }
}
