using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class FondoOpaco : MonoBehaviour {

	public float alpha;
	private Image fondo_opaco;
	private Color color;
	private BloomOptimized _bloom;
	private float final_bloom_value = 1f;

	public static FondoOpaco instance;

	public bool transition_done = true;

	private void Awake(){
		if(instance){
			if(instance != this){
				Destroy (this);
			}
		}
		else{
			instance = this;
		}

		fondo_opaco = GetComponent<Image> ();

		if(ValoresGlobales.instance){
			if(ValoresGlobales.instance.coming_from_menu){
				if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo){
					if(ValoresGlobales.instance.global_estado.Length > 0 && ValoresGlobales.instance.global_estado[0] == 1){
						alpha = 1f;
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
		color.a = alpha;
		fondo_opaco.color = color;
	}

	public void SetColor(Color new_color){
		color = new_color;
		color.a = alpha;
	}

	public void ChangeAlphaDiscrete(float final_value){
		_bloom = FindObjectOfType<BloomOptimized> ();
		alpha = final_value;
		_bloom.intensity = Mathf.Lerp (0f, final_bloom_value, final_value);
	}

	public void ChangeAlpha(float final_value, float duration, TweenCallback callback = null){
		if(alpha != final_value){
			_bloom = FindObjectOfType<BloomOptimized> ();
			float final_bloom_value2 = Mathf.Lerp (0f, final_bloom_value, final_value);
			DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value2, duration * 0.75f);

			DOTween.To (() => alpha, x => alpha = x, final_value, duration).OnComplete(callback);
		}
	}

	public void ChangeBloomValue(float new_value, float duration = 0f){
		_bloom = FindObjectOfType<BloomOptimized> ();
		if (duration != 0f){
			DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, new_value, duration);
		} else {	
			_bloom.intensity = new_value;
		}
	}

	public void OnlyBloomEffect(){
		StartCoroutine ("OnlyBloomCoroutine");
	}

	IEnumerator OnlyBloomCoroutine(){
		_bloom = FindObjectOfType<BloomOptimized> ();

		DOTween.Kill (_bloom.intensity);
		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value, 0.5f);
		yield return new WaitForSeconds (0.5f);
		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, 0f, 2.5f);
	}

	public void ShineEffect(float duracion = 0.50f){
		StartCoroutine ("ExecuteShineEffect", duracion);
	}

	IEnumerator ExecuteShineEffect(float duracion){
		float incremento = duracion * 0.25f;
		float decremento = duracion * 0.75f;

		_bloom = FindObjectOfType<BloomOptimized> ();

		DOTween.Kill (_bloom.intensity);
		DOTween.Kill (alpha);

		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value, incremento).SetEase(Ease.InExpo);
		DOTween.To (() => alpha, x => alpha = x, 1f, incremento).SetEase(Ease.InExpo);

		yield return new WaitForSeconds (incremento);

		DOTween.To (() => alpha, x => alpha = x, 0f, decremento);
		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, 0f, decremento * 1.25f);
	}

	public void TransicionBasica(Vector2 parametros){
		StartCoroutine ("TransicionBasicaCoroutine", parametros);
	}

	public void OpaqueToOne(float duracion){
		_bloom = FindObjectOfType<BloomOptimized> ();

		DOTween.Kill (_bloom.intensity);
		DOTween.Kill (alpha);

		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, final_bloom_value, duracion * 0.75f);
		DOTween.To (() => alpha, x => alpha = x, 1f, duracion);
	}

	public void OpaqueToZero(float duracion){
		_bloom = FindObjectOfType<BloomOptimized> ();

		DOTween.Kill (_bloom.intensity);
		DOTween.Kill (alpha);

		DOTween.To (() => _bloom.intensity, x => _bloom.intensity = x, 0f, duracion * 1.25f);	
		DOTween.To (() => alpha, x => alpha = x, 0f, duracion);
	}

	IEnumerator TransicionBasicaCoroutine(Vector2 parametros){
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
