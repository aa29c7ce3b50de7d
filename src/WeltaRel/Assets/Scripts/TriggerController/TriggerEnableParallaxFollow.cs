/*
 * Invisible one-shot trigger: on the player's first contact it disables its collider, plays the
 * particles, advances ControlLuz to its next layer and enables every listed BackGroundParallax.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class TriggerEnableParallaxFollow : MonoBehaviour
{
    public ParticleSystem particulas;
    
    private ControlLuz control_luz;

    public BackGroundParallax [] parallax_objects;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            GetComponent<BoxCollider2D>().enabled = false;
            particulas.Play();
            control_luz.ActivarProximoLayer();
            // This trigger only switches the parallax scripts on; it never switches them off.
            foreach(BackGroundParallax p in parallax_objects)
            {
                p.enabled = true;
            }
        }
    }

    private void Start()
    {
        control_luz = FindObjectOfType<ControlLuz>();
        GetComponent<SpriteRenderer>().enabled = false;
    }
}
