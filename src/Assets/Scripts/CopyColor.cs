/*
 * Gives this sprite the reference renderer's shared material and its colour. When the reference
 * has a SolidoGeneral, this object registers there so that colours later arrive through SetColor
 * instead of being copied once.
 */
using UnityEngine;

public class CopyColor : MonoBehaviour {
	public SpriteRenderer ref_renderer;
	SpriteRenderer sprite_renderer;

	// Use this for initialization
	void Start () {
		if(ref_renderer){
			sprite_renderer = GetComponent<SpriteRenderer>();
			sprite_renderer.sharedMaterial = ref_renderer.sharedMaterial;
			if(ref_renderer.GetComponent<SolidoGeneral>()){
				ref_renderer.GetComponent<SolidoGeneral>().copy_color_objects.Add(this);
			}else{
				sprite_renderer.color = ref_renderer.color;
			}
		}
	}

	public void SetColor(Color new_color){
		sprite_renderer.color = new_color;
	}
}
