/*
 * Runs a pause menu that opens on Submit while the character can move, and closes on Action. While
 * it is open, the vertical axis moves a wrapping selection across three options, each marked by an
 * underline whose fill amount tweens in or out. Option 0 resumes play, option 1 reloads the active
 * scene, and option 2 loads the main scene, first deleting data in demo mode. MostrarMenu and
 * OcultarMenu toggle the character's movement, the tutorial and Controlador's pause flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class InterfaceMenu : MonoBehaviour
{
    public int option_index;
    /// <summary>
    /// Menu texts, faded in and out together; underlines must have at least max_option + 1 entries
    /// because it is indexed by option_index.
    /// </summary>
    public Text[] opciones;
    public Image back;
    public Image[] underlines;

    private bool mostrando_menu;
    /// <summary>
    /// Edge-trigger latches: once a direction moves the selection, it must drop back inside the 0.5
    /// threshold before it can move again, so holding up steps only once.
    /// </summary>
    private bool debe_soltar_arriba;
    private bool debe_soltar_abajo;
    public Tutorial tutorial;
    private bool showing_tutorial;

    /// <summary>
    /// Highest option index; the selection wraps between 0 and this value.
    /// </summary>
    private int max_option = 2;

    // Start is called before the first frame update
    void Start()
    {
        // The tutorial is optional; when none exists, tutorial stays whatever was assigned and is
        // null-checked before use.
        if(FindObjectOfType<Tutorial>()) {
            tutorial = FindObjectOfType<Tutorial>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!mostrando_menu) {
            if(Personaje.instance.puede_moverse) {
                if (Input.GetButtonDown("Submit")) {
                    mostrando_menu = true;
                    MostrarMenu();
                }
            }
        }
        else {
            bool up = Input.GetAxis("Vertical") > 0.5f;
            bool down = Input.GetAxis("Vertical") < -0.5f;
            if (!debe_soltar_arriba && up) {
                underlines[option_index].DOKill();
                underlines[option_index].DOFillAmount(0, 0.25f);
                debe_soltar_arriba = true;
                // Wraps upward, for example 0 becomes -1 and is set to max_option, 2.
                option_index--;
                if (option_index < 0) {
                    option_index = max_option;
                }
                underlines[option_index].DOKill();
                underlines[option_index].DOFillAmount(1, 0.25f);
            }
            else if (!debe_soltar_abajo && down) {
                underlines[option_index].DOKill();
                underlines[option_index].DOFillAmount(0, 0.25f);
                debe_soltar_abajo = true;

                option_index++;
                // Wraps downward, for example 2 becomes 3 and is reset to 0.
                if (option_index > max_option) {
                    option_index = 0;
                }
                underlines[option_index].DOKill();
                underlines[option_index].DOFillAmount(1, 0.25f);
            }

            // Latches clear only after the axis returns past the threshold, checked every frame
            // after the move test.
            if (!up) {
                debe_soltar_arriba = false;
            }
            if (!down) {
                debe_soltar_abajo = false;
            }
            if (Input.GetButtonDown("Action")) {
                if (option_index == 0) {
                    mostrando_menu = false;
                    OcultarMenu();
                }
                else if (option_index == 1) {
                    mostrando_menu = false;
                    OcultarMenu();
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                }
                else if (option_index == 2) {
                    if (ValoresGlobales.instance.is_demo) {
                        ValoresGlobales.instance.DeleteData(true);
                    }
                    SceneManager.LoadScene("Niveles/0 - Main");
                }
            }
        }
    }

    /// <summary>
    /// Colours are set with alpha 0 so that the DOFade calls below fade the menu in from invisible.
    /// Limbo scenes use white text on a black back, and other scenes the reverse. Underlines keep
    /// alpha 1 because they appear through fill amount instead of fading.
    /// </summary>
    private void MostrarMenu() {
        if (ValoresGlobales.instance.current_scene_type == Initializer.type.limbo) {
            back.color = new Color(0, 0, 0, 0);
            foreach (Text text in opciones) {
                text.color = new Color(1, 1, 1, 0);
            }
            foreach (Image _underline in underlines) {
                _underline.color = new Color(1, 1, 1, 1);
            }
        }
        else {
            back.color = new Color(1, 1, 1, 0);
            foreach (Text text in opciones) {
                text.color = new Color(0, 0, 0, 0);
            }
            foreach (Image _underline in underlines) {
                _underline.color = new Color(0, 0, 0, 1);
            }
        }
        // A QuitPause still pending from a recent close would otherwise clear on_pause while the
        // reopened menu is showing.
        CancelInvoke("QuitPause");
        // The tutorial is hidden only when its saved state is 0 and it is visible, and the flag
        // remembers to show it again on close.
        if (tutorial && (ValoresGlobales.instance.tutoriales_estado[tutorial.tuto_index] == 0) && tutorial.is_showing) {
            showing_tutorial = true;
            tutorial.HideTutorial();
        }

        Personaje.instance.NoPuedeMoverse();

        // Every opening starts on option 0, and only that underline fills, over 1 second.
        option_index = 0;
        foreach (Text text in opciones) {
            text.DOKill();
            text.DOFade(1, 0.5f);
        }
        back.DOKill();
        back.DOFade(1, 0.5f);
        underlines[option_index].DOKill();
        underlines[option_index].DOFillAmount(1, 1);

        Controlador.instance.on_pause = true;
    }

    private void OcultarMenu() {
        if (tutorial && showing_tutorial) {
            showing_tutorial = false;
            tutorial.ShowTutorial();
        }
        Personaje.instance.PuedeMoverse();
        foreach (Text text in opciones) {
            text.DOKill();
            text.DOFade(0, 0.5f);
        }
        back.DOKill();
        back.DOFade(0, 0.5f);
        underlines[option_index].DOKill();
        underlines[option_index].DOFillAmount(0, 0.25f);

        // The pause flag stays set for the 0.5 s fade-out before QuitPause clears it.
        Invoke("QuitPause", 0.5f);
    }

    private void QuitPause() {
        Controlador.instance.on_pause = false;
    }
}
