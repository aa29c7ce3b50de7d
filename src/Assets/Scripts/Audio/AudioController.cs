/*
 * Central audio player for the game, kept as a single instance: it loads sound-effect clips from
 * Resources, hands clips to callers, and runs music and ambience on AudioSources it adds to its
 * own GameObject. Ambience alternates between two sources, so one fades out while the other fades
 * in. Main music runs through one coroutine that fades out, waits a random gap and fades in the
 * next clip; in the overworld it chains itself to the next clip. Several pickers share one
 * pattern: remember the last index (-1 for none) and reroll until a different one comes up.
 * CheckMixerState re-chooses ambience, music and mixer routing from the current scene type, and
 * most fades are DOTween tweens on source volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;

/*

categorias:

- ambiente
- player movimiento
- player recibe
- grupal
- ciclos

 */
public class AudioController : MonoBehaviour
{
    //////PLAYER

    //movimiento cámara
    public AudioClip movimiento_camara;
    public AudioClip movimiento;
    public AudioClip error;
    public AudioClip[] saltos;
    private AudioClip[] bichitos_pared;
    public AudioClip[] open_zone;
    public AudioClip[] open_last_zone;
    private AudioClip[] main_1;
    private AudioClip[] main_2;
    private AudioClip[] main_3;
    private AudioClip[] main_4;
    private AudioClip[] ambientes;

    //puertas
    public AudioClip personaje_toca_puerta;
    public AudioClip enter_puerta;
    public AudioClip open_exit_puerta;
    public AudioClip close_puerta;

    public AudioClip[] rombo_completo;
    public AudioClip[] linea_completo;
    public AudioClip[] trigger_touch;
    public AudioClip trigger_en_puerta;
    public AudioClip[] move_on_approach;
    public AudioClip[] zona_completada;

    public AudioClip interruptor;
    public AudioClip negativo;
    public AudioClip rotador;
    public AudioClip traslador;
    public AudioClip[] personaje_toca_mecanica;

    public AudioClip call;
    public AudioClip[] take_first;
    public AudioClip[] take_second;

    public AudioClip[] turning_line;

    public AudioClip[] select_clips;
    public AudioClip[] click_clips;

    public AudioClip[] bichines_clips;

    public AudioClip[] main_clips_1;
    public AudioClip[] main_clips_2;
    public AudioClip[] main_clips_3;
    public AudioClip[] main_clips_4;

    public AudioClip[] ambient_clips;

    public AudioClip[] completed_zone_clips;

    public AudioClip[] linea_clips;

    public AudioClip[] rombo_linea_clips;

    public AudioClip[] completed_overworld_clips;

    private AudioClip[] main_clips;

    public AudioClip menu_clip;
    public AudioClip completed_level_loop;

    /// <summary>
    /// Singleton reference set by the first Awake; later copies destroy their GameObject, so
    /// callers reach the controller through this field.
    /// </summary>
    public static AudioController instance;

    public AudioMixerGroup master_mixer;
    public AudioMixerGroup limbo_mixer;
    public AudioMixerGroup final_limbo_mixer;
    public AudioMixerGroup ambiente_mixer;
    public AudioMixerGroup mixer_layers;

    /// <summary>
    /// Every source is added to this GameObject on demand; sfxs_source is created in Start, so
    /// PlayOneShot needs Start to have run first.
    /// </summary>
    private AudioSource sfxs_source, linea_source, bichines_source;
    private AudioSource ambient1_source;
    private AudioSource ambient2_source;
    private AudioSource main_source;
    private AudioSource menu_source;
    private AudioSource negative_source;
    private AudioSource completed_source;

    /// <summary>
    /// Length in seconds of the main, ambience and completed-loop fades; PlayMainClipCoroutine also
    /// uses it as the lower bound of the silent gap between tracks, giving 20 to 40 s.
    /// </summary>
    private float duracion_fade = 20f;
    private float normal_volume = 0.75f, high_volume = 1f, volume;

    /// <summary>
    /// Index into main_clips of the track last chosen, -1 before any choice;
    /// ElegirMainClipAleatorio reads it to avoid picking the same track twice in a row.
    /// </summary>
    private int current_main_clip_index = -1;

    /// <summary>
    /// Last index handed out by each random picker, -1 meaning nothing picked yet, so the first
    /// pick accepts any index and later picks reroll until they differ.
    /// </summary>
    private int indice_nodo_usado = -1;
    private int indice_nodo2_usado = -1;
    private int last_linea_clip = -1;
    private int last_played_completed_zone_clip = -1;
    private int previous_turning_clip_id = -1;


    /// <summary>
    /// is_playing_completed is true from PlayCompletedLoop until the completed loop has fully faded
    /// out in StopCompletedLoopCoroutine.
    /// </summary>
    bool is_playing_completed, with_mixer;

    //método de inicialización del script (se inicializa antes que el método Start de los otros scripts)
    void Awake()
    {
        //si ya tenemos este script en la escena
        if (instance)
        {
            //si es nuestro instance
            if (instance != this)
            {
                //destruímos el objeto del script
                Destroy(gameObject);
            }
        }
        else
        {
            //nuestro instance es el propio script
            instance = this;


            // Only the first instance loads clips here; arrays not filled below, such as
            // ambient_clips and main_clips_1 to main_clips_4, keep whatever the component was
            // given.
            movimiento_camara = Resources.Load("Audio/movimiento_camara", typeof(AudioClip)) as AudioClip;
            movimiento = Resources.Load("Audio/Personaje/movimiento", typeof(AudioClip)) as AudioClip;
            error = Resources.Load("Audio/Personaje/error", typeof(AudioClip)) as AudioClip;

            // Each numbered set loads files named clip0 up to clipN-1 from its folder, so the
            // array size must match the files present; a missing file leaves a null entry, since
            // the as-cast of a null load yields null.
            saltos = new AudioClip[6];
            for (int i = 0; i < saltos.Length; i++)
            {
                saltos[i] = Resources.Load("Audio/Personaje/Salto/clip" + i, typeof(AudioClip)) as AudioClip;
            }


            open_zone = new AudioClip[4];
            for (int i = 0; i < open_zone.Length; i++)
            {
                open_zone[i] = Resources.Load("Audio/Solidos/Open/clip" + i, typeof(AudioClip)) as AudioClip;
            }

            open_last_zone = new AudioClip[4];
            for (int i = 0; i < open_last_zone.Length; i++)
            {
                open_last_zone[i] = Resources.Load("Audio/Solidos/Open/LastZone/clip" + i, typeof(AudioClip)) as AudioClip;
            }

            move_on_approach = new AudioClip[5];
            for (int i = 0; i < move_on_approach.Length; i++)
            {
                move_on_approach[i] = Resources.Load("Audio/Detalles/MoveOnApproach/clip" + i, typeof(AudioClip)) as AudioClip;
            }

            call = Resources.Load("Audio/Nodos/call", typeof(AudioClip)) as AudioClip;
            take_first = new AudioClip[3];
            take_second = new AudioClip[2];
            for (int i = 0; i < take_first.Length; i++)
            {
                take_first[i] = Resources.Load("Audio/Nodos/take_first" + i, typeof(AudioClip)) as AudioClip;
            }
            for (int i = 0; i < take_second.Length; i++)
            {
                take_second[i] = Resources.Load("Audio/Nodos/take_second" + i, typeof(AudioClip)) as AudioClip;
            }

            personaje_toca_mecanica = new AudioClip[3];
            for (int j = 0; j < 3; j++)
            {
                personaje_toca_mecanica[j] =
                    Resources.Load("Audio/Mecanicas/personaje_enter" + j, typeof(AudioClip)) as AudioClip;
            }

            negativo = Resources.Load("Audio/Mecanicas/negativo_on", typeof(AudioClip)) as AudioClip;
            interruptor = Resources.Load("Audio/Mecanicas/interruptor_on", typeof(AudioClip)) as AudioClip;
            rotador = Resources.Load("Audio/Mecanicas/rotador_on", typeof(AudioClip)) as AudioClip;
            traslador = Resources.Load("Audio/Mecanicas/traslador_on", typeof(AudioClip)) as AudioClip;

            personaje_toca_puerta = Resources.Load("Audio/Puerta/personaje_enter", typeof(AudioClip)) as AudioClip;
            open_exit_puerta = Resources.Load("Audio/Puerta/open", typeof(AudioClip)) as AudioClip;
            enter_puerta = Resources.Load("Audio/Puerta/Transicion/enter", typeof(AudioClip)) as AudioClip;
            close_puerta = Resources.Load("Audio/Puerta/Transicion/close", typeof(AudioClip)) as AudioClip;

            trigger_touch = new AudioClip[4];
            for (int i = 0; i < trigger_touch.Length; i++)
            {
                trigger_touch[i] = Resources.Load("Audio/Puerta/Trigger/clip" + i, typeof(AudioClip)) as AudioClip;
            }
            trigger_en_puerta = Resources.Load("Audio/Puerta/Trigger/enter", typeof(AudioClip)) as AudioClip;

            // The turning clips are turn_line_0 through turn_line_6.
            turning_line = new AudioClip[7];
            for (int i = 0; i < 7; i++)
            {
                turning_line[i] = Resources.Load("Audio/Puerta/Global/Turning/turn_line_" + i, typeof(AudioClip)) as AudioClip;
            }

        


            select_clips = new AudioClip[6];
            for (int i = 0; i < select_clips.Length; i++)
            {
                select_clips[i] = Resources.Load("Audio/Menu/Buttons/Select/" + i, typeof(AudioClip)) as AudioClip;
            }


        }

        volume = normal_volume;

        // Starts the first ambience right away: with no ambient source created yet,
        // CambiarAmbiente takes its second branch and fades a random ambient clip in on
        // ambient1_source.
        CambiarAmbiente();
    }

    /// <summary>
    /// tipo 1 draws from take_first and any other value from take_second; each set keeps its own
    /// last index, so no clip repeats twice in a row within a set. Example: take_second has two
    /// clips, so after index 0 the reroll loop only exits on 1, and the two clips alternate.
    /// </summary>
    public AudioClip EjecutarSonidoNodo(int tipo)
    {
        if (tipo == 1)
        {
            int indice_nodo = UnityEngine.Random.Range(0, take_first.Length);
            while (indice_nodo == indice_nodo_usado)
            {
                indice_nodo = UnityEngine.Random.Range(0, take_first.Length);
            }
            indice_nodo_usado = indice_nodo;
            return take_first[indice_nodo_usado];
        }
        else
        {
            int indice_nodo2 = UnityEngine.Random.Range(0, take_second.Length);
            while (indice_nodo2 == indice_nodo2_usado)
            {
                indice_nodo2 = UnityEngine.Random.Range(0, take_second.Length);
            }
            indice_nodo2_usado = indice_nodo2;
            return take_second[indice_nodo2_usado];
        }
    }


    void Start()
    {
        // Created here rather than in Awake; the one-shot effects from PlayOneShot,
        // PlayRomboLineaClip and PlayRandomCompletedZoneClip all share this source on the master
        // group.
        sfxs_source = gameObject.AddComponent<AudioSource>();
        sfxs_source.outputAudioMixerGroup = master_mixer;
    }

    /// <summary>
    /// Adds a fresh source each time it is started, waits 1 to 5 s, then plays a random bichines
    /// clip at half volume every 8 to 16 s for as long as the coroutine runs; each wait counts from
    /// the start of a clip, not its end.
    /// </summary>
    IEnumerator BichinesSfxRoutine()
    {
        bichines_source = gameObject.AddComponent<AudioSource>();
        bichines_source.outputAudioMixerGroup = master_mixer;
        bichines_source.loop = false;
        bichines_source.volume = 0.5f;

        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 5f));

        while (true)
        {
            bichines_source.PlayOneShot(bichines_clips[UnityEngine.Random.Range(0, bichines_clips.Length)]);
            yield return new WaitForSeconds(UnityEngine.Random.Range(8f, 16f));
        }
    }

    /// <summary>
    /// PlayOneShot layers the clip over others already sounding on sfxs_source instead of replacing
    /// them.
    /// </summary>
    public void PlayOneShot(AudioClip clip)
    {
        sfxs_source.PlayOneShot(clip);
    }

    public void PlayRomboLineaClip()
    {
        PlayOneShot(rombo_linea_clips[UnityEngine.Random.Range(0, rombo_linea_clips.Length)]);
    }

    /// <summary>
    /// DOKill cancels a fade-in still running from PlayRandomLineaClip so it cannot fight the 5 s
    /// fade-out; the source is stopped only in the completion callback. Needs PlayRandomLineaClip
    /// to have created linea_source.
    /// </summary>
    public void StopLineaClip()
    {
        linea_source.DOKill();
        linea_source.DOFade(0f, 5f).OnComplete(FinalStopLineaClip);
    }

    void FinalStopLineaClip()
    {
        linea_source.Stop();
    }

    public AudioClip RandomClickSound()
    {
        return null;
    }

    public AudioClip RandomSelectSound()
    {
        return select_clips[UnityEngine.Random.Range(0, select_clips.Length)];
    }

    public void PlayRandomLineaClip()
    {
        // Created lazily at volume 0, so the first line clip fades in from silence.
        if (!linea_source)
        {
            linea_source = gameObject.AddComponent<AudioSource>();
            linea_source.outputAudioMixerGroup = master_mixer;
            linea_source.volume = 0f;
        }
        

        if (last_linea_clip == -1)	// No hubo ninguna otra
        {
            last_linea_clip = UnityEngine.Random.Range(0, linea_clips.Length);
        }
        else
        {
            // si no hay nodo anterior, genero el numero aleatorio y lo uso como indice
            // si hay nodo anterior, genero un aleatorio mientras sea distinto al indice anterior, uso ese como indice
            int indice_linea = UnityEngine.Random.Range(0, linea_clips.Length);
            while (last_linea_clip == indice_linea)
            {
                indice_linea = UnityEngine.Random.Range(0, linea_clips.Length);
            }
            last_linea_clip = indice_linea;
        }

        linea_source.clip = linea_clips[last_linea_clip];
        linea_source.Play();
        // DOKill drops a pending StopLineaClip fade, whose completion callback would otherwise
        // stop the clip just started; the new fade then rises from the current volume to 1 over 5
        // s.
        linea_source.DOKill();
        linea_source.DOFade(1f, 5f);


    }

    public void PlayRandomCompletedZoneClip()
    {
        if (last_played_completed_zone_clip == -1)	// No hubo ninguna otra
        {
            last_played_completed_zone_clip = UnityEngine.Random.Range(0, completed_zone_clips.Length);
        }
        else
        {
            // si no hay nodo anterior, genero el numero aleatorio y lo uso como indice
            // si hay nodo anterior, genero un aleatorio mientras sea distinto al indice anterior, uso ese como indice
            int indice_sp_clip = UnityEngine.Random.Range(0, completed_zone_clips.Length);
            while (last_played_completed_zone_clip == indice_sp_clip)
            {
                indice_sp_clip = UnityEngine.Random.Range(0, completed_zone_clips.Length);
            }
            last_played_completed_zone_clip = indice_sp_clip;
        }



        // Goes through the shared sfxs_source, so it overlaps other effects.
        PlayOneShot(completed_zone_clips[last_played_completed_zone_clip]);
    }

    /// <summary>
    /// Coroutines started by name can be stopped by name, so a new request cancels the previous
    /// transition wherever it is waiting; if main_source exists, the new coroutine then kills any
    /// fade tween left on it before starting its own.
    /// </summary>
    public void PlayMainClip(AudioClip clip)
    {
        StopCoroutine("PlayMainClipCoroutine");
        StartCoroutine("PlayMainClipCoroutine", clip);
    }

    IEnumerator PlayMainClipCoroutine(AudioClip clip)
    {
        // Existing source: fade out over 20 s and stop, wait a random 20 to 40 s of silence
        // (skipped for the menu clip), then start the new clip and fade it up from the 0 the
        // fade-out left.
        if(main_source)
        {
            // parar clip main actual;
            main_source.DOKill();
            main_source.DOFade(0f, duracion_fade);
            yield return new WaitForSeconds(duracion_fade);
            main_source.Stop();

            //siempre menos el main del menú, esperamos entre el fade out y el fade in
            if (clip != menu_clip){
                yield return new WaitForSeconds(UnityEngine.Random.Range(duracion_fade, duracion_fade * 2));
            }

            main_source.clip = clip;
            main_source.Play();
            main_source.DOFade(1f, duracion_fade);
        }
        else
        {
            //esperamos entre que no haya ningún clip
            // y se comience uno nuevo

            //siempre menos el main del menú, esperamos entre el fade out y el fade in
            if (clip != menu_clip){
                yield return new WaitForSeconds(UnityEngine.Random.Range(duracion_fade, duracion_fade * 2));
            }
            

            // First use: the source starts at volume 0 so the clip fades in. Loop is off because
            // track changes come from the overworld chaining below.
            main_source = gameObject.AddComponent<AudioSource>();
            main_source.outputAudioMixerGroup = master_mixer;
            main_source.loop = false;
            main_source.volume = 0f;
            main_source.clip = clip;
            main_source.Play();
            main_source.DOFade(1f, duracion_fade);
        }


        //si acabamos de llegar al overworld...
        if (ValoresGlobales.instance.current_scene_type == Initializer.type.overworld)
        {
            // Chains the next track so that its 20 s fade-out ends just as this clip finishes: for
            // a 180 s clip the wait is 160 s, counted from the start of the fade-in. The scene
            // type is read once, when the fade-in begins, not when the wait ends.
            yield return new WaitForSeconds(clip.length - duracion_fade);
            PlayMainClip(ElegirMainClipAleatorio());
        }

        
    }


    /// <summary>
    /// Returns a clip rather than playing it; with seven turning clips, consecutive calls never
    /// return the same one.
    /// </summary>
    public AudioClip GetRandomTurningClip(){
        if(previous_turning_clip_id == -1){
            previous_turning_clip_id = UnityEngine.Random.Range(0, turning_line.Length);
        }
        else{
            int indice = UnityEngine.Random.Range(0, turning_line.Length);
            while (indice == previous_turning_clip_id)
            {
                indice = UnityEngine.Random.Range(0, turning_line.Length);
            }
            previous_turning_clip_id = indice;
        }

        return turning_line[previous_turning_clip_id];
    }

    /// <summary>
    /// Picks a main track other than the current one. It copies every other clip into a shorter
    /// array, draws from it, then maps the drawn position back to main_clips: positions below the
    /// current index keep their number, the rest shift up by one. Example: four clips with current
    /// 1 give candidates 0, 2 and 3; drawing position 1 returns clip 2 and stores index 2.
    /// </summary>
    AudioClip ElegirMainClipAleatorio()
    {
        if (main_clips.Length > 1)
        {
            if (current_main_clip_index == -1)
            {
                current_main_clip_index = UnityEngine.Random.Range(0, main_clips.Length);
                return main_clips[current_main_clip_index];
            }
            else
            {
                AudioClip[] new_clips_posibles = new AudioClip[main_clips.Length - 1];
                int i_new_clip = 0;
                for (int i = 0; i < main_clips.Length; i++)
                {
                    if (i != current_main_clip_index)
                    {
                        new_clips_posibles[i_new_clip] = main_clips[i];
                        i_new_clip++;
                    }
                }

                //elijo un nuevo y guardo su id para el siguiente cut
                int indice_elegido = UnityEngine.Random.Range(0, new_clips_posibles.Length);
                current_main_clip_index = indice_elegido < current_main_clip_index ? indice_elegido : indice_elegido + 1;
                return new_clips_posibles[indice_elegido];
            }
        }
        else
        {
            // With a single clip, that clip is returned every time and current_main_clip_index is
            // left unchanged.
            return main_clips[0];
        }
    }

    /// <summary>
    /// Creates the looping source once, then restarts it from silence and fades it in over
    /// duracion_fade. Meanwhile StopOtherLoopsCoroutine fades the main music and both ambiences out
    /// over the same time, so the two cross.
    /// </summary>
    public void PlayCompletedLoop()
    {
        is_playing_completed = true;

        if (!completed_source)
        {
            completed_source = gameObject.AddComponent<AudioSource>();
            completed_source.outputAudioMixerGroup = master_mixer;
            completed_source.loop = true;
            completed_source.clip = completed_level_loop;
        }

        completed_source.volume = 0f;
        completed_source.Play();
        completed_source.DOFade(1f, duracion_fade);

        // necesitamos cortar todos los otros loops de la escena y empezar este
        StartCoroutine("StopOtherLoopsCoroutine");
    }

    IEnumerator StopOtherLoopsCoroutine()
    {
        // One slot per source: main, ambient1, ambient2. Only sources playing at this moment are
        // recorded, and empty slots are skipped in both loops.
        AudioSource[] sources_a_parar = new AudioSource[3];
        if (main_source && main_source.isPlaying)
        {
            sources_a_parar[0] = main_source;
        }

        if (ambient1_source && ambient1_source.isPlaying)
        {
            sources_a_parar[1] = ambient1_source;
        }

        if (ambient2_source && ambient2_source.isPlaying)
        {
            sources_a_parar[2] = ambient2_source;
        }

        for (int i = 0; i < sources_a_parar.Length; i++)
        {
            if(sources_a_parar[i]){
                sources_a_parar[i].DOKill();
                sources_a_parar[i].DOFade(0f, duracion_fade);
            }
        }

        // Stops only after the fade, so the sources end silent instead of cutting off.
        yield return new WaitForSeconds(duracion_fade);

        for (int i = 0; i < sources_a_parar.Length; i++)
        {
            if(sources_a_parar[i]){
                sources_a_parar[i].Stop();
            }
        }

    }

    /// <summary>
    /// Relies on completed_source, which PlayCompletedLoop creates; the flag clears only after the
    /// 20 s fade-out.
    /// </summary>
    public void StopCompletedLoop()
    {
        StartCoroutine("StopCompletedLoopCoroutine");
    }

    IEnumerator StopCompletedLoopCoroutine()
    {
        completed_source.DOFade(0f, duracion_fade);
        yield return new WaitForSeconds(duracion_fade);
        is_playing_completed = false;
        completed_source.Stop();

    }

    /// <summary>
    /// Crossfades between two ambient sources. If ambient1 is playing, it fades out while a new
    /// random clip fades in on ambient2; otherwise ambient2 fades out and ambient1 takes the new
    /// clip. Both fades last duracion_fade and run together, and the completed-level loop, if on,
    /// also starts fading out.
    /// </summary>
    public void CambiarAmbiente()
    {
        if (ambient1_source && ambient1_source.isPlaying)
        {
            if (ambient1_source)
            {
                StartCoroutine("PararAmbiente", ambient1_source);
            }

            if (!ambient2_source)
            {
                ambient2_source = gameObject.AddComponent<AudioSource>();
                ambient2_source.outputAudioMixerGroup = ambiente_mixer;
            }

            StartCoroutine("CambiarAmbienteCoroutine", ambient2_source);
        }
        else
        {
            if (ambient2_source)
            {
                StartCoroutine("PararAmbiente", ambient2_source);
            }

            if (!ambient1_source)
            {
                ambient1_source = gameObject.AddComponent<AudioSource>();
                ambient1_source.outputAudioMixerGroup = ambiente_mixer;
            }

            StartCoroutine("CambiarAmbienteCoroutine", ambient1_source);
        }

        if(is_playing_completed){
            StopCompletedLoop();
        }


    }

    /// <summary>
    /// Does nothing for a source that is not playing; otherwise it fades the source to 0 and stops
    /// it after the fade time.
    /// </summary>
    IEnumerator PararAmbiente(AudioSource ambient_source)
    {
        if (ambient_source.isPlaying)
        {
            ambient_source.DOFade(0f, duracion_fade);
            yield return new WaitForSeconds(duracion_fade);
            ambient_source.Stop();
        }
    }


    /// <summary>
    /// If the target is still playing, as when calls come less than duracion_fade apart, its clip
    /// is faded out and stopped first, so the new ambience only starts 20 s later. A fresh source
    /// is set to loop and starts from volume 0.
    /// </summary>
    IEnumerator CambiarAmbienteCoroutine(AudioSource ambient_source)
    {
        if (ambient_source.isPlaying)
        {
            ambient_source.DOFade(0f, duracion_fade);
            yield return new WaitForSeconds(duracion_fade);
            ambient_source.Stop();
            ambient_source.clip = ambient_clips[UnityEngine.Random.Range(0, ambient_clips.Length)];
            ambient_source.Play();
            ambient_source.DOFade(1f, duracion_fade);
        }
        else
        {
            ambient_source.loop = true;
            ambient_source.volume = 0f;
            ambient_source.clip = ambient_clips[UnityEngine.Random.Range(0, ambient_clips.Length)];
            ambient_source.Play();
            ambient_source.DOFade(1f, duracion_fade);
        }
    }

    /// <summary>
    /// Re-chooses ambience and music for the current scene type, then routes Player-tagged sources
    /// to the limbo group in limbo and back to the master group elsewhere.
    /// </summary>
    public void CheckMixerState()
    {
        CambiarAmbiente();
        CambiarMain();

        if (ValoresGlobales.instance.current_scene_type == Initializer.type.limbo)
        {
            ActivarMixerLimbo();
        }
        else
        {
            DesactivarMixerLimbo();
        }
    }

    void CambiarMain()
    {
        if (ValoresGlobales.instance.current_scene_type == Initializer.type.overworld)
        {
            // paleta_id 1, 2 and 3 pick their own main set, and any other value falls to
            // main_clips_4. current_main_clip_index carries over from the previous set.
            main_clips =
            SelectorColoresBase.instance.paleta_id == 1 ? main_clips_1 :
            SelectorColoresBase.instance.paleta_id == 2 ? main_clips_2 :
            SelectorColoresBase.instance.paleta_id == 3 ? main_clips_3 :
            main_clips_4;

            PlayMainClip(ElegirMainClipAleatorio());
        }
        else if (ValoresGlobales.instance.current_scene_type == Initializer.type.menu)
        {
            PlayMainClip(menu_clip);
        }
        else if (ValoresGlobales.instance.current_scene_type == Initializer.type.limbo)
        {
            // A global_estado[0] of 0 plays the limbo intro clip; any other value only fades the
            // main music out.
            if (ValoresGlobales.instance.global_estado[0] == 0)
            {
                StartCoroutine("StopMainAndStartLimboScene");
            }
            else
            {
                StopMain();
            }
        }
        else
        {
            StopMain();
        }
    }

    public void ModificarVolumenAmbiente(float endValue, float duration)
    {
        // Tweens the exposed parameter param_volume_ambiente on the mixer that owns
        // ambiente_mixer, over duration seconds, instead of fading a single source.
        ambiente_mixer.audioMixer.DOSetFloat("param_volume_ambiente", endValue, duration);
    }

    /// <summary>
    /// Leaves the source playing at volume 0 rather than stopping it, so a later PlayMainClip still
    /// finds main_source and takes its fade-out branch.
    /// </summary>
    public void FadeOutMain(float duracion)
    {
        main_source.DOKill();
        main_source.DOFade(0f, duracion);
    }

    #region LIMBO


    /// <summary>
    /// Cancels the music coroutine and waits 1.5 s. It then hard-stops whatever main_source holds
    /// and plays the limbo back clip once, fading in from 0 over 2 s; DOKill first removes any
    /// running fade that would keep changing the volume.
    /// </summary>
    IEnumerator StopMainAndStartLimboScene()
    {
        AudioClip back = Resources.Load("Audio/Cinematicas/Limbo Inicio/back", typeof(AudioClip)) as AudioClip;

        //paramos el main;
        StopCoroutine("PlayMainClipCoroutine");
        if (!main_source)
        {
            main_source = gameObject.AddComponent<AudioSource>();
            main_source.outputAudioMixerGroup = master_mixer;
            main_source.loop = false;
        }
        yield return new WaitForSeconds(1.5f);
        main_source.DOKill();
        main_source.Stop();
        main_source.volume = 0f;
        main_source.clip = back;
        main_source.Play();

        main_source.DOFade(1f, 2f);
    }

    #endregion LIMBO

    /// <summary>
    /// Fades playing music out over duracion_fade and re-enters itself on completion; the second
    /// pass finds volume 0 and stops the source. A silent source is stopped at once and a stopped
    /// one is left alone. A later DOKill on main_source cancels this tween along with its callback.
    /// </summary>
    void StopMain()
    {
        StopCoroutine("PlayMainClipCoroutine");

        if (main_source && main_source.isPlaying)
        {
            if (main_source.volume > 0f)
            {
                main_source.DOFade(0f, duracion_fade).OnComplete(StopMain);
            }
            else
            {
                main_source.Stop();
            }
        }


    }


    public void AddMixer(AudioSource source)
    {
        source.outputAudioMixerGroup = limbo_mixer;
    }

    /// <summary>
    /// Clearing the group sends the source straight to the listener with no mixer processing.
    /// </summary>
    public void RemoveMixer(AudioSource source)
    {
        source.outputAudioMixerGroup = null;
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, so sources created or enabled afterwards keep
    /// their own group; with_mixer records the current routing.
    /// </summary>
    public void ActivarMixerLimbo()
    {
        with_mixer = true;
        // esto se ejecuta en la transicion de entrada al limbo
        foreach (AudioSource source in FindObjectsOfType<AudioSource>())
        {
            if (source.tag == "Player")
            {
                source.outputAudioMixerGroup = limbo_mixer;
            }
        }
    }

    /// <summary>
    /// Sends Player-tagged sources to the master group, not back to whatever group they had before
    /// ActivarMixerLimbo.
    /// </summary>
    public void DesactivarMixerLimbo()
    {
        with_mixer = false;

        foreach (AudioSource source in FindObjectsOfType<AudioSource>())
        {
            if (source.tag == "Player")
            {
                source.outputAudioMixerGroup = master_mixer;
            }
        }
    }
}
