/*
 * Drives one level marker. It pops in and out with scale tweens of random length and bobs sideways
 * while shown. When its level is completed, it dims its own sprite and flashes a child sprite
 * through random colors. Completion comes from ValoresGlobales.puertas_estado at the marker's
 * sibling index, or from a later call to Completar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

public class IndicadorNivel : MonoBehaviour {

	Vector3 initial_local_position;
	Vector3 initial_local_scale;
	float offset;
	SpriteRenderer completed_sprite;

	bool is_showing;
	bool completado;

	void Start()
	{
		completed_sprite = transform.GetChild (0).GetComponent<SpriteRenderer> ();
		// Gives each marker its own phase, so the sine bob in Update is out of step between
		// markers.
		offset = Random.Range (-5f, 5f);
		initial_local_position = transform.localPosition;
		initial_local_scale = transform.localScale;
		// Starts collapsed at the parent's origin; Show grows it back, and Update moves it
		// relative to the saved position.
		transform.localScale = Vector3.zero;
		transform.localPosition = Vector3.zero;
		// Sibling index i reads puertas_estado[i], and a value of 1 means completed; markers past
		// the end of the array stay incomplete.
		if (transform.GetSiblingIndex () < ValoresGlobales.instance.puertas_estado.Length) {
			if (ValoresGlobales.instance.puertas_estado [transform.GetSiblingIndex ()] == 1) {
				completado = true;
			}
		}
	}

	public void Show()
	{
		is_showing = true;
		float random_time = Random.Range (0.5f, 2f);
		transform.DOScale (initial_local_scale, random_time).SetEase (Ease.InCirc);
		if (completado) {
			StartCoroutine ("ToComplete");
		}
	}

	public void Hide()
	{
		float random_time = Random.Range (0.5f, 1.5f);
		// Bobbing and the coroutines stop only after the shrink ends. completado stays set, so the
		// next Show replays the effect.
		transform.DOScale (Vector3.zero, random_time).SetEase (Ease.InCirc).OnComplete(() => StopShowComplete());
	}

	public void Completar()
	{
		completado = true;
		StartCoroutine ("ToComplete");
	}

	IEnumerator ToComplete()
	{
		completed_sprite.transform.DOScale (0.5f, 1f).SetEase (Ease.InCirc);
		yield return new WaitForSeconds (1f);
		SpriteRenderer this_renderer = GetComponent<SpriteRenderer>();
		this_renderer.color = Color.white;
		this_renderer.DOColor (new Color(0.25f, 0.25f, 0.25f), 0.5f);
		StartCoroutine ("ShowComplete");
	}

	IEnumerator ShowComplete()
	{
		// Random.Range with int arguments returns 0 or 1, so each channel is 0 or 1, giving one of
		// eight colors. A new one is tweened to every 0.25 s until StopShowComplete.
		completed_sprite.color = new Color (Random.Range(0, 2), Random.Range (0, 2), Random.Range(0, 2));
		while (true) {
			completed_sprite.DOColor (new Color (Random.Range(0, 2), Random.Range (0, 2), Random.Range(0, 2)), 0.25f);
			yield return new WaitForSeconds (0.25f);
		}
	}

	void StopShowComplete()
	{
		is_showing = false;
		StopCoroutine ("ToComplete");
		StopCoroutine ("ShowComplete");
	}

	void Update()
	{
		if (is_showing) {
			float frequency = 1f;
			float amplitude = 0.15f;
			// Offset along the local right axis is 0.15·sin(t + offset), which repeats every 2π ≈
			// 6.28 s.
			transform.localPosition = initial_local_position + transform.right * Mathf.Sin (frequency * (Time.time + offset)) * amplitude;
		}
	}
}
