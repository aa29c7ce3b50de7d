/*
 * Each frame closes move_speed times deltaTime of the gap to the target's x and y, keeping z; a
 * missing target defaults to the main camera.
 */
using UnityEngine;

public class FollowTargetContinuous : MonoBehaviour {

	public Transform target;
	public float move_speed;

	void Start()
	{
		if (!target) {
			target = Camera.main.transform;
		}
	}

	void Update()
	{
		Vector3 destino = new Vector3 (target.position.x, target.position.y, transform.position.z);
		transform.position += (destino - transform.position) * Time.deltaTime * move_speed;
	}
}
