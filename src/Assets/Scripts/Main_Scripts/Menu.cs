/*
 * Runs the title menu. A single alpha value is the menu's fade state. DOTween tweens tagged with
 * this component change it, and Update copies it onto the full-screen overlay image every frame.
 * Panel switches are chained: hiding one CanvasGroup fades it out, and its OnComplete shows the
 * next one. The shared confirmation buttons act according to current_state. Starting play deletes
 * data when asked, tints and fades the overlay, fades the music and then loads a scene chosen from
 * the saved level.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of every panel fade in and out.
    /// </summary>
    float duracion_fade = .25f;

    /// <summary>
    /// Shows which dialog is open. BotonPositivo and BotonNegativo switch on it because the
    /// new-game and quit dialogs share one confirmation group. In on_menu neither switch has a
    /// case.
    /// </summary>
    enum state
    {
        on_menu,
        on_new_game,
        on_quit,
        on_options,
        on_credits,
    }

    AudioSource _source; AudioClip submit_play, submit_option;
    public Transform otra_camara;

    state current_state = state.on_menu;

    Image fondo_opaco;
    /// <summary>
    /// Opacity of fondo_opaco. Awake applies the serialized value, then sets it to 1, so from the
    /// first Update the overlay is fully opaque until Start tweens it down.
    /// </summary>
    [SerializeField]
    float alpha = 0;
    public RectTransform creditos_scroll;
    public CanvasGroup grupo_menu, grupo_opciones, grupo_creditos, grupo_confirmar;
    public GameObject musica;
    public GameObject nueva_partida_boton;

    public GameObject ultimo_button, default_confirmacion_button, default_creditos_button, default_opciones_button;
    public Text comenzar_option, confirmacion_text;

    bool primera_partida;

    bool user_input_on;
    bool debe_soltar_arriba, debe_soltar_abajo;
    int max_option_index;
    int current_option_index;
    float amplitude;
    public GameObject event_system_local;

    private void Awake()
    {
        if (GameObject.Find("Interface"))
        {
            Destroy(GameObject.Find("Interface"));
        }
        event_system_local.SetActive(true);

        // Requires an object named fondo_opaco with an Image in the scene, or Awake throws.
        fondo_opaco = GameObject.Find("fondo_opaco").GetComponent<Image>();
        fondo_opaco.color = new Color(fondo_opaco.color.r, fondo_opaco.color.g, fondo_opaco.color.b, alpha);
        alpha = 1;

        _source = gameObject.AddComponent<AudioSource>();
        // Requires AudioController.instance to already exist when this Awake runs.
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;

        submit_play = Resources.Load("Audio/Menu/Buttons/Click/start", typeof(AudioClip)) as AudioClip;
        submit_option = Resources.Load("Audio/Menu/Buttons/Click/normal", typeof(AudioClip)) as AudioClip;
    }

    IEnumerator Start()
    {
        Camera.main.transform.rotation = Quaternion.identity;
        Camera.main.backgroundColor = new Color(.9f, .9f, .9f, 1);

        // Saved progress exists when the level is past 1, or is level 1 with flag 0 of
        // global_estado set. For example, level 1 with flag 0 gives NEW GAME and hides the
        // separate new-game button, so the delete-data confirmation is only reachable when there
        // is something to delete.
        if (ValoresGlobales.instance.last_saved_level > 1 || (ValoresGlobales.instance.last_saved_level == 1 && ValoresGlobales.instance.global_estado[0] == 1))
        {
            nueva_partida_boton.SetActive(true);
            primera_partida = false;
            comenzar_option.text = "CONTINUE";
        }
        else
        {
            nueva_partida_boton.SetActive(false);
            primera_partida = true;
            comenzar_option.text = "NEW GAME";
        }

        yield return new WaitForSeconds(1);

        // Kill(this) removes any earlier tween targeting this component, so two tweens never fight
        // over alpha. This one takes the overlay from 1 to 0 over 2.5 s.
        DOTween.Kill(this);
        DOTween.To(() => alpha, x => alpha = x, 0, 2.5f).SetTarget(this);

        // This wait ends 2.5 s after the overlay fade, and only then are the buttons revealed.
        yield return new WaitForSeconds(5);


        // Each child of the object named Menu must have a Button and a Text on its first child.
        // The texts fade in 0.15 s apart; five buttons take 0.75 s before any of them becomes
        // interactable.
        for (int i = 0; i < GameObject.Find("Menu").transform.childCount; i++)
        {
            GameObject.Find("Menu").transform.GetChild(i).GetChild(0).GetComponent<Text>().DOFade(1, 1);
            yield return new WaitForSeconds(.15f);
        }

        for (int i = 0; i < GameObject.Find("Menu").transform.childCount; i++)
        {
            GameObject.Find("Menu").transform.GetChild(i).GetComponent<Button>().interactable = true;

        }
        FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
    }

    private void Update()
    {
        // Runs every frame, so tweening alpha is enough to change the overlay.
        fondo_opaco.color = new Color(fondo_opaco.color.r, fondo_opaco.color.g, fondo_opaco.color.b, alpha);
    }

    /// <summary>
    /// Called as the OnComplete of the main menu fade. ButtonSound is turned off while the default
    /// button is selected from code and turned back on afterwards.
    /// </summary>
    public void MostrarNewGame()
    {
        current_state = state.on_new_game;

        string pregunta = "Do you want to delete previous saved data and start a new game?";
        confirmacion_text.text = pregunta;
        grupo_confirmar.interactable = true;
        grupo_confirmar.DOFade(1, duracion_fade);
        default_confirmacion_button.GetComponent<ButtonSound>().enabled = false;
        EventSystem.current.SetSelectedGameObject(default_confirmacion_button);
        default_confirmacion_button.GetComponent<ButtonSound>().enabled = true;
    }

    public void MostrarQuit()
    {
        current_state = state.on_quit;

        string pregunta = "Do you want to quit?";
        confirmacion_text.text = pregunta;
        grupo_confirmar.interactable = true;
        grupo_confirmar.DOFade(1, duracion_fade);
        default_confirmacion_button.GetComponent<ButtonSound>().enabled = false;
        EventSystem.current.SetSelectedGameObject(default_confirmacion_button);
        default_confirmacion_button.GetComponent<ButtonSound>().enabled = true;
    }

    /// <summary>
    /// With to_menu set, the main menu returns after the fade. BotonPositivo uses the default when
    /// starting a new game, because a scene change follows instead.
    /// </summary>
    public void OcultarConfirmacion(bool to_menu = false)
    {
        grupo_confirmar.interactable = false;
        if (to_menu)
        {
            grupo_confirmar.DOFade(0, duracion_fade).
                OnComplete(MostrarMenu);
        }
        else
        {
            grupo_confirmar.DOFade(0, duracion_fade);
        }

    }

    /// <summary>
    /// Credits and on_menu have no case here. Quit plays no sound, since the application closes.
    /// </summary>
    public void BotonPositivo()
    {
        switch (current_state)
        {
            case state.on_new_game:
                _source.PlayOneShot(submit_play, .25f);
                OcultarConfirmacion();
                CargarProximoNivel(true);
                break;
            case state.on_quit:
                Application.Quit();
                break;
            case state.on_options:
                _source.PlayOneShot(submit_option, .25f);
                AplicarOpciones();
                break;
        }
    }

    public void BotonNegativo()
    {


        // The click sound plays before the switch, so it sounds in every state, including on_menu.
        _source.PlayOneShot(submit_option, .25f);
        switch (current_state)
        {
            case state.on_new_game:
                OcultarConfirmacion(true);
                break;
            case state.on_quit:
                OcultarConfirmacion(true);
                break;
            case state.on_options:
                OcultarOpciones();
                break;
            case state.on_credits:
                OcultarCreditos();
                break;
        }
    }

    public void MostrarMenu()
    {
        grupo_menu.interactable = true;
        grupo_menu.DOFade(1, duracion_fade);
        ultimo_button.GetComponent<ButtonSound>().enabled = false;
        EventSystem.current.SetSelectedGameObject(ultimo_button);
        ultimo_button.GetComponent<ButtonSound>().enabled = true;
    }

    /// <summary>
    /// Stores the current selection so MostrarMenu can reselect it on return. The destino values
    /// map as follows: 0 plays while keeping data, 1 opens the new-game confirmation, 2 options, 3
    /// credits and 4 quit. Other values only disable the menu.
    /// </summary>
    public void OcultarMenu(int destino)
    {
        ultimo_button = EventSystem.current.currentSelectedGameObject;

        grupo_menu.interactable = false;

        switch (destino)
        {
            case 0:
                _source.PlayOneShot(submit_play, .25f);
                grupo_menu.DOFade(0, duracion_fade);
                CargarProximoNivel(false);
                break;
            case 1:
                _source.PlayOneShot(submit_option, .25f);
                grupo_menu.DOFade(0, duracion_fade).
                    OnComplete(MostrarNewGame);
                break;
            case 2:
                _source.PlayOneShot(submit_option, .25f);
                grupo_menu.DOFade(0, duracion_fade).
                    OnComplete(MostrarOpciones);
                break;
            case 3:
                _source.PlayOneShot(submit_option, .25f);
                grupo_menu.DOFade(0, duracion_fade).
                    OnComplete(MostrarCreditos);
                break;
            case 4:
                _source.PlayOneShot(submit_option, .25f);
                grupo_menu.DOFade(0, duracion_fade).
                    OnComplete(MostrarQuit);
                break;
        }
    }

    public void MostrarCreditos()
    {
        RestartCreditos();
        current_state = state.on_credits;
        grupo_creditos.interactable = true;
        grupo_creditos.DOFade(1, duracion_fade);
        default_creditos_button.GetComponent<ButtonSound>().enabled = false;
        EventSystem.current.SetSelectedGameObject(default_creditos_button);
        default_creditos_button.GetComponent<ButtonSound>().enabled = true;
    }

    /// <summary>
    /// Jumps the scroll to -2300 and moves it linearly to 2300 over 30 s, about 153 units per
    /// second, then calls itself again to loop. DOKill first keeps repeated calls from stacking
    /// tweens.
    /// </summary>
    private void RestartCreditos()
    {
        creditos_scroll.DOKill();

        creditos_scroll.localPosition = new Vector2(0, -2300);
        creditos_scroll.DOLocalMoveY(2300, 30).SetEase(Ease.Linear).OnComplete(RestartCreditos);
    }

    public void OcultarCreditos()
    {
        // Killing the tween breaks the self-restarting loop before the panel fades out.
        creditos_scroll.DOKill();
        creditos_scroll.localPosition = new Vector2(0, -2300);

        grupo_creditos.interactable = false;
        grupo_creditos.DOFade(0, duracion_fade).OnComplete(MostrarMenu);
    }

    public void AplicarOpciones()
    {
        // Only the positive button saves the configuration; OcultarOpciones closes the panel
        // without saving.
        ValoresGlobales.instance.GuardarConfiguracionActual();
        grupo_opciones.interactable = false;
        grupo_opciones.DOFade(0, duracion_fade).OnComplete(MostrarMenu);
    }

    public void MostrarOpciones()
    {
        current_state = state.on_options;
        grupo_opciones.interactable = true;
        grupo_opciones.DOFade(1, duracion_fade);
        default_opciones_button.GetComponent<ButtonSound>().enabled = false;
        EventSystem.current.SetSelectedGameObject(default_opciones_button);
        default_opciones_button.GetComponent<ButtonSound>().enabled = true;
    }

    public void OcultarOpciones()
    {
        grupo_opciones.interactable = false;
        grupo_opciones.DOFade(0, duracion_fade).OnComplete(MostrarMenu);
    }

    public void CargarProximoNivel(bool desde_principio)
    {
        if (desde_principio)
        {
            // The deletion must happen before ChangeStateCoroutine reads last_saved_level, so the
            // new game takes the level-0 branch only if DeleteData resets it.
            ValoresGlobales.instance.DeleteData(true);
        }

        // The camera rises 25 units over 5 s, but the scene loads after 3 s, so the move is cut
        // off partway.
        otra_camara.DOMoveY(25, 5);
        // Started by name, so renaming the coroutine breaks this call without a compile error.
        StartCoroutine("ChangeStateCoroutine");
    }

    /// <summary>
    /// Picks the next scene type and the fade colour, then fades the overlay in over 3 s. Level 0
    /// gives limbo with black. Level 1 gives limbo, white if flag 0 of global_estado is set and
    /// black otherwise. Any higher level, for example 3, gives overworld with white.
    /// </summary>
    IEnumerator ChangeStateCoroutine()
    {
        float duracion_camara_move = 3f;

        if (ValoresGlobales.instance.last_saved_level > 0)
        {
            if (ValoresGlobales.instance.last_saved_level == 1)
            {
                ValoresGlobales.instance.current_scene_type = Initializer.type.limbo;

                // The length check keeps an empty global_estado from throwing; such a state is
                // treated like an unset flag.
                if (ValoresGlobales.instance.global_estado.Length > 0 && ValoresGlobales.instance.global_estado[0] == 1)
                {
                    fondo_opaco.color = new Color(1, 1, 1, 0);
                    DOTween.Kill(this);
                    DOTween.To(() => alpha, x => alpha = x, 1, duracion_camara_move).SetTarget(this);
                }
                else
                {
                    fondo_opaco.color = new Color(0, 0, 0, 0);
                    DOTween.Kill(this);
                    DOTween.To(() => alpha, x => alpha = x, 1, duracion_camara_move).SetTarget(this);
                }
            }
            else
            {
                ValoresGlobales.instance.current_scene_type = Initializer.type.overworld;
                fondo_opaco.color = new Color(1, 1, 1, 0);
                DOTween.Kill(this);
                DOTween.To(() => alpha, x => alpha = x, 1, duracion_camara_move).SetTarget(this);
            }
        }

        else
        {
            ValoresGlobales.instance.current_scene_type = Initializer.type.limbo;
            fondo_opaco.color = new Color(0, 0, 0, 0);
            DOTween.Kill(this);
            DOTween.To(() => alpha, x => alpha = x, 1, duracion_camara_move).SetTarget(this);
        }
        
        // The music fades over the same 3 s as the overlay, so both finish as the scene loads.
        AudioController.instance.FadeOutMain(duracion_camara_move);
        
        yield return new WaitForSeconds(duracion_camara_move);

        LoadNextLevel();
    }

    void LoadNextLevel()
    {
        // Turns off this scene's event system before the next scene loads.
        event_system_local.SetActive(false);

        if (ValoresGlobales.instance)
        {
            ValoresGlobales.instance.coming_from_menu = true;
            // last_saved_level is used directly as the build index. With no save, the scene after
            // the menu in build order loads.
            if (ValoresGlobales.instance.last_saved_level > 0)
            {
                SceneManager.LoadScene(ValoresGlobales.instance.last_saved_level);
            }
            else
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            }

        }
        else
        {
            Debug.LogError("No hay un ValoresGlobales en la escena");
        }

    }

}
