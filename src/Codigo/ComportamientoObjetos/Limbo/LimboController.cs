/*
 * Runs the Limbo intro cinematic and then, once the Limbo is complete, drives its ending loop.
 * Awake adds one AudioSource and loads every clip, and Start binds a scene source for background
 * layers when global state 0 is set. The Inicio coroutine chains tweens and waits to reveal the
 * diamond, drop the player in and hand control back. Update, while global state 3 is set, reveals
 * blocks on a timer, pushes cutoff_value into the mixer and moves the door, particles and block
 * group along with the player. PlayBackground, ChangeCutoffValue and the Update tail all use
 * background_final, which only Start assigns.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

// * Definicion de las cinematicas del Limbo y sonidos asociados
public class LimboController : MonoBehaviour {
	/// <summary>
	/// Added in Awake and shared by every one-shot here, so overlapping cinematic sounds mix on the
	/// master group.
	/// </summary>
	private AudioSource _source;
	private AudioClip crece_rombo;
	private AudioClip inicio_rombitos;
	private AudioClip personaje_entra_limbo;
	private AudioClip rombo_gira;
	private AudioClip back_0;
	private AudioClip back_1;
	private AudioClip back_2;
	private AudioClip back_3;
	private AudioClip aparece_personaje;
	/// <summary>
	/// Assigned the array held by AudioController; each revealed block plays one random element of
	/// it.
	/// </summary>
	private AudioClip[] clips_show_block;

	private UnityStandardAssets.ImageEffects.BloomOptimized bloom;
	public GameObject onda;

	public ParticleSystem particulas_iniciales;
	public ParticleSystem particulas_generales;

	public Transform rombo;

	public GameObject puertas;
	public Transform reflejo_distancia;

	public GameObject trigger_maestro;
	public ParticleSystem entra_limbo;

	private AudioSource background_final;
	/// <summary>
	/// The limits are recomputed every Update as origen ± offset; with origen -71 the window spans
	/// -171 to 29.
	/// </summary>
	private float limite_derecho;
	private float limite_izquierdo;
	private float offset = 100;
	private float origen = -71;
	public Transform blocks_parent;
	public Transform[] blocks;
	/// <summary>
	/// Index of the next block to reveal, in array order; reveals stop once it reaches
	/// blocks.Length.
	/// </summary>
	public int current_block;
	/// <summary>
	/// The first block waits 6 seconds, and each later interval is re-rolled between 0.5 and 1.5
	/// seconds.
	/// </summary>
	private float time_per_block = 6;
	private float current_time;
	/// <summary>
	/// Sent to the mixer's "param_cutoff" every Update frame, so tweening this field is what moves
	/// the filter.
	/// </summary>
	private float cutoff_value = 5000;

	/// <summary>
	/// Needs AudioController.instance to exist already, since its mixer group and clip array are
	/// read here.
	/// </summary>
	void Awake() {		
		_source = gameObject.AddComponent<AudioSource>();
		_source.outputAudioMixerGroup = AudioController.instance.master_mixer;

		aparece_personaje = Resources.Load("Audio/Cinematicas/Limbo Inicio/aparece_personaje", typeof(AudioClip)) as AudioClip;
		crece_rombo = Resources.Load("Audio/Cinematicas/Limbo Inicio/crece_rombo", typeof(AudioClip)) as AudioClip;
		inicio_rombitos = Resources.Load("Audio/Cinematicas/Limbo Inicio/inicio_rombitos", typeof(AudioClip)) as AudioClip;
		personaje_entra_limbo = Resources.Load("Audio/Cinematicas/Limbo Inicio/personaje_entra_limbo", typeof(AudioClip)) as AudioClip;
		rombo_gira = Resources.Load("Audio/Cinematicas/Limbo Inicio/rombo_gira", typeof(AudioClip)) as AudioClip;

		back_0 = Resources.Load("Audio/Cinematicas/Limbo Completo/back_0", typeof(AudioClip)) as AudioClip;
		back_1 = Resources.Load("Audio/Cinematicas/Limbo Completo/back_1", typeof(AudioClip)) as AudioClip;
		back_2 = Resources.Load("Audio/Cinematicas/Limbo Completo/back_2", typeof(AudioClip)) as AudioClip;
		back_3 = Resources.Load("Audio/Cinematicas/Limbo Completo/back_3", typeof(AudioClip)) as AudioClip;

		clips_show_block = AudioController.instance.open_zone;
	}

	public void StartGeneralParticles() {
		particulas_generales.Play();
	}

	void StartInitialParticles() {
		particulas_iniciales.Play();		
	}

	IEnumerator Inicio() {
		// Starts the base colour scale at zero; near the end it is tweened to 0.1 over 2.5
		// seconds.
		SelectorColoresBase.instance.scale_reference = 0f;
		Camera _camera = Camera.main;
		// The x of -71 matches origen's starting value.
		_camera.transform.position = new Vector3(-71, -60, -15);
		_camera.orthographicSize = 1;
		_camera.backgroundColor = Color.black;
		bloom = _camera.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();

		Personaje.instance.ShowParticulas();
		Transform partes = rombo.FindChild("Parte1");
		Transform rombo_central = partes.GetChild(0);

		bloom.intensity = 1f;

		yield return new WaitForSeconds(1.5f);

		yield return new WaitForSeconds(3f);

		_source.PlayOneShot(inicio_rombitos);
		_camera.DOOrthoSize(20f, 15f).SetEase(Ease.OutQuart);

		float duracion_paneo_camara = ((partes.childCount - 1) * 0.05f) + 1f + 1f + 2.5f;

		// Starts at child 1 because child 0 is rombo_central, which is animated on its own; the
		// 0.05 s waits stagger the pieces.
		for (int i = 1; i < partes.childCount; i++) {
			partes.GetChild(i).DOScale(0.75f, 0.5f);
			partes.GetChild(i).transform.DORotate(new Vector3(0,0, Random.Range(0, 2) == 0 ? -45 : 45), Random.Range(1f, 2f));
			yield return new WaitForSeconds(0.05f);
		}

		yield return new WaitForSeconds(1f);
		// SetTarget(bloom) lets the later DOTween.Kill(bloom, false) stop this ramp before a fade
		// starts from the current intensity.
		DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 2, 2).SetTarget(bloom);
		rombo_central.DOScale(0.75f, 2f);

		yield return new WaitForSeconds(2f);

		rombo_central.GetChild(0).DOScale(0, 8f).SetEase(Ease.InQuart);
		_source.PlayOneShot(crece_rombo);

		yield return new WaitForSeconds(0.25f);
			

		float duracion_escala_rombo_central = 3f;
		// Scales over 3 s and plays rombo_gira on completion; the 1 s wait plus the remaining 2 s
		// below line up with that end.
		rombo_central.DOScale(8f, duracion_escala_rombo_central).SetEase(Ease.InExpo).OnComplete(EjecutarEfectoRomboGira);

		yield return new WaitForSeconds(1f);

		// Becomes 2: what is left of the 3 s scale after the 1 s wait, reused as the glitch ramp
		// length.
		duracion_escala_rombo_central = duracion_escala_rombo_central - 1f;

		for (int j = 1; j < partes.childCount; j++) {
			
			for (int k = 0; k < partes.GetChild(j).childCount; k++) {
				partes.GetChild(j).GetChild(k).GetComponent<GlitchyMovement>().ActivarEfecto(false);
				partes.GetChild(j).GetChild(k).GetComponent<GlitchyMovement>().ModificarFrecuencia(10f, duracion_escala_rombo_central);
				partes.GetChild(j).GetChild(k).GetComponent<GlitchyMovement>().ModificarDistancia(0.15f, duracion_escala_rombo_central);
			}
		}

		yield return new WaitForSeconds(duracion_escala_rombo_central);

		// Reparented first so the central diamond stays visible when partes is deactivated on the
		// next line.
		rombo_central.parent = rombo;
		partes.gameObject.SetActive(false);

		for (int l = 0; l < partes.childCount; l++) {
			for (int m = 0; m < partes.GetChild(l).childCount; m++) {
				partes.GetChild(l).GetChild(m).GetComponent<GlitchyMovement>().TerminarEfecto();
			}
		}

		for (int i = 0; i < 3; i++) {
			GameObject _onda = Instantiate(onda, rombo_central.position, rombo_central.rotation);
			// For i = 0, 1, 2 the waves grow to 2×, 2.5× and 3× the diamond's scale over 1, 1.5
			// and 2 seconds.
			_onda.GetComponent<OndaController>().EjecutarOnda(rombo_central.position, rombo_central.localScale, rombo_central.localScale * (2f + (0.5f * i)), 1f + (0.5f * i), Color.white);
		}

		DOTween.Kill(bloom, false);
		DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 0, 2).SetTarget(bloom);

		yield return new WaitForSeconds(2f);

		_camera.DOOrthoSize(1f, 7f).SetEase(Ease.InExpo);
		float duracion = 4f;
		rombo_central.DORotate(new Vector3(0, 0, -405), duracion).SetEase(Ease.InOutQuart);
		rombo_central.GetComponent<SpriteRenderer>().DOColor(Color.black, duracion).SetEase(Ease.InOutQuart);
		_camera.DOColor(Color.white, duracion).SetEase(Ease.InOutQuart);
		// Waits 6.5 s: the 4 s spin and fade plus 2.5 s of hold.
		yield return new WaitForSeconds(duracion + 2.5f);

		reflejo_distancia.transform.parent = Personaje.instance.transform;
		// The 10 s drop ends in EjecutarEfectoLlegada; the coroutine keeps running alongside it
		// and shows the reflection after 5 s.
		Personaje.instance.transform.DOMoveY(rombo.transform.position.y, 10, false).SetEase(Ease.InQuint).OnComplete(EjecutarEfectoLlegada);

		yield return new WaitForSeconds(5f);
		_source.PlayOneShot(aparece_personaje, 0.25f);
		reflejo_distancia.DORotate(new Vector3(0, 0, 180), 3f);
		reflejo_distancia.GetChild(0).DOScale(new Vector3(2.5f, 0.25f, 1), 1f).SetEase(Ease.OutQuint);
		reflejo_distancia.GetChild(1).DOScale(new Vector3(0.25f, 2.5f, 1), 1f).SetEase(Ease.OutQuint);

		bloom.intensity = 2;
		_camera.backgroundColor = Color.black;
		rombo.gameObject.SetActive(false);

		// Jumps to 150 so the next tween zooms in to 18 over 7.5 s.
		_camera.orthographicSize = 150;
		_camera.DOOrthoSize(18f, 7.5f);

		yield return new WaitForSeconds(1f);

		reflejo_distancia.GetChild(0).DOScale(0, 0.25f);
		reflejo_distancia.GetChild(1).DOScale(0, 0.25f);

		yield return new WaitForSeconds(4f);

		DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, 0.1f, 2.5f);

		StartInitialParticles();

		yield return new WaitForSeconds(1f);

		DOTween.Kill(bloom, false);
		DOTween.To(() => bloom.intensity, x => bloom.intensity = x, 0, 2).SetTarget(bloom);

		// Control returns only here: the camera follows the player again and movement is enabled.
		CameraController.instance.ChangeTarget(Personaje.instance.transform, false);
		CameraController.instance.ResumeFollow();

		Personaje.instance.PuedeMoverse();

		trigger_maestro.GetComponent<TriggerShowPuertaLimbo>().ShowOndas();
	}

	void EjecutarEfectoLlegada() {
		entra_limbo.Play();
		_source.PlayOneShot(personaje_entra_limbo);
	}

	void EjecutarEfectoRomboGira() {
		_source.PlayOneShot(rombo_gira);
	}

	void Start() {		
		// background_final is assigned only in this branch.
		if (ValoresGlobales.instance.global_estado[0] == 1) {
			background_final = GameObject.Find("AudioBackClosingDoor").GetComponent<AudioSource>();
			background_final.outputAudioMixerGroup = AudioController.instance.final_limbo_mixer;
		}
	}

	/// <summary>
	/// Cases 1 and 2 layer back_0 up to back_1 or back_2 together; case 3 plays back_3 alone; any
	/// other index plays nothing.
	/// </summary>
	public void PlayBackground(int index) {
		switch (index) {
			case 0:
				background_final.PlayOneShot(back_0, 0.5f);
				break;
			case 1:
				background_final.PlayOneShot(back_0, 0.5f);
				background_final.PlayOneShot(back_1, 0.5f);
				break;
			case 2:
				background_final.PlayOneShot(back_0, 0.5f);
				background_final.PlayOneShot(back_1, 0.5f);
				background_final.PlayOneShot(back_2, 0.5f);
				break;
			case 3:
				background_final.PlayOneShot(back_3, 0.5f);
				break;
		}
	}

	public void ChangeCutoffValue(float final_value, float time) {
		// Tweens only the field; the change is heard through Update's SetFloat.
		DOTween.To(() => cutoff_value, x => cutoff_value = x, final_value, time);		
	}	

	// Aleatoriza las figuras que forman parte del limbo segun tiempos específicios
	void Update() {
		if (ValoresGlobales.instance.global_estado[3] == 1) {
			// The timer advances only while the player can move, so a pause in control delays the
			// next reveal.
			if (Personaje.instance.puede_moverse && current_block < blocks.Length) {
				current_time += Time.deltaTime;

				if (current_time >= time_per_block) {
					time_per_block = Random.Range(0.5f, 1.5f);
					current_time = 0;

					Transform _block = blocks[current_block];
					Vector3 new_pos = _block.position;
					// Picks x within ±35 of origen; a value inside ±8 is pushed 9 to 13 units to a
					// random side. With origen -71, x = -68 becomes -62..-58 or -80..-84.
					new_pos.x = Random.Range(origen - 35f, origen + 35f);
					if (new_pos.x < origen + 8 && new_pos.x > origen - 8) {
						if (Random.Range(0, 2) == 0) {
							new_pos.x = origen + 8 + Random.Range(1f, 5f);
						} else {
							new_pos.x = origen - 8 - Random.Range(1f, 5f);
						}
					}
					_block.position = new_pos;

					// Width is random from 3 to 5, and the wave below grows to 3.5 times it.
					_block.localScale = new Vector3(Random.Range(3f, 5f), 1, 1);
					_block.gameObject.SetActive(true);

					_source.PlayOneShot(clips_show_block[Random.Range(0, clips_show_block.Length)]);

					GameObject _onda = Instantiate(onda, _block.position, _block.rotation);
					_onda.GetComponent<OndaController>().EjecutarOnda(_block.position, _block.localScale, _block.localScale * 3.5f, 2.5f, Color.white);
					
					current_block += 1;
					CameraController.instance.Shake(1);
				}
			}

			background_final.outputAudioMixerGroup.audioMixer.SetFloat("param_cutoff", cutoff_value);

			//Sección de actualizar la posición de la puerta de forma fluida
			limite_derecho = origen + offset;
			limite_izquierdo = origen - offset;
			float pos_personaje_x = Personaje.instance.transform.position.x;

			if (pos_personaje_x > limite_derecho) {
				origen = limite_derecho + offset;
				Vector3 new_pos = GameObject.Find("PuertaFinal").transform.position;

				new_pos.x = origen;
				GameObject.Find("PuertaFinal").transform.position = new_pos;
				GameObject.Find("PuertaFinal").GetComponent<PuertaGlobal>().ResetPosicionInicial();

				GameObject.Find("BackgroundParticles").transform.position = new_pos;

				// The block group sits 71 units right of the door at y 0; RandomShapes reuses that
				// point at z -10.
				Vector3 _position = new_pos + (Vector3.right * 71) ;
				_position.y = 0;
				blocks_parent.position = _position;

				_position.z = -10;
				GameObject.Find("RandomShapes").transform.position = _position;

			} else if (pos_personaje_x < limite_izquierdo) {
				// Mirrors the right branch: passing the left limit moves origen a further offset
				// to the left.
				origen = limite_izquierdo - offset;

				Vector3 new_pos = GameObject.Find("PuertaFinal").transform.position;
				new_pos.x = origen;
				GameObject.Find("PuertaFinal").transform.position = new_pos;
				GameObject.Find("PuertaFinal").GetComponent<PuertaGlobal>().ResetPosicionInicial();

				GameObject.Find("BackgroundParticles").transform.position = new_pos;
				Vector3 _position = new_pos + (Vector3.right * 71) ;
				_position.y = 0;
				blocks_parent.position =  _position;

				_position.z = -10;
				GameObject.Find("RandomShapes").transform.position = _position;;
			}
		}
	}
}
