/*
 * Hides its own sprite at start. When the player leaves the trigger, it disables every child's
 * BoxCollider2D and the door collider, then shrinks the rombos to zero one after another.
 * HideRombosDiscrete zeros them instantly instead.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HideDoorRombo : MonoBehaviour {

	public BoxCollider2D puerta_collider;
	public Transform[] rombos;

	void Awake(){
		GetComponent<SpriteRenderer> ().enabled = false;
	}

	void OnTriggerExit2D(Collider2D collision){
		if(collision.tag == "Player"){
			for(int i = 0; i < transform.childCount; i++){
				transform.GetChild (i).GetComponent<BoxCollider2D> ().enabled = false;
			}

			puerta_collider.enabled = false;
			StartCoroutine ("HideRombosCoroutine");
		}
	}

	public void HideRombosDiscrete(){
		for(int i = 0; i < rombos.Length; i++){
			rombos [i].localScale = Vector3.zero;
		}
	}

	IEnumerator HideRombosCoroutine(){
		int i = 0;
		while(i < rombos.Length){
			rombos [i].DOKill ();
			// Each shrink lasts a random 0.5–1 s and a new one starts every 0.25 s, so the shrinks
			// overlap.
			rombos [i].DOScale (Vector3.zero, UnityEngine.Random.Range (0.50f, 1.00f));
			yield return new WaitForSeconds (0.25f);
			i++;
		}
	}



}
