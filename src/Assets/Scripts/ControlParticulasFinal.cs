/*
 * Plays a one-off finale when the player enters this trigger. Time drops to slow motion and is
 * tweened back to normal, a sound and a child particle burst play at the player's x position, and
 * the character is blackened and frozen. When the time tween finishes, SetColors lets the
 * character move but not act, and tweens the camera's background colour and zoom.
 */
using UnityEngine;
using DG.Tweening;

public class ControlParticulasFinal : MonoBehaviour {
	AudioSource _source;
	AudioClip ending_clip;

	void Awake () {
		ending_clip = Resources.Load("Audio/Cinematicas/NivelFinal/ChoqueFinal/jump_1", typeof(AudioClip)) as AudioClip;
	}

	// Use this for initialization
	void Start () {
		GetComponent<SpriteRenderer>().enabled = false;

		_source = gameObject.AddComponent<AudioSource>();
	}

	void OnTriggerEnter2D(Collider2D collision){
		if(collision.tag == "Player"){
			// Disabling the collider stops the sequence from firing again on later contacts.
			GetComponent<BoxCollider2D>().enabled = false;

			Time.timeScale = 0.05f;

			DOTween.To(()=> Time.timeScale, x=> Time.timeScale = x, 1f, 3f).OnComplete(SetColors);

			_source.PlayOneShot(ending_clip);

			// Only x is taken from the player, so the particles keep their own height and depth.
			transform.GetChild(0).transform.position = new Vector3(collision.transform.position.x, transform.GetChild(0).transform.position.y, transform.GetChild(0).transform.position.z);
			transform.GetChild(0).GetComponent<ParticleSystem>().Play();

			Personaje.instance.ChangeColors(Color.black);
			Personaje.instance.NoPuedeMoverse();
		}
	}

	void SetColors(){
		Personaje.instance.PuedeMoverse();
        Personaje.instance.NoPuedeAccionar();
		Controlador.instance.main_camera.DOColor(new Color(0.9f, 0.9f, 0.9f), 1f);
		Controlador.instance.main_camera.DOOrthoSize(50f, 15f);
	}
}
