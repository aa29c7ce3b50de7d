/*
 * Jitters the object around its local origin. current_time grows by frecuencia per second, and
 * each time it reaches time_to_glitch, the local position jumps to a random XY offset within
 * ±current_distancia. Pausing holds the last offset, and ending snaps the object back to zero.
 */
using UnityEngine;
using DG.Tweening;

public class GlitchyMovement : MonoBehaviour {

	private float frecuencia;
	private float time_to_glitch = 0.5f;
	private bool efecto_on;
	private bool pause;
	private float current_time;
	private float current_distancia;
	private Tween tween_frecuencia, tween_distancia;

	public bool play_on_awake;

	void Start(){
		if(play_on_awake){
			frecuencia = 5f;
			current_distancia = 0.25f;
			ActivarEfecto ();
		}
	}

	public void ModificarFrecuencia(float valor_final, float tiempo){
		// Kills the previous tween so two tweens never write frecuencia at once.
		tween_frecuencia.Kill ();
		tween_frecuencia = DOTween.To (() => frecuencia, x => frecuencia = x, valor_final, tiempo);
	}

	public void ModificarDistancia(float valor_final, float tiempo){
		tween_distancia.Kill ();
		tween_distancia = DOTween.To (() => current_distancia, x => current_distancia = x, valor_final, tiempo);
	}

	public void ActivarEfecto(bool with_ease = false){
		if (with_ease) {
			// With easing, the effect starts only after a one-second scale to 1.
			transform.DOScale (1f, 1f).SetEase (Ease.InQuint).OnComplete(ActivarEfecto2);
		} else{
			ActivarEfecto2 ();
		}
		// Starting at the threshold makes the first active Update jump immediately.
		current_time = time_to_glitch;
	}

	void ActivarEfecto2(){
		efecto_on = true;
		pause = false;
	}

	public void PausarEfecto(){
		efecto_on = true;
		pause = true;
	}

	public void TerminarEfecto(){
		efecto_on = false;
		pause = false;
	}

	void Update(){
		if (efecto_on) {
			if (!pause) {
				// With frecuencia 5 and threshold 0.5, a jump happens every 0.1 s.
				current_time += frecuencia * Time.deltaTime;

				if (current_time >= time_to_glitch) {
					transform.localPosition = Vector3.zero + new Vector3 (Random.Range (-current_distancia, current_distancia), Random.Range (-current_distancia, current_distancia), 0f);
					current_time = 0f;
				}
			}
		} else {
			transform.localPosition = Vector3.zero;
		}
	}

}
