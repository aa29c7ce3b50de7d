/*
 * Shows two credit lines in the Text on this object when MostrarCreditos is called. Each line
 * fades in over 1 s, stays about 4 s more and fades out over 1 s, and the second appears 1 s after
 * the first begins fading. Start must have run first so the Text is cached.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class CreditosController : MonoBehaviour {
	Text text_creditos;

	void Start(){
		text_creditos = GetComponent<Text>();
	}

    public void MostrarCreditos()
    {
        StartCoroutine("CreditosCoroutine");
    }

	IEnumerator CreditosCoroutine(){
		// Alpha starts at zero so the first fade begins from invisible.
		text_creditos.color = new Color(0f,0f,0f,0f);
        text_creditos.text = "a game by\njane doe\nand john roe";
        text_creditos.DOFade(1f, 1f);
        yield return new WaitForSeconds(5f);
        text_creditos.DOFade(0f, 1f);
        yield return new WaitForSeconds(1f);
        text_creditos.text = "www.studio.example";
        text_creditos.DOFade(1f, 1f);
        yield return new WaitForSeconds(5f);
        text_creditos.DOFade(0f, 1f);
    }
}
