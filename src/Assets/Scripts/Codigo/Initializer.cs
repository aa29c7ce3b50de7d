/*
 * Prepares each scene by its current_type. Awake sets the background color on Controlador. Start,
 * a coroutine, puts the character and camera on the door in PuertaGlobal.puerta_para_salir and
 * turns the camera to match the movement type. When arriving from the main menu, it plays the zoom
 * and fade. After a short wait it calls Salir on that door. The static OnInicio event is raised in
 * the overworld away from the initial situation, and in limbo after an overworld is completed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Initializer : MonoBehaviour {

	/// <summary>
	/// Picks the branch in both Awake and Start; menu and none leave the background color alone,
	/// and none does nothing in Start beyond enabling the transition plane.
	/// </summary>
	public type current_type;
	public enum type
	{
		menu = 0,
		overworld = 1,
		level = 2,
		limbo = 3,
		ending = 4,
		none = 5
	}

	public delegate void IniciarEvent();
	/// <summary>
	/// Being static, the event keeps its subscribers across Initializer instances until they remove
	/// themselves.
	/// </summary>
	public static event IniciarEvent OnInicio;

	/// <summary>
	/// Awake runs before Start, so the color is ready when Start copies it to the main camera.
	/// </summary>
	void Awake()
	{
		switch (current_type) {
		case type.overworld:
			Controlador.instance.current_background_color = new Color (0.9f, 0.9f, 0.9f);
			break;
		case type.level:
			Controlador.instance.current_background_color = new Color (0.9f, 0.9f, 0.9f);
			break;
		case type.limbo:
			Controlador.instance.current_background_color = Color.black;
			break;
		case type.ending:
			Controlador.instance.current_background_color = new Color (0.9f, 0.9f, 0.9f);
			break;
		}
	}

	IEnumerator Start()
	{
		TransitionController.instance.transition_plane.enabled = true;

		Vector3 pos_final_personaje = Vector3.zero;
		switch (current_type) {
		case type.menu:
			SelectorColoresBase.instance.scale_reference = 1f;
			CameraController.instance.SetPositionDiscrete(0f, -2.5f);
			Camera.main.orthographicSize = 7f;
			break;
		case type.overworld:
			Controlador.instance.main_camera.backgroundColor = Controlador.instance.current_background_color;
			CameraController.instance.PauseFollow ();
			TransitionController.instance.ChangeValueDiscrete (0f);
			CreateKaliCamera (true);
			// At the initial situation, or when id_puerta is -1, the character spawns at
			// PuertaInicial. Otherwise the door already held in puerta_para_salir is used, or one
			// set by OnInicio subscribers, and it must be set before the placement below.
			if (ValoresGlobales.instance.current_situacion == ValoresGlobales.situacion.inicial || ValoresGlobales.instance.id_puerta == -1) {
				PuertaGlobal.puerta_para_salir = GameObject.Find ("PuertaInicial").GetComponent<PuertaGlobal> ();
			} else {
				if (ValoresGlobales.instance.last_tipo_movimiento == Personaje.tipo_movimiento.horizontal) {
					Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 0f);
				} else {
					Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 90f);
				}
				if (OnInicio != null) {
					OnInicio ();
				}
			}
			// Only x and y come from the door; the character and the camera each keep their own z.
			pos_final_personaje = PuertaGlobal.puerta_para_salir.transform.position;
			pos_final_personaje.z = Personaje.instance.transform.position.z;
			Personaje.instance.transform.position = pos_final_personaje;
			pos_final_personaje.z = Controlador.instance.main_camera.transform.position.z;
			Controlador.instance.main_camera.transform.position = pos_final_personaje;
			// A horizontal movement type gives rotation 0 and any other type gives 90 degrees;
			// this replaces the rotation set above from last_tipo_movimiento.
			if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal) {
				Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 0f);
			} else {
				Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 90f);
			}
			// Clearing coming_from_menu makes the intro play once. With the 0.5 s wait below,
			// Salir runs 2.5 s after the intro starts.
			if (ValoresGlobales.instance.coming_from_menu) {
				if (FondoOpaco.instance) {
					ValoresGlobales.instance.coming_from_menu = false;
					CameraController.instance.ChangeOrthoSizeEase (0f, 2.5f, Controlador.instance.ortho_size_global + 5f);
					FondoOpaco.instance.ChangeAlpha (0f, 2.5f);
					yield return new WaitForSeconds (2f);
				}
			}
            yield return new WaitForSeconds (0.5f);
			if (PuertaGlobal.puerta_para_salir) {
				PuertaGlobal.puerta_para_salir.Salir ();
			}
			break;
		case type.level:
			Controlador.instance.main_camera.backgroundColor = Controlador.instance.current_background_color;
			CameraController.instance.PauseFollow ();
			TransitionController.instance.ChangeValueDiscrete (0f);
			CreateKaliCamera (false);
			PuertaGlobal.puerta_para_salir = GameObject.Find ("PuertaInicial").GetComponent<PuertaGlobal>();
			pos_final_personaje = PuertaGlobal.puerta_para_salir.transform.position;
			pos_final_personaje.z = Personaje.instance.transform.position.z;
			Personaje.instance.transform.position = pos_final_personaje;
			pos_final_personaje.z = Controlador.instance.main_camera.transform.position.z;
			Controlador.instance.main_camera.transform.position = pos_final_personaje;
			if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal) {
				Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 0f);
			} else {
				Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 90f);
			}
			yield return new WaitForSeconds (0.5f);
			PuertaGlobal.puerta_para_salir.Salir ();
			break;
		case type.limbo:
			// The wait before Salir is 0.5 s, or 2.5 s when fading in from the menu.
			float duracion_espera = 0.5f;
			if (ValoresGlobales.instance.coming_from_menu) {
				if (FondoOpaco.instance) {
					ValoresGlobales.instance.coming_from_menu = false;
					// The extra zoom happens only when the first overworld entry is 1.
					if (ValoresGlobales.instance.global_estado [0] == 1) {
						CameraController.instance.ChangeOrthoSizeEase (0f, 2.5f, Controlador.instance.ortho_size_global + 2.5f);
					}
					FondoOpaco.instance.ChangeAlpha (0f, 2.5f);
					duracion_espera = 2.5f;
				}
			}

			// When the first entry is 0, LimboController's Inicio coroutine takes over, and no
			// door exit runs here.
			if (ValoresGlobales.instance.global_estado [0] == 0) {
				FindObjectOfType<LimboController> ().StartCoroutine ("Inicio");
			} else {
				// Finds the last index of the leading run of non-zero entries. For {1,1,0,1} the
				// loop stops at index 2 and the door used is Puerta1; if every entry is non-zero,
				// the last index is used.
				int completed_overworld_index = 0;
				for (int i = 0; i < ValoresGlobales.instance.global_estado.Length; i++) {
					if (ValoresGlobales.instance.global_estado [i] == 0) {
						break;
					}
					completed_overworld_index = i;
				}
				PuertaGlobal.puerta_para_salir = GameObject.Find ("Puerta" + completed_overworld_index).GetComponent<PuertaGlobal> ();
				Controlador.instance.main_camera.backgroundColor = Controlador.instance.current_background_color;
				CameraController.instance.PauseFollow ();
				TransitionController.instance.ChangeValueDiscrete (0f);
				pos_final_personaje = PuertaGlobal.puerta_para_salir.transform.position;
				pos_final_personaje.z = Personaje.instance.transform.position.z;
				Personaje.instance.transform.position = pos_final_personaje;
				pos_final_personaje.z = Controlador.instance.main_camera.transform.position.z;
				Controlador.instance.main_camera.transform.position = pos_final_personaje;
				if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal) {
					Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 0f);
				} else {
					Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 90f);
				}
				FindObjectOfType<LimboController> ().StartGeneralParticles ();
				if (OnInicio != null) {
					OnInicio ();
				}
                yield return new WaitForSeconds (duracion_espera);
				PuertaGlobal.puerta_para_salir.Salir ();
			}
			break;
		case type.ending:
			Controlador.instance.main_camera.backgroundColor = Controlador.instance.current_background_color;
			CameraController.instance.PauseFollow ();
			TransitionController.instance.ChangeValueDiscrete (0f);
			CreateKaliCamera (true);
			PuertaGlobal.puerta_para_salir = GameObject.Find ("PuertaInicial").GetComponent<PuertaGlobal> ();
			pos_final_personaje = PuertaGlobal.puerta_para_salir.transform.position;
			pos_final_personaje.z = Personaje.instance.transform.position.z;
			Personaje.instance.transform.position = pos_final_personaje;
			pos_final_personaje.z = Controlador.instance.main_camera.transform.position.z;
			Controlador.instance.main_camera.transform.position = pos_final_personaje;
			if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal) {
				Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 0f);
			} else {
				Controlador.instance.main_camera.transform.eulerAngles = new Vector3 (0f, 0f, 90f);
			}
			if (ValoresGlobales.instance.coming_from_menu) {
				if (FondoOpaco.instance) {
					ValoresGlobales.instance.coming_from_menu = false;
					CameraController.instance.ChangeOrthoSizeEase (0f, 2.5f, Controlador.instance.ortho_size_global + 5f);
					FondoOpaco.instance.ChangeAlpha (0f, 2.5f);
					yield return new WaitForSeconds (2f);
				}
			}
            yield return new WaitForSeconds (0.5f);
			PuertaGlobal.puerta_para_salir.Salir ();
			break;
		}
	}

	/// <summary>
	/// Loads the prefab on each call and places the copy at this object's x and y, keeping the
	/// prefab's z. With follow_camera it adds FollowTargetContinuous at speed 2.5; the level branch
	/// passes false, so the effect stays where it is placed.
	/// </summary>
	void CreateKaliCamera(bool follow_camera)
	{
		GameObject prefab_kali = Resources.Load ("Prefabs/General/KaliEffect", typeof(GameObject)) as GameObject;
		GameObject kali_object = Instantiate (prefab_kali);
		kali_object.name = "KaliEffect";
		kali_object.transform.position = new Vector3 (transform.position.x, transform.position.y, kali_object.transform.position.z);
		if (follow_camera) {
			FollowTargetContinuous follow_target_c = kali_object.AddComponent (typeof(FollowTargetContinuous)) as FollowTargetContinuous;
			follow_target_c.move_speed = 2.5f;
		}
	}
}
