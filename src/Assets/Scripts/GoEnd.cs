/*
 * When the player enters this trigger, a 1.5-second DOTween raises alpha from 0 to 1 and then
 * loads the BetaEnd scene. Meanwhile Update copies alpha onto the overlay image's colour, keeping
 * its RGB.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GoEnd : EtherealObject {

	public Image fondo_opaco;

	private float alpha;
	
	void OnTriggerEnter2D(Collider2D col){
		if(col.tag == "Player"){
			alpha = 0f;
			DOTween.To (() => alpha, x => alpha = x, 1f, 1.5f).OnComplete(GoNext);
		}

	}

	void GoNext(){
		SceneManager.LoadScene ("BetaEnd");
	}

	void Update(){
		if(alpha != 0f && alpha < 1f){
			fondo_opaco.color = new Color (fondo_opaco.color.r, fondo_opaco.color.g, fondo_opaco.color.b, alpha);
		}
	}


}
