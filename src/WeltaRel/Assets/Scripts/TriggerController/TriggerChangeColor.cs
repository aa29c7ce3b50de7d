/*
 * Invisible one-shot trigger: on the player's first contact it disables its collider, advances the
 * ControlLuz found at Start to its next layer and switches the colour selector to palette
 * numero_paleta.
 */
using UnityEngine;

public class TriggerChangeColor : MonoBehaviour
{
    private ControlLuz control_luz;

    public int numero_paleta;

	void Start ()
    {
        control_luz = FindObjectOfType<ControlLuz>();
        GetComponent<SpriteRenderer>().enabled = false;
	}
	
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            GetComponent<BoxCollider2D>().enabled = false;
            control_luz.ActivarProximoLayer();
            SelectorColoresBase.instance.CambiarPaleta(numero_paleta);
        }
    }
}
