/*
 * Runs the in-game pause menu as one persistent instance. Pressing Cancel while the character can
 * move freezes the character and fades the menu in. From the menu, the restart confirmation, quit
 * confirmation or options panel opens from the OnComplete callback of the menu's fade-out.
 * current_state records which panel is up and decides what Cancel does in Update. Each panel is a
 * CanvasGroup faded with DOTween, with earlier tweens killed first. ButtonSound on a button is
 * switched off while the code moves focus to it and switched back on right after.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class InGameInterfaceController : MonoBehaviour {

	/// <summary>
	/// Which panel is showing; none means gameplay, and Update opens the menu only from none.
	/// </summary>
	public interface_state current_state;
	public enum interface_state
	{
		none = 0,
		menu = 1,
		reiniciar = 2,
		salir = 3,
		opciones = 4
	}
	/// <summary>
	/// First instance wins; any later copy destroys its own GameObject in Awake.
	/// </summary>
	public static InGameInterfaceController instance;
	/// <summary>
	/// Shared duration, in seconds, of every panel fade-in and fade-out.
	/// </summary>
	float duracion_fade = 0.25f;
	public CanvasGroup grupo_confirmar;
	public CanvasGroup grupo_tutorial;
	public CanvasGroup grupo_menu;
	public CanvasGroup grupo_opciones;
	public GameObject default_button_confirmar;
	/// <summary>
	/// Menu button that had focus when the menu last closed; MostrarMenu gives focus back to it, or
	/// clears the selection if it is null.
	/// </summary>
	public GameObject previous_button;
	public GameObject default_button_opciones;
	private bool mostrando_menu;
	public UnityEngine.UI.Text texto_confirmar;
	AudioSource _source;
	AudioClip submit_play;
	AudioClip submit_option;


	/// <summary>
	/// Needs AudioController.instance to exist already, because the new AudioSource is routed to
	/// its master mixer group. The surviving instance is kept across scene loads.
	/// </summary>
	void Awake()
	{
		if (instance) {
			if (instance != this)
				Destroy (gameObject);
		} else {
			instance = this;
			_source = gameObject.AddComponent<AudioSource> ();
			_source.outputAudioMixerGroup = AudioController.instance.master_mixer;
			submit_play = Resources.Load ("Audio/Menu/Buttons/Click/start", typeof(AudioClip)) as AudioClip;
			submit_option = Resources.Load ("Audio/Menu/Buttons/Click/normal", typeof(AudioClip)) as AudioClip;
			DontDestroyOnLoad (gameObject);
		}
	}

	void Start()
	{
		// Fills the options UI with the current values, so the scene must contain an OptionsMenu.
		FindObjectOfType<OptionsMenu> ().InicializarOpciones ();
	}

	/// <summary>
	/// Saves the settings shown now, then OcultarOpciones fades the panel out and reopens the menu.
	/// </summary>
	public void AplicarOpciones()
	{
		ValoresGlobales.instance.GuardarConfiguracionActual ();
		OcultarOpciones ();
	}

	/// <summary>
	/// Nothing reacts during a super jump. Cancel from the menu resumes play through OcultarMenu's
	/// default -1. Cancel from options or a confirmation resumes play directly, without going back
	/// through the menu.
	/// </summary>
	void Update()
	{
		if (!Personaje.instance.on_super_jump) {
			if (Personaje.instance.puede_moverse) {
				if (Input.GetButtonDown ("Cancel") && current_state == interface_state.none) {
					_source.PlayOneShot (submit_option, 0.25f);
					Personaje.instance.NoPuedeMoverse ();
					MostrarMenu ();
				}
			} else {
				// Requiring a non-none state keeps Cancel inert while the character is frozen by
				// something other than this menu.
				if (Input.GetButtonDown ("Cancel") && current_state != interface_state.none) {
					if (current_state == interface_state.menu) {
						OcultarMenu ();
					} else {
						Personaje.instance.PuedeMoverse ();
						if (current_state == interface_state.opciones) {
							default_button_opciones.GetComponent<ButtonSound> ().enabled = false;
							EventSystem.current.SetSelectedGameObject (default_button_opciones);
							default_button_opciones.GetComponent<ButtonSound> ().enabled = true;
							current_state = interface_state.none;
							// Backing out of options discards the previewed changes by reapplying
							// the saved configuration.
							ResetConfiguracion ();
							_source.PlayOneShot (submit_option, 0.25f);
							grupo_opciones.DOKill ();
							grupo_opciones.DOFade (0f, duracion_fade);
							grupo_opciones.interactable = false;
						} else {
							OcultarConfirmar (1);
						}
					}
				}
			}
		}
	}

	void ResetConfiguracion()
	{
		GameSavedData.configuracion conf = ValoresGlobales.instance.configuracion_actual;
		QualitySettings.SetQualityLevel (conf.nueva_calidad);
		// A linear volume v becomes 20·log10(v) dB, so 1 gives 0 dB and 0.5 gives about -6 dB; 0
		// gives negative infinity.
		AudioController.instance.master_mixer.audioMixer.SetFloat("param_volume", Mathf.Log10(conf.nuevo_volumen) * 20);
		// The scene must contain a TiltShift, an Antialiasing and an OptionsMenu component, or
		// these lookups return null.
		FindObjectOfType<TiltShift> ().enabled = conf.nuevo_tilt;
		FindObjectOfType<Antialiasing> ().enabled = conf.nuevo_antialiasing;
		FindObjectOfType<OptionsMenu> ().InicializarOpciones ();
	}

	public void MostrarTutorial()
	{
		grupo_tutorial.DOKill ();
		grupo_tutorial.DOFade (1f, duracion_fade);
	}

	public void OcultarTutorial()
	{
		grupo_tutorial.DOKill ();
		grupo_tutorial.DOFade (0f, duracion_fade);
	}

	public void MostrarConfirmarSalir()
	{
		string frase = "Are you sure you want to go back to the main menu?";
		texto_confirmar.text = frase;
		grupo_confirmar.DOKill ();
		// State salir is what OcultarConfirmar(2) reads to load scene 0 instead of reloading the
		// level.
		current_state = interface_state.salir;
		grupo_confirmar.DOFade (1f, duracion_fade);
		grupo_confirmar.interactable = true;
		default_button_confirmar.GetComponent<ButtonSound> ().enabled = false;
		EventSystem.current.SetSelectedGameObject (default_button_confirmar);
		default_button_confirmar.GetComponent<ButtonSound> ().enabled = true;
	}

	public void MostrarConfirmarReiniciar()
	{
		string frase = "Are you sure you want to restart this level?";
		texto_confirmar.text = frase;
		grupo_confirmar.DOKill ();
		current_state = interface_state.reiniciar;
		grupo_confirmar.DOFade (1f, duracion_fade);
		grupo_confirmar.interactable = true;
		default_button_confirmar.GetComponent<ButtonSound> ().enabled = false;
		EventSystem.current.SetSelectedGameObject (default_button_confirmar);
		default_button_confirmar.GetComponent<ButtonSound> ().enabled = true;
	}

	public void MostrarOpciones()
	{
		grupo_opciones.DOKill ();
		current_state = interface_state.opciones;
		grupo_opciones.DOFade (1f, duracion_fade);
		grupo_opciones.interactable = true;
		default_button_opciones.GetComponent<ButtonSound> ().enabled = false;
		EventSystem.current.SetSelectedGameObject (default_button_opciones);
		default_button_opciones.GetComponent<ButtonSound> ().enabled = true;
	}

	public void OcultarOpciones()
	{
		grupo_opciones.DOKill ();
		_source.PlayOneShot (submit_option, 0.25f);
		// current_state stays opciones until MostrarMenu sets it to menu when the fade ends.
		grupo_opciones.DOFade (0f, duracion_fade).OnComplete(() => MostrarMenu());
		grupo_opciones.interactable = false;
	}

	/// <summary>
	/// tipo_interaccion 0 cancels back to the menu after the fade, 1 closes straight to gameplay
	/// (the Cancel path in Update), and 2 accepts the pending action.
	/// </summary>
	public void OcultarConfirmar(int tipo_interaccion)
	{
		grupo_confirmar.DOKill ();
		switch (tipo_interaccion) {
		case 0:
			_source.PlayOneShot (submit_option, 0.25f);
			grupo_confirmar.DOFade (0f, duracion_fade).OnComplete(() => MostrarMenu());
			break;
		case 1:
			_source.PlayOneShot (submit_option, 0.25f);
			current_state = interface_state.none;
			grupo_confirmar.DOFade (0f, duracion_fade);
			break;
		case 2:
			// Before the scene changes, focus is reset to the first_selected button of the
			// NoMouseGUI component on the EventSystem.
			GameObject boton_seleccionado = EventSystem.current.GetComponent<NoMouseGUI> ().first_selected;
			boton_seleccionado.GetComponent<ButtonSound> ().enabled = false;
			EventSystem.current.SetSelectedGameObject (boton_seleccionado);
			boton_seleccionado.GetComponent<ButtonSound> ().enabled = true;
			if (current_state == interface_state.reiniciar) {
				// Restart reloads the saved values, then reloads the active scene by its build
				// index; quit loads build index 0.
				ValoresGlobales.instance.Load ();
				_source.PlayOneShot (submit_option, 0.25f);
				current_state = interface_state.none;
				grupo_confirmar.DOFade (0f, duracion_fade);
				SceneManager.LoadScene (SceneManager.GetActiveScene().buildIndex);
			} else {
				current_state = interface_state.none;
				SceneManager.LoadScene (0);
			}
			break;
		}
		// Runs for every case, including after LoadScene, because LoadScene only finishes loading
		// on a later frame.
		grupo_confirmar.interactable = false;
	}

	public void MostrarMenu()
	{
		current_state = interface_state.menu;
		grupo_menu.DOKill ();
		grupo_menu.DOFade (1f, duracion_fade);
		grupo_menu.interactable = true;
		if (previous_button) {
			previous_button.GetComponent<ButtonSound> ().enabled = false;
			EventSystem.current.SetSelectedGameObject (previous_button);
			previous_button.GetComponent<ButtonSound> ().enabled = true;
		} else {
			EventSystem.current.SetSelectedGameObject (null);
		}
	}

	/// <summary>
	/// -1 (the default) resumes play; 0 opens the restart confirmation, 1 the quit confirmation and
	/// 2 the options panel, each only once the menu has faded out. The focused button is saved
	/// first, so MostrarMenu can restore it.
	/// </summary>
	public void OcultarMenu(int tipo_interaccion = -1)
	{
		_source.PlayOneShot (submit_option, 0.25f);
		previous_button = EventSystem.current.currentSelectedGameObject;
		if (tipo_interaccion == -1) {
			Personaje.instance.PuedeMoverse ();
			current_state = interface_state.none;
			grupo_menu.DOKill ();
			grupo_menu.DOFade (0f, duracion_fade);
			grupo_menu.interactable = false;
		} else {
			grupo_menu.DOKill ();
			switch (tipo_interaccion) {
			case 0:
				grupo_menu.DOFade (0f, duracion_fade).OnComplete(() => MostrarConfirmarReiniciar());
				break;
			case 1:
				grupo_menu.DOFade (0f, duracion_fade).OnComplete(() => MostrarConfirmarSalir());
				break;
			case 2:
				grupo_menu.DOFade (0f, duracion_fade).OnComplete(() => MostrarOpciones());
				break;
			}
			grupo_menu.interactable = false;
		}
	}
}
