/*
 * Abstract base: subclasses configure themselves for a given BoxCollider2D shape.
 */
using UnityEngine;

public abstract class ActionAroundShape : MonoBehaviour {
	public bool can_change_shape;

	public abstract void ConfigureNewShape(BoxCollider2D shape);
}
