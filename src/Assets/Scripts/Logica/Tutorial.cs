/*
 * Fades the shared "Interface Tutorial" canvas group in while the player is inside this trigger
 * and out when they leave, for the tutorial picked by tuto_index. The state array in
 * ValoresGlobales marks a tutorial done with 1. Pressing Action while it shows and the game is not
 * paused sets that flag and hides it, and a done tutorial is not shown again.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour {

    public bool is_showing;

    CanvasGroup grupo_tutorial;
    public int tuto_index; //0 - Doble Click, 1 - Trigger Level, 2 - Dust

    void Start() {
        if (ValoresGlobales.instance.tutoriales_estado[tuto_index] == 1) {
            // Disabling only stops Update, and trigger callbacks still run, so they check the
            // state flag again.
            enabled = false;
        }
        grupo_tutorial = GameObject.Find("Interface Tutorial").GetComponent<CanvasGroup>();
        if(tuto_index == 0) { //Si es de doble click..
            grupo_tutorial.transform.GetChild(0).GetComponent<Text>().color = Color.white;
        } else {
            grupo_tutorial.transform.GetChild(0).GetComponent<Text>().color = Color.black;
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if(col.tag == "Player") {
            if (ValoresGlobales.instance.tutoriales_estado[tuto_index] == 0) {
                if(!is_showing) {
                    is_showing = true;
                    ShowTutorial();
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D col) {
        if (col.tag == "Player") {
            if (ValoresGlobales.instance.tutoriales_estado[tuto_index] == 0) {
                if (is_showing) {
                    is_showing = false;
                    HideTutorial();
                }
            }
        }
    }

    public void ShowTutorial() {
        // DOKill stops an unfinished fade so a quick enter and exit doesn't leave two tweens
        // fighting over alpha.
        grupo_tutorial.DOKill();
        grupo_tutorial.DOFade(1f, 0.5f);
    }
    public void HideTutorial() {
        grupo_tutorial.DOKill();
        grupo_tutorial.DOFade(0f, 0.5f);
    }
    void Update() {
        if (ValoresGlobales.instance.tutoriales_estado.Length <= 0) return;
        if (ValoresGlobales.instance.tutoriales_estado[tuto_index] != 0) return;
        if (!is_showing) return;
        if (Controlador.instance.on_pause) return;
        if(Input.GetButtonDown("Action")) {
            ValoresGlobales.instance.tutoriales_estado[tuto_index] = 1;
            HideTutorial();
        }
    }
}
