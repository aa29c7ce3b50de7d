/*
 * Singleton that, on each Assign call, has a one-in-ten chance to hand the given collider to the
 * first child ActionAroundShape free to take a new shape. A second instance destroys its own
 * GameObject in Awake.
 */
using UnityEngine;

public class ControladorAroundShape : MonoBehaviour {
	ActionAroundShape[] shapes;

	public static ControladorAroundShape instance;

	void Awake(){
		if(instance){
			if(instance != this){
				Destroy(this.gameObject);
			}
		}else{
			instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		shapes = new ActionAroundShape[transform.childCount];
		for(int i = 0; i<transform.childCount;i++){
			shapes[i] = transform.GetChild(i).GetComponent<ActionAroundShape>();
		}
	}

	public void Assign(BoxCollider2D collider){
		// The integer Random.Range excludes its upper bound, so 0 comes up one time in ten. The
		// null check covers calls made before Start has built the array.
		if(shapes != null && Random.Range(0,10) == 0){
			for(int i = 0; i < shapes.Length;i++){
				if(shapes[i].can_change_shape){
					shapes[i].ConfigureNewShape(collider);
					break;
				}
			}
		}
	}
}
