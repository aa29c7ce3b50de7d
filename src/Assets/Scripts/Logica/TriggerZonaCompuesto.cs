/*
 * A hidden zone that turns off its own BoxCollider2D when the player enters, so later entries no
 * longer reach it.
 */
using UnityEngine;

public class TriggerZonaCompuesto : EtherealObject {

    public PuertaTrigger[] triggers;

    protected override void Start() {
        GetComponent<SpriteRenderer>().enabled = false;
        base.Start();
    }


    void OnTriggerEnter2D(Collider2D col) {
        if (col.tag == "Player") {
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }
}
