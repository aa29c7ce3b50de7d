/*
 * Drives a trigger that the player pushes along a jittered path to its parent door, and which then
 * plays the door-opening sequence. Start builds the waypoint list from the trigger's spawn point
 * to the door, unless the saved state for this door id already marks it as used, in which case the
 * object is disabled. While the player overlaps it, Update accelerates it toward the next
 * waypoint; otherwise it drifts slowly. Reaching the last waypoint sets usado and starts
 * AbrirPuerta, which records the state, freezes the player, animates the trigger and camera, and
 * calls the door's Abrir.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PuertaTrigger : EtherealObject
{
    //La puerta a la que está asociado el trigger
    private ControlZona _control;

    /// <summary>
    /// Random phase in [0.1, 5) seconds added to Time.time, so that several triggers don't float in
    /// sync.
    /// </summary>
    private float _offset;
    
    private SpriteRenderer back_child;
    private SpriteRenderer front_child;
    //El objeto con referencia a los hijos que se van a manipular en la animación
    private Transform objeto_dinamico;
    private TrailRenderer trail_child;
    //Posiciones en las que se ubican los triggers, de forma secuencial
    private Vector3[] posiciones;
    /// <summary>
    /// Door component on the parent; its id_puerta indexes the saved trigger state, and its
    /// position is the last waypoint.
    /// </summary>
    private PuertaGlobal puerta;

    /// <summary>
    /// Optional wave prefab; when it is unassigned, the wave effects on touch and on opening are
    /// skipped.
    /// </summary>
    public GameObject onda;

    private AudioSource _source;
    private AudioClip[] trigger_clips;
    private AudioClip personaje_enter_clip;

    /// <summary>
    /// Cooldown in seconds, counted in Update, before another touch can replay the touch feedback.
    /// </summary>
    private float time_between_shakes = 2f;
    private float amplitud = .5f;
    private float frecuencia = 2f;
    private float aceleracion = 2f;
    /// <summary>
    /// Speeds in units per second: current_velocidad eases toward the maximum while touched and
    /// toward the minimum while not.
    /// </summary>
    private float velocidad_maxima = 8f;
    private float velocidad_minima = 2f;
    /// <summary>
    /// Rate at which the smoothed direction catches up with the real direction to the waypoint.
    /// </summary>
    private float velocidad_de_recuperacion = 1.5f;

    private bool can_shake;
    private float current_time_to_shake;

    /// <summary>
    /// Each is -1 or 1, picked in Start, and flips the vertical or horizontal component of the
    /// floating orbit.
    /// </summary>
    private int signo_a;
    private int signo_b;

    /// <summary>
    /// Set when the final waypoint is reached; it stops all movement in Update and blocks the touch
    /// feedback.
    /// </summary>
    private bool usado;

    /// <summary>
    /// True while a collider tagged Player overlaps; it switches Update between pushing and
    /// drifting.
    /// </summary>
    private bool on_trigger;

    //Dependiendo del índice de la posición actual, el trigger de la puerta hará distintas cosas. 
    private int indice_actual = 0;

    /// <summary>
    /// Smoothed speed and direction; the direction is only used normalized, so its length only
    /// affects how quickly it turns.
    /// </summary>
    private float current_velocidad;
    private Vector3 current_direction;

    protected override void Start()
    {
        can_shake = true;

        signo_a = Random.Range(0, 2) == 0 ? -1 : 1;
        signo_b = Random.Range(0, 2) == 0 ? 1 : -1;

        _offset = Random.Range(.1f, 5f);

        // Both the door and the zone controller are read from the direct parent, so the trigger
        // must be placed as its child.
        puerta = transform.parent.GetComponent<PuertaGlobal>();
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        _control = transform.parent.GetComponent<ControlZona>();

        // Child order matters: child 0 holds the visuals, and inside it the front sprite, back
        // sprite and trail are children 0, 1 and 2.
        objeto_dinamico = transform.GetChild(0);

        front_child = objeto_dinamico.GetChild(0).GetComponent<SpriteRenderer>();
        back_child = objeto_dinamico.GetChild(1).GetComponent<SpriteRenderer>();
        trail_child = objeto_dinamico.GetChild(2).GetComponent<TrailRenderer>();

        // Outside overworld scenes posiciones stays null, so Update never moves the trigger.
        if (ValoresGlobales.instance.current_scene_type == Initializer.type.overworld)
        {
            //Si está abierta no querrás que se actualicen las posiciones
            if (ValoresGlobales.instance.triggers_estado[puerta.id_puerta] == 1)
            {
                //Se lo cargo
                gameObject.SetActive(false);
            }
            else
            {
                //Obtenemos el offset
                Vector2 diferencia = (Vector2)puerta.transform.position - (Vector2)transform.position;

                //En las mismas posiciones que marcamos
                int numeroPartes = 1 + Mathf.CeilToInt(diferencia.magnitude * 1f / 8f);

                // One segment per started 8 units, plus one; e.g. a distance of 20 gives 1 +
                // ceil(2.5) = 4 waypoints, and any distance up to 8 gives 2.
                posiciones = new Vector3[numeroPartes];

                //Teniendo en cuenta la cantidad de partes, calculamos las posiciones
                float stepX = diferencia.x / numeroPartes;
                float stepY = diferencia.y / numeroPartes;

                //El movimiento tiene que hacerse con un poco de azar para que parezca orgánico
                for (int i = 0; i < (numeroPartes - 1); i++)
                {
                    // Waypoint i lies between 0.5 and 1 times i steps from the start, so index 0
                    // is the spawn point itself; e.g. with stepX 5, waypoint 2 gets an x offset
                    // between 5 and 10.
                    float x = i * Random.Range(stepX * .5f, stepX);
                    float y = i * Random.Range(stepY * .5f, stepY);
                    posiciones[i] = transform.position + new Vector3(x, y);
                    // Keeps the trigger's own depth, so moving between waypoints never changes z.
                    posiciones[i].z = transform.position.z;
                }

                //La última posición siempre termina sobre la puerta
                posiciones[numeroPartes - 1] = new Vector3(puerta.transform.position.x, puerta.transform.position.y, transform.position.z);
            }
        }

        trigger_clips = AudioController.instance.trigger_touch;
        personaje_enter_clip = AudioController.instance.trigger_en_puerta;

        base.Start();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag=="Player")
        {
            on_trigger = true;
            
            //Solo puede interactuar si no está usado
            if(!usado)
            {
                // can_shake is the cooldown gate: feedback plays at most once per
                // time_between_shakes while the pushing continues.
                if(can_shake)
                {
                    can_shake = false;

                    // Snaps to 0.75 and then shrinks to 0.25 over one second as a pulse; DOKill
                    // comes first so that a pulse in progress doesn't fight the new one.
                    front_child.transform.localScale = new Vector3(1,1,1)*.75f;

                    front_child.transform.DOKill();
                    front_child.transform.DOScale(.25f,1f).SetEase(Ease.OutQuart);


                    trail_child.DOKill();
                    // Widens the trail to 0.65 over one second; the trail's earlier tweens are
                    // killed first for the same reason.
                    DOTween.To(()=>trail_child.widthMultiplier,x=>trail_child.widthMultiplier = x,0.65f,1f);

                    _source.PlayOneShot(trigger_clips[Random.Range(0,trigger_clips.Length)]);

                    if(onda)
                    {
                        // The wave spawns one unit further along z than the visuals, rotated 45
                        // degrees, and grows from scale 0.5 to 4.5 over one second.
                        GameObject temp = Instantiate(onda,objeto_dinamico.position + Vector3.forward,Quaternion.Euler(0,0,45));
                        temp.GetComponent<OndaController>().EjecutarOnda(objeto_dinamico.position + Vector3.forward,Vector3.one*.5f,Vector3.one*4.5f,1f,Color.white);
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            on_trigger = false;
        }
    }

    void Update()
    {
        // Nothing moves until Start has built the waypoints, and nothing moves after usado is set.
        if (!usado && posiciones != null && posiciones.Length>0)
        {
            //Hace efecto de estar flotando, mediante oscilaciones en determinadas direcciones
            if (!can_shake)
            {
                // The cooldown only advances here, so it stops counting once the trigger is used.
                current_time_to_shake += Time.deltaTime;
                if (current_time_to_shake >= time_between_shakes)
                {
                    current_time_to_shake = 0;
                    can_shake = true;
                }
            }

            //Oscilaciones a lo largo del eje normal - razonables para que el cambio no sea muy notable
            objeto_dinamico.position = transform.position + signo_a * transform.up * Mathf.Sin(frecuencia * (Time.time+_offset)) * amplitud + signo_b * transform.right * Mathf.Cos(frecuencia * (Time.time + _offset)) * amplitud;

            if (on_trigger)
            {
                // Lerp with a time-scaled factor approaches velocidad_maxima exponentially, not at
                // a constant acceleration.
                current_velocidad = Mathf.Lerp(current_velocidad, velocidad_maxima, Time.deltaTime * aceleracion);
                Vector3 direccion = posiciones[indice_actual] - transform.position;

                //Genera movimiento sutil al cambiar en la dirección
                current_direction = Vector3.Lerp(current_direction, direccion, Time.deltaTime * velocidad_de_recuperacion);

                // Within 0.5 units a waypoint counts as reached, and the index advances without
                // moving this frame.
                if (direccion.magnitude > .5f)
                {
                    if (current_direction.magnitude != 0)
                    {
                        // Normalizes the smoothed direction so that speed alone sets the distance
                        // per frame; the zero check avoids a division by zero while the direction
                        // is still zero.
                        transform.position += (current_direction / current_direction.magnitude) * current_velocidad * Time.deltaTime;
                    }
                }
                else
                {
                    indice_actual++;

                    // Only the final waypoint, at the door, completes the trigger; reparenting
                    // under the door's _puerta lets AbrirPuerta tween it to that object's local
                    // origin.
                    if (indice_actual == posiciones.Length)
                    {
                        usado = true;

                        transform.parent = puerta._puerta;

                        StartCoroutine("AbrirPuerta");
                    }
                }
            }
            else
            {
                // Without the player, the trigger keeps heading to the current waypoint at a speed
                // easing down to velocidad_minima, so it never goes back to earlier waypoints.
                Vector3 direccion = posiciones[indice_actual] - transform.position;
                current_direction = Vector3.Lerp(current_direction, direccion, Time.deltaTime * velocidad_de_recuperacion);
                if (direccion.magnitude > .5f)
                {
                    current_velocidad = Mathf.Lerp(current_velocidad, velocidad_minima, Time.deltaTime * aceleracion);

                    //Mover hasta posición inicial (mediante el vector que acumula las se arrastra)
                    if (current_direction.magnitude != 0)
                    {
                        transform.position += (current_direction / current_direction.magnitude) * current_velocidad * Time.deltaTime;
                    }
                }
                else
                {
                    // Near the waypoint the stored speed decays by about 10 percent per second, so
                    // the next push starts from a lower speed.
                    current_velocidad -= current_velocidad * .1f * Time.deltaTime;
                }
            }
        }
    }

    IEnumerator AbrirPuerta()
    {
        // Saving 1 under this door id makes Start disable the trigger the next time an overworld
        // scene loads it.
        if (ValoresGlobales.instance)
        {
            ValoresGlobales.instance.triggers_estado[puerta.id_puerta] = 1;
        }

        objeto_dinamico.DOLocalMove(Vector3.zero, .5f);
        // The trigger moves to the door's inner origin, 0.1 units back on z, while the visuals
        // recenter on it.
        transform.DOLocalMove(Vector3.zero - Vector3.forward * .1f, .5f);

        trail_child.DOKill();

        // Trail length and width fade to zero in a quarter second.
        DOTween.To(()=>trail_child.time, x=>trail_child.time = x,0f,0.25f);
        DOTween.To(()=>trail_child.widthMultiplier,x=>trail_child.widthMultiplier = x,0f,0.25f);

        // Player control is removed here and only restored at the end of the coroutine, after
        // every step in between.
        Personaje.instance.NoPuedeMoverse();
        CameraController.instance.ChangeTarget(puerta.transform);

        Vector3 posicion_personaje = Personaje.instance.transform.position;
        Vector3 posicion_puerta = transform.position;

        // Pushes the player back if they are within 2.5 units along their movement axis and within
        // 1 unit across it, measured from the trigger; they are moved to 2.5 units from the door
        // on their own side.
        float distancia_maxima = 2.5f;

        if(Personaje.instance.tipo_actual==Personaje.tipo_movimiento.horizontal)
        {
            if (Mathf.Abs(posicion_personaje.y - posicion_puerta.y) < 1)
            {
                float diferencia = Mathf.Abs(posicion_personaje.x - posicion_puerta.x);
                if (diferencia < distancia_maxima)
                {
                    // Closer players move over a longer time: distance 0 gives 1 second, 1.25
                    // gives 0.75, and the limit of 2.5 gives 0.5.
                    float new_duration = 1f - (diferencia / distancia_maxima) * .5f;
                    if (Personaje.instance.transform.position.x <= puerta.transform.position.x)
                    {
                        Personaje.instance.transform.DOMoveX(puerta.transform.position.x - distancia_maxima, new_duration).SetEase(Ease.InQuint);
                    }
                    else
                    {
                        Personaje.instance.transform.DOMoveX(puerta.transform.position.x + distancia_maxima, new_duration).SetEase(Ease.InQuint);
                    }
                }
            }
        }
        else
        {
            // The same push, along y, when the player moves vertically.
            if (Mathf.Abs(posicion_personaje.x-posicion_puerta.x) < 1)
            {
                float diferencia = Mathf.Abs(posicion_personaje.y - posicion_puerta.y);
                if (diferencia < distancia_maxima)
                {
                    float new_duration = 1f - (diferencia / distancia_maxima) * .5f;
                    if (Personaje.instance.transform.position.y <= puerta.transform.position.y)
                    {
                        Personaje.instance.transform.DOMoveY(puerta.transform.position.y - distancia_maxima, new_duration).SetEase(Ease.InQuint);
                    }
                    else
                    {
                        Personaje.instance.transform.DOMoveY(puerta.transform.position.y + distancia_maxima, new_duration).SetEase(Ease.InQuint);
                    }
                }
            }
        }

        yield return new WaitForSeconds(0.5f);

        // The back sprite vanishes while the front sprite and the whole visual grow with
        // overshoot, and the camera zooms to size 16.
        back_child.transform.DOScale(Vector3.zero, .25f);
        front_child.transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack);
        objeto_dinamico.DOScale(new Vector3(1, 1, 1) * 3, .5f).SetEase(Ease.OutBack);

        Controlador.instance.main_camera.DOOrthoSize(16f, .5f);

        yield return new WaitForSeconds(.5f);

        //Una onda para marcar la apertura de la puerta
        if (onda)
        {
            _source.PlayOneShot(personaje_enter_clip);

            GameObject temp = Instantiate(onda, objeto_dinamico.position - Vector3.forward, Quaternion.Euler(0, 0, 45));
            temp.GetComponent<OndaController>().EjecutarOnda(objeto_dinamico.position - Vector3.forward, objeto_dinamico.localScale, objeto_dinamico.localScale * 4f, 2f, Color.white);
        }

        // The door opens after the wave, one second after the coroutine started.
        puerta.Abrir();

        objeto_dinamico.DOScale(new Vector3(0,0,0), 1f);

        // The visual shrinks away over one second while the camera widens to size 18; control and
        // the camera target come back after that wait.
        Controlador.instance.main_camera.DOOrthoSize(18f, 1f);

        yield return new WaitForSeconds(1f);

        trail_child.gameObject.SetActive(false);

        Personaje.instance.PuedeMoverse();
        CameraController.instance.ChangeTarget(Personaje.instance.transform);
    }
}
