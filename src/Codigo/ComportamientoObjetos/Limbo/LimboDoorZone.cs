using System.Collections;
using UnityEngine;

// * Abre la zona de objetos en el limbo
public class LimboDoorZone : MonoBehaviour {
	// * Si esta abriendo las puertas
	[HideInInspector]
	public bool abriendo = false;

	// * Objetos a mover
	public MoveOnCompletedZone[] objects_to_move;
	// * Cada zona tiene líneas que la separan
	public DrawLineController[] lines;
	// * Guardar la cantidad de líneas que necesitan ser mostradas
	public int cantidad_de_lineas_mostrando;

	// * Array de posiciones de los objetos a mover
	private Vector3[] posiciones;

	// * Guarda las posiciones iniciales de los objetos a mover
	void Start() {
		posiciones = new Vector3[objects_to_move.Length];

		for (int i = 0; i < objects_to_move.Length; i++) {
			posiciones[i] = objects_to_move[i].transform.position;
		}
	}

	public void AbrirZonaLimbo(bool focus_on_zone = false) {
		StartCoroutine("AbrirZonaCoroutine", focus_on_zone);
	}

	public Vector3 GetMiddlePoint(Vector3[] points) {
		Vector3 middle_point = new Vector3();
		for (int i = 0; i < points.Length; i++) {
			middle_point = middle_point + points[i];
		}
		middle_point = middle_point / points.Length;
		return middle_point;
	}

	IEnumerator AbrirZonaCoroutine(bool focus_on_zone) {
		abriendo = true;
		float tiempo_espera = 0.25f;

		if (focus_on_zone) {
			CameraController.instance.ChangePosition(GetMiddlePoint(posiciones), 2, false);
			yield return new WaitForSeconds(2);
		}

		foreach (MoveOnCompletedZone item in objects_to_move) {
			Vector3 new_position = item.transform.position;
			item.Move(tiempo_espera);

			yield return new WaitForSeconds(tiempo_espera);
		}

		abriendo = false;
	}

	// La puerta del limbo se abre subitamente sin transición
	public void AbrirZonaDiscrete() {
		foreach (MoveOnCompletedZone item in objects_to_move) {
			item.SetElement();
		}
	}

	// Incrementa en 1 la cantidad de lineas visibles
	public void AumentarLineaMostrando() {
		cantidad_de_lineas_mostrando++;
	}

	// Disminuye en 1 la cantidad de lineas visibles
	public void DisminuirLineaMostrando() {
		cantidad_de_lineas_mostrando--;
	}

	// Muestra las líneas de esta zona
	public void MostrarLineasZona(bool positivo) {
		if (positivo) {
			foreach (DrawLineController item in lines) {
				item._limboZone = this;
				item.gameObject.SetActive(true);
				item.StartCoroutine("MostrarIndicadorCompleto");
			}
		} else {
			foreach (DrawLineController item in lines) {
				item._limboZone = this;
				item.gameObject.SetActive(true);
				item.StartCoroutine("OcultarIndicadorCompletoInvertido");
			}
		}

	}
}
