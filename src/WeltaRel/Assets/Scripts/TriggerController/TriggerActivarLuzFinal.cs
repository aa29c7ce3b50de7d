/*
 * Invisible one-shot trigger: on the player's first contact it disables its collider, fades the
 * main camera's background to black over 3 s and turns on luz.
 */
using UnityEngine;
using DG.Tweening;

public class TriggerActivarLuzFinal : MonoBehaviour
{
    public ControlLuz luz;

	// Use this for initialization
	void Start ()
    {
        GetComponent<SpriteRenderer>().enabled = false;
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            GetComponent<BoxCollider2D>().enabled = false;
            Controlador.instance.main_camera.DOColor(Color.black, 3f);
            luz.Encender();
        }
    }
}
