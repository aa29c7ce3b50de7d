/*
 * Hides its own sprite while the player is inside the trigger. It scales its first child up to
 * 1.75 times that child's starting x scale with an elastic ease, and back when the player leaves.
 */
using UnityEngine;
using DG.Tweening;

public class DetalleEscalarCuandoToca : MonoBehaviour {
	float escala_inicial;
	float escala_final;

	Transform child_sprite;

	void Awake(){
		GetComponent<SpriteRenderer>().enabled = false;
	}

	void Start () {
		child_sprite = transform.GetChild(0);
		escala_inicial = child_sprite.localScale.x;
		escala_final = escala_inicial * 1.75f;
	}

	void OnTriggerEnter2D(Collider2D collision){
		if(collision.tag == "Player"){
			// Killing the running tween first keeps the enter and exit animations from fighting
			// each other.
			child_sprite.DOKill();
			child_sprite.DOScale(escala_final, 1f).SetEase(Ease.OutElastic);
		}
	}

	void OnTriggerExit2D(Collider2D collision){
		if(collision.tag == "Player"){
			child_sprite.DOKill();
			child_sprite.DOScale(escala_inicial, 1f);
		}
	}
}
