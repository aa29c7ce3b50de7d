/*
 * A hidden zone that, when the player enters, becomes the only touched zone among all
 * TriggerKaliZona objects and glides Kino.Mirror.instance to its position over five seconds.
 */
using DG.Tweening;
using UnityEngine;

public class TriggerKaliZona : EtherealObject {

    public bool already_touched;

    protected override void Start() {
        GetComponent<SpriteRenderer>().enabled = false;
        base.Start();
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (already_touched) return;
        if (col.tag == "Player") {
            var zones_kali = FindObjectsOfType<TriggerKaliZona>();
            foreach (var item in zones_kali) {
                item.already_touched = false;
            }
            already_touched = true;

            var target = Kino.Mirror.instance.transform;

            var destin = transform.position;
            // Keeps the target's own z so only x and y move.
            destin.z = target.position.z;
            target.DOKill();
            target.DOMove(destin, 5f);
        }
    }
}
