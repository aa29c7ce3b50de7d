/*
 * Bobs the object 0.25 above and below its start height, and on the player's first touch sets the
 * player's check_grow, shrinks the object and plays an expanding, fading effect on its Efecto
 * child.
 */
using DG.Tweening;
using UnityEngine;

public class TriggerGrow : MonoBehaviour {

    public bool activado;
    GameObject efecto;
    float pos_origen;

    void Start() {
        pos_origen = transform.position.y;
        efecto = transform.FindChild("Efecto").gameObject;
        // Integer Random.Range excludes the max, so rnd is 0 or 1 and the first direction is a
        // coin flip.
        int rnd = Random.Range(0, 2);
        if (rnd == 0) MoveUp();
        else MoveDown();
    }

    void MoveUp() {
        var pos = pos_origen + 0.25f;
        // MoveUp and MoveDown chain each other through OnComplete, so the bob loops with no end.
        transform.DOMoveY(pos, 1f).OnComplete(MoveDown);
    }
    void MoveDown() {
        var pos = pos_origen - 0.25f;
        transform.DOMoveY(pos, 1f).OnComplete(MoveUp);
    }

    void OnTriggerEnter2D(Collider2D col) {
        // activado blocks repeats until Desactivar clears it.
        if (activado) return;
        if (col.tag == "Player") {
            activado = true;
            col.gameObject.GetComponent<Personaje>().check_grow = true;
            transform.DOScale(new Vector3(.25f, .25f, 1f), 1f).SetEase(Ease.InOutElastic);
            ActivarEfecto();
        }
    }

    public void Desactivar() {
        activado = false;
        transform.DOScale(new Vector3(.75f, .75f, .75f), 1f).SetEase(Ease.InOutElastic);
    }

    void ActivarEfecto() {
        efecto.transform.DOScale(new Vector3(4f, 4f, 4f), 0.5f).SetEase(Ease.Linear);
        efecto.GetComponent<Renderer>().material.DOFade(0f, 1f).SetEase(Ease.Linear).OnComplete(Terminar);
    }
    void Terminar() {
        efecto.transform.localScale = Vector3.zero;
        efecto.GetComponent<Renderer>().material.color = GetComponent<Renderer>().material.color;
    }
}
