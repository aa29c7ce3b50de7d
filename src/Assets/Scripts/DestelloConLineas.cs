/*
 * Places child line renderers at a point, slowly turns them and widens them one by one into a
 * burst; hiding shrinks them back.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class DestelloConLineas : MonoBehaviour {
	LineRenderer[] lineas;

	// Use this for initialization
	void Start () {
		lineas = new LineRenderer[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			lineas[i] = transform.GetChild(i).GetComponent<LineRenderer>();
		}
	}

	public void EjecutarEfecto(Vector3 centro){
		transform.position = centro;
		StartCoroutine("EjectuarEfectoCoroutine", centro);
	}

	IEnumerator EjectuarEfectoCoroutine(Vector3 centro){
		transform.DOKill();
		// Turns to an absolute Z angle of 45 or -45 degrees over five seconds.
		transform.DORotate(new Vector3(0, 0, (Random.Range(0, 2) == 0) ? 1f : -1f) * 45f, 5f);
		foreach(LineRenderer linea in lineas){
			DOTween.Kill(linea);
			// Tagging the tween with the line lets the Kill calls cancel it.
			DOTween.To(() => linea.widthMultiplier, x => linea.widthMultiplier = x, 1f, 1f).SetTarget(linea);
            float duracion_local = Random.Range(0.125f, 0.25f);
            yield return new WaitForSeconds(duracion_local);
		}
	}

	public void OcultarEfecto(){
		foreach(LineRenderer linea in lineas){
			DOTween.Kill(linea);
			DOTween.To(() => linea.widthMultiplier, x => linea.widthMultiplier = x, 0f, 1f).SetTarget(linea);
		}
	}
}
