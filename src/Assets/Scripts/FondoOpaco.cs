/*
 * Fades a full-screen Image's opacity together with the scene's BloomOptimized intensity, mostly
 * through DOTween tweens. Tweens write only the alpha field, and Update copies it into the stored
 * color and onto the Image every frame. The bloom component is looked up again on each call.
 * Tweens are tagged with the bloom component or with this, so later calls can DOTween.Kill them
 * before starting new ones. TransicionBasica chains a fade in, a hold and a fade out, and clears
 * transition_done until all three finish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class FondoOpaco : MonoBehaviour {

	/// <summary>
	/// Opacity from 0 to 1, changed by tweens and pushed to the Image only in Update.
	/// </summary>
	public float alpha;
	private Image fondo_opaco;
	private Color color;
	private BloomOptimized _bloom;
	/// <summary>
	/// Bloom intensity at full opacity. Bloom targets scale linearly with the target alpha, so 0.5
	/// gives 0.5.
	/// </summary>
	private float final_bloom_value = 1f;

	public static FondoOpaco instance;

	public bool transition_done = true;

	private void Awake(){
		// Keeps the first instance as the shared static one and destroys this component on any
		// later copy.
		if(instance){
			if(instance != this){
				Destroy (this);
			}
		}
		else{
			instance = this;
		}

		fondo_opaco = GetComponent<Image> ();

		// Coming from the menu starts opaque, except in limbo scenes where global_estado[0] is not
		// 1; there it keeps the inspector alpha. Not coming from the menu starts transparent.
		if(ValoresGlobales.instance){
			if(ValoresGlobales.instance.coming_from_menu){
				if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo){
					if(ValoresGlobales.instance.global_estado.Length > 0 && ValoresGlobales.instance.global_estado[0] == 1){
						alpha = 1f;
						color = new Color (fondo_opaco.color.r, fondo_opaco.color.g, fondo_opaco.color.b, alpha);
					}
					else{
						color = new Color (fondo_opaco.color.r, fondo_opaco.color.g, fondo_opaco.color.b, alpha);
					}
				}
				else{
					alpha = 1f;
					color = new Color (fondo_opaco.color.r, fondo_opaco.color.g, fondo_opaco.color.b, alpha);
				}
			}
			else{
				alpha = 0f;
				color = new Color (fondo_opaco.color.r, fondo_opaco.color.g, fondo_opaco.color.b, alpha);
			}
		}
	}

	void Update(){
		// Reapplied every frame so that tweened alpha values reach the Image.
		color.a = alpha;
		fondo_opaco.color = color;
	}

	public void SetColor(Color new_color){
		color = new_color;
		// Takes only the RGB of new_color and keeps the current alpha.
		color.a = alpha;
	}

	public void ChangeAlphaDiscrete(float final_value){
		_bloom = FindObjectOfType<BloomOptimized> ();
		alpha = final_value;
		_bloom.intensity = Mathf.Lerp (0f, final_bloom_value, final_value);
	}

	public void ChangeAlpha(float final_value, float duration, TweenCallback callback = null){
		// When alpha already equals the target, no tween runs, but the callback still fires at
		// once so callers can continue.
		if(alpha != final_value){
			_bloom = FindObjectOfType<BloomOptimized> ();
			float final_bloom_value2 = Mathf.Lerp (0f, final_bloom_value, final_value);
			// Bloom reaches its target at 75% of the fade, so a duration of 2 finishes bloom at
			// 1.5 s.
			DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value2, duration * 0.75f).SetTarget(_bloom);

			DOTween.To (() => alpha, x => alpha = x, final_value, duration).SetTarget(this).OnComplete(callback);
		}
		else if(callback != null){
			callback ();
		}
	}

	public void ChangeBloomValue(float new_value, float duration = 0f){
		_bloom = FindObjectOfType<BloomOptimized> ();
		if (duration != 0f){
			DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, new_value, duration).SetTarget(_bloom);
		} else {	
			_bloom.intensity = new_value;
		}
	}

	public void OnlyBloomEffect(){
		StartCoroutine ("OnlyBloomCoroutine");
	}

	IEnumerator OnlyBloomCoroutine(){
		_bloom = FindObjectOfType<BloomOptimized> ();

		// Stops running bloom tweens so they don't write intensity alongside the new one.
		DOTween.Kill (_bloom);
		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value, 0.5f).SetTarget(_bloom);
		yield return new WaitForSeconds (0.5f);
		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, 0f, 2.5f).SetTarget(_bloom);
	}

	public void ShineEffect(float duracion = 0.50f){
		StartCoroutine ("ExecuteShineEffect", duracion);
	}

	IEnumerator ExecuteShineEffect(float duracion){
		// The rise takes 25% of the time and the fall 75%. With the default 0.5, that is 0.125 s
		// up, 0.375 s down, and a bloom fall of 0.46875 s.
		float incremento = duracion * 0.25f;
		float decremento = duracion * 0.75f;

		_bloom = FindObjectOfType<BloomOptimized> ();

		DOTween.Kill (_bloom);
		DOTween.Kill (this);

		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value, incremento).SetTarget(_bloom).SetEase(Ease.InExpo);
		DOTween.To (() => alpha, x => alpha = x, 1f, incremento).SetTarget(this).SetEase(Ease.InExpo);

		yield return new WaitForSeconds (incremento);

		DOTween.To (() => alpha, x => alpha = x, 0f, decremento).SetTarget(this);
		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, 0f, decremento * 1.25f).SetTarget(_bloom);
	}

	public void TransicionBasica(Vector2 parametros){
		StartCoroutine ("TransicionBasicaCoroutine", parametros);
	}

	public void OpaqueToOne(float duracion){
		_bloom = FindObjectOfType<BloomOptimized> ();

		DOTween.Kill (_bloom);
		DOTween.Kill (this);

		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value, duracion * 0.75f).SetTarget(_bloom);
		DOTween.To (() => alpha, x => alpha = x, 1f, duracion).SetTarget(this);
	}

	public void OpaqueToZero(float duracion){
		_bloom = FindObjectOfType<BloomOptimized> ();

		DOTween.Kill (_bloom);
		DOTween.Kill (this);

		// Bloom fades over 125% of the alpha fade, so it outlasts the overlay.
		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, 0f, duracion * 1.25f).SetTarget(_bloom);	
		DOTween.To (() => alpha, x => alpha = x, 0f, duracion).SetTarget(this);
	}

	IEnumerator TransicionBasicaCoroutine(Vector2 parametros){
		// parametros.x is the hold time and parametros.y each fade time. For example, (1, 0.5)
		// takes 2 s in total.
		transition_done = false;
		float duracion_entre = parametros.x;
		float duracion_fade = parametros.y;

		OpaqueToOne(duracion_fade);

		yield return new WaitForSeconds(duracion_fade);
		yield return new WaitForSeconds(duracion_entre);

		OpaqueToZero (duracion_fade);

		yield return new WaitForSeconds (duracion_fade);
		transition_done = true;
	}

}
