/*
 * Fades a UI text in while the player stands inside this trigger and out after they leave. Once
 * the text has been fully visible, later entries are ignored, so it shows only once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TriggerTexto : MonoBehaviour {
    public Text texto;

    bool mostrar, puede_destruir;


    void Start() {
        GetComponent<SpriteRenderer>().enabled = false;
    }


    void OnTriggerEnter2D(Collider2D col) {
        // Exit still clears the flag, so after a full showing the text fades out for good.
        if (puede_destruir) return;
        if (col.tag == "Player") {
            mostrar = true;
        }
    }

    void OnTriggerExit2D(Collider2D col) {
        if (col.tag == "Player") {
            mostrar = false;
        }
    }

    void Update() {
        if (mostrar) {
            if (texto.color.a < 1) {
                // Alpha changes by one unit per second, so a full fade takes about one second.
                texto.color = texto.color + new Color(0, 0, 0, 1) * Time.deltaTime;
            } else {
                puede_destruir = true;
            }
        } else {
            if (texto.color.a > 0) {
                texto.color = texto.color - new Color(0, 0, 0, 1) * Time.deltaTime;
            }
        }
    }
}
