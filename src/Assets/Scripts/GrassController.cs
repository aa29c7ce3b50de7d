/*
 * Places a grass blade on a random face of a solid and keeps it parented there, then bends the
 * blade while the player walks through it. SetUpGrass first rotates the blade, places it and
 * parents it to the chosen face. It returns false if the spot is already taken. Otherwise it picks
 * a random height and links the blade's colour to the solid. Awake must run before SetUpGrass,
 * because it caches the sprite child. The trigger callbacks share current_collider: enter sets it,
 * stay reads it to compute the bend, and exit clears it and tweens the blade back upright.
 */
using DG.Tweening;
using UnityEngine;

public class GrassController : MonoBehaviour {

	/// <summary>
	/// First child. It carries the SpriteRenderer, and its own first child carries a CopyColor.
	/// </summary>
	private Transform sprite;
	/// <summary>
	/// The player's transform, set on trigger enter and cleared on exit.
	/// </summary>
	private Transform current_collider;

	public SolidoGeneral solido_ref;
	/// <summary>
	/// Horizontal for top and bottom faces, vertical for side faces. It is compared with the
	/// player's current movement type.
	/// </summary>
	private Personaje.tipo_movimiento tipo;
	/// <summary>
	/// The sprite's rotation just after setup. Exit tweens back to it.
	/// </summary>
	private Vector3 initial_euler;

	void Awake () {
		sprite = transform.GetChild (0);
	}

	/// <summary>
	/// Reverses SetUpGrass's linking: it drops the solid, unparents, and stops the colour copying.
	/// </summary>
	public void UnAttach(){
		solido_ref = null;
		transform.parent = null;
		sprite.GetChild (0).GetComponent<CopyColor> ().ref_renderer = null;
	}

	public SpriteRenderer GetSprite(){
		return sprite.GetComponent<SpriteRenderer> ();
	}

	/// <summary>
	/// On a false return, solido_ref, the rotation, the position and the parent have already been
	/// changed.
	/// </summary>
	public bool SetUpGrass(SolidoGeneral new_solido_ref){
		solido_ref = new_solido_ref;

		Vector3 scale = solido_ref.transform.localScale;

		float new_x = 0f;
		float new_y = 0f;
		// 0.1 less than the solid's z, so the blade sits on a separate depth from it.
		float new_z = new_solido_ref.transform.position.z - 0.1f;

		// The int overload excludes the max, giving 0–3: 0 top, 1 bottom (180°), 2 right (270°), 3
		// left (90°).
		switch (UnityEngine.Random.Range (0, 4)) {

		case 0: 
			tipo = Personaje.tipo_movimiento.horizontal;
			transform.eulerAngles = new Vector3 (0f, 0f, 0f);
			transform.position = solido_ref.transform.position;

			// Negates the current x scale, so repeated setups toggle the mirroring.
			Vector3 scale_t = transform.localScale;
			scale_t.x = -scale_t.x;
			transform.localScale = scale_t;

			// Treats the solid's localScale as its size. For example, scale.y 2 with centre y 0
			// puts the blade at y 1.5, which is half the height plus 0.5.
			new_y = transform.position.y + (scale.y / 2f + 0.5f);
			// Random offset along the face. For example, scale.x 4 gives an offset in [-2, 2].
			new_x = transform.position.x + UnityEngine.Random.Range (-(scale.x / 2f), scale.x / 2f);

			transform.position = new Vector3 (new_x, new_y, new_z);

			transform.parent = solido_ref.transform;
			break;
		case 1:
			tipo = Personaje.tipo_movimiento.horizontal;
			transform.eulerAngles = new Vector3 (0f, 0f, 180f);
			transform.position = solido_ref.transform.position;

			new_y = transform.position.y - (scale.y / 2f + 0.5f);
			new_x = transform.position.x + UnityEngine.Random.Range (-(scale.x / 2f), scale.x / 2f);

			transform.position = new Vector3 (new_x, new_y, new_z);
			transform.parent = solido_ref.transform;
			break;
		case 2:
			tipo = Personaje.tipo_movimiento.vertical;
			transform.eulerAngles = new Vector3 (0f, 0f, 270f);
			transform.position = solido_ref.transform.position;

			new_y = transform.position.y + UnityEngine.Random.Range (-(scale.y / 2f), scale.y / 2f);
			new_x = transform.position.x + (scale.x / 2f + 0.5f);

			transform.position = new Vector3 (new_x, new_y, new_z);

			transform.parent = solido_ref.transform;
			break;
		case 3:
			tipo = Personaje.tipo_movimiento.vertical;
			transform.eulerAngles = new Vector3 (0f, 0f, 90f);
			transform.position = solido_ref.transform.position;

			// scale_t was declared in case 0, and switch sections share one scope, so here it is
			// only assigned.
			scale_t = transform.localScale;
			scale_t.x = -scale_t.x;
			transform.localScale = scale_t;

			new_y = transform.position.y + UnityEngine.Random.Range (-(scale.y / 2f), scale.y / 2f);
			new_x = transform.position.x - (scale.x / 2f + 0.5f);

			transform.position = new Vector3 (new_x, new_y, new_z);

			transform.parent = solido_ref.transform;
			break;
		}

		// Any collider in the layer mask 256 inside a 0.5×0.5 box at the spot rejects it.
		if(Physics2D.OverlapBox (transform.position, new Vector2(0.5f, 0.5f), 0f, 256)){
			return false;
		}

		float alto = 0f;

		// In limbo the height is 0.35–0.75. Elsewhere, Range(0,5)<3 gives a 3-in-5 chance of a
		// short 0.25–0.35 blade, and otherwise 0.25–0.65.
		if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo){
			alto = UnityEngine.Random.Range (0.35f, 0.75f);
		} else if(UnityEngine.Random.Range(0, 5) < 3){
			alto = UnityEngine.Random.Range (0.25f, 0.35f);
		}
		else{
			alto = UnityEngine.Random.Range (0.25f, 0.65f);
		}

		sprite.gameObject.SetActive (true);
		sprite.transform.localScale = new Vector3 (0.1f, alto, 1f);

		// Recorded after setup so that exit can restore this pose.
		initial_euler = sprite.localEulerAngles;

		// The CopyColor child now follows the solid's renderer.
		sprite.GetChild (0).GetComponent<CopyColor> ().ref_renderer = solido_ref.GetComponent<SpriteRenderer> ();
		return true;
	}

	void OnTriggerEnter2D(Collider2D collision){
		if(collision.tag == "Player"){
			current_collider = collision.transform;
			// Stops any return tween, so it cannot fight the angles set in OnTriggerStay2D.
			sprite.DOKill ();
		}
	}

	void OnTriggerExit2D(Collider2D collision){
		if (collision.tag == "Player") {
			current_collider = null;
			sprite.DOLocalRotate (initial_euler, 1f);
		}
	}

	void OnTriggerStay2D(Collider2D collision){
		if(collision.tag != "Player") return;
		// Vector3.Lerp clamps dist / max_dist to [0, 1], so a player 1 unit or more away gives the
		// full bend.
		float dist = Vector2.Distance (current_collider.position, transform.position);
		float max_dist = 1f;

		// The blade bends only when the player's movement type matches its orientation.
		if(Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal && tipo == Personaje.tipo_movimiento.horizontal){
			if (current_collider.position.x < transform.position.x) {
				// With the player on the lower-x side, dist 0 gives 359°, dist 0.5 gives 314.5°
				// and dist 1 gives 270°. The other side runs from 1° to 90°.
				sprite.localEulerAngles = Vector3.Lerp (new Vector3 (0f, 0f, 359f), new Vector3 (0f, 0f, 270f), dist / max_dist);
			} else if (current_collider.position.x > transform.position.x) {
				sprite.localEulerAngles = Vector3.Lerp (new Vector3 (0f, 0f, 1f), new Vector3 (0f, 0f, 90f), dist / max_dist);
			} else {
				// When the positions are equal, the blade snaps to 90° or 270°, whichever half its
				// current angle is in.
				if(sprite.localEulerAngles.z <= 90f){
					sprite.localEulerAngles = new Vector3 (0f, 0f, 90f);
				}
				else{
					sprite.localEulerAngles = new Vector3 (0f, 0f, 270f);
				}
			}
		}

		else if(Personaje.instance.tipo_actual == Personaje.tipo_movimiento.vertical && tipo == Personaje.tipo_movimiento.vertical){
			// Same angles as the horizontal case, but comparing y positions.
			if (current_collider.position.y < transform.position.y) {
				sprite.localEulerAngles = Vector3.Lerp (new Vector3 (0f, 0f, 359f), new Vector3 (0f, 0f, 270f), dist / max_dist);
			} else if (current_collider.position.y > transform.position.y) {
				sprite.localEulerAngles = Vector3.Lerp (new Vector3 (0f, 0f, 1f), new Vector3 (0f, 0f, 90f), dist / max_dist);
			} else {
				if(sprite.localEulerAngles.z <= 90f){
					sprite.localEulerAngles = new Vector3 (0f, 0f, 90f);
				}
				else{
					sprite.localEulerAngles = new Vector3 (0f, 0f, 270f);
				}
			}
		}
	}



}
