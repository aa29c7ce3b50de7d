/*
 * Makes this object trace a path around a box collider, leaving a trail. ConfigureNewShape picks
 * either a four-corner rectangle loop or a ten-point zig-zag along the collider's longer side.
 * MoveAround then walks those points back and forth, following the collider if it moves, until it
 * randomly stops at an end. Afterwards the trail shrinks away and the object is marked free again.
 * Two seconds later it reuses the same shape, unless it has been given a new one meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class DanceAroundShape : ActionAroundShape {
	public BoxCollider2D current_shape;
	Vector3[] points;
	int cantidad_puntos;
	float duracion_from = 1f;
	float duracion_to = 2f;

	bool move_around = false;
	TrailRenderer _renderer;

	Vector3 position_on_configuration;

	public enum tipo_movimiento {zig_zag, around}
	public tipo_movimiento tipo_actual;

	void Start(){
		_renderer = GetComponent<TrailRenderer>();
		can_change_shape = true;
	}

	public override void ConfigureNewShape(BoxCollider2D shape){
		// Random.Range(0,2) yields 0 or 1, so each mode has even odds.
		tipo_actual = (Random.Range(0,2) == 0) ? tipo_movimiento.around : tipo_movimiento.zig_zag;
		// Cancelling the pending reuse stops the old shape from restarting over the new one.
		CancelInvoke("UseSame");
		can_change_shape = false;
		current_shape = shape;
		// Points are built around the collider's current position; MoveAround adds any later
		// displacement as an offset.
		position_on_configuration = current_shape.transform.position;

		float offset_puntos = 0.15f;
		switch(tipo_actual){
			case tipo_movimiento.around:
			cantidad_puntos = 4;
			points = new Vector3[cantidad_puntos];

			// Corners sit 0.075 beyond each side, so a 2x1 collider gives a 2.15x1.15 rectangle.
			float bx = offset_puntos + current_shape.size.x * current_shape.transform.localScale.x;
			float by = offset_puntos + current_shape.size.y * current_shape.transform.localScale.y;
			points[0] = position_on_configuration - Vector3.right * bx / 2f + Vector3.up * by / 2f;
			points[1] = position_on_configuration + Vector3.right * bx / 2f + Vector3.up * by / 2f;
			points[2] = position_on_configuration + Vector3.right * bx / 2f - Vector3.up * by / 2f;
			points[3] = position_on_configuration - Vector3.right * bx / 2f - Vector3.up * by / 2f;

			break;
			case tipo_movimiento.zig_zag:
			cantidad_puntos = 10;
			points = new Vector3[cantidad_puntos];

			float ancho = current_shape.size.x * current_shape.transform.localScale.x;
			float alto = current_shape.size.y * current_shape.transform.localScale.y;

			Vector3 start_point = Vector3.zero;
			float jump = 0f;
			if(ancho > alto){
				start_point = current_shape.transform.position - Vector3.right * ancho / 2f;
				// Points step along the longer axis at a tenth of its length, so width 5 gives x
				// offsets 0, 0.5 and so on up to 4.5 from the left edge.
				jump = ancho / cantidad_puntos;
			}else{
				start_point = current_shape.transform.position - Vector3.up * alto / 2f;
				jump = alto / cantidad_puntos;
			}

			for(int i = 0; i < cantidad_puntos; i++){
				if(ancho > alto){
					points[i].x = start_point.x + i * jump;
					// Even points fall below the centre line and odd points above, each 0.25 to
					// 0.5 beyond the half height.
					points[i].y = (i % 2 == 0) ? start_point.y - (alto / 2f + Random.Range(0.25f, 0.5f)) : start_point.y + (alto / 2f + Random.Range(0.25f, 0.5f));
				}else{
					points[i].y = start_point.y + i * jump;
					points[i].x = (i % 2 == 0) ? start_point.x - (ancho / 2f + Random.Range(0.25f, 0.5f)) : start_point.x + (ancho / 2f + Random.Range(0.25f, 0.5f));
				}
			}

			break;
			default:
			break;
		}
		ExecuteMovingAround();
	}

	void OnDestroy(){
		StopAllCoroutines();
	}

	public void StopMovingAround(){
		move_around = false;
	}

	void ExecuteMovingAround(){
		move_around = true;
		StartCoroutine("MoveAround");
	}

	IEnumerator MoveAround(){
		int index = 0;
		// The starting end and whether the first hop goes in front of or behind the collider are
		// both random.
		bool front_side = (Random.Range(0,2) == 0) ? true : false;
		bool creciente = (Random.Range(0,2) == 0) ? true : false;
		if(creciente){
			index = 0;
		}else{
			index = points.Length - 1;
		}
		// A zero trail time avoids drawing a streak for the jump to the first point.
		_renderer.time = 0f;
		transform.position = points[index];
		while(move_around){
			Vector3 current_offset = current_shape.transform.position - position_on_configuration;

			float duracion = Random.Range(duracion_from, duracion_to);
			_renderer.time = duracion * 0.25f;
			Vector3 nueva_pos = points[index] + current_offset;
			// Depth alternates each hop between 1 above and 1 below the collider's z. It is
			// applied before the tween, so the tween itself only changes x and y.
			nueva_pos.z = (front_side) ? current_shape.transform.position.z + 1f : current_shape.transform.position.z - 1f;
			transform.position = new Vector3(transform.position.x,transform.position.y,nueva_pos.z);
			front_side = !front_side;
			transform.DOMove(nueva_pos, duracion).SetEase(Ease.Linear);
			yield return new WaitForSeconds(duracion);

			// Values 0 to 10 are 11 of 50, a 22% chance per hop to reverse direction.
			if(Random.Range(0,50) <= 10){
				creciente = !creciente;
			}

			if(creciente){
				index++;
			}else{
				index--;
			}
			// Stepping past either end moves the index back one step and reverses direction. At
			// such an end there is then an even chance to stop the loop.
			if(index == points.Length || index == -1){
				if(creciente){
					creciente = false;
					index--;
				}else{
					creciente = true;
					index++;
				}
				if(Random.Range(0,2) == 0){
					StopMovingAround();
				}
			}
		}
		// The trail time drains with frame time before the object is released for a new shape.
		while(_renderer.time > 0){
			_renderer.time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		can_change_shape = true;
		Invoke("UseSame", 2f);
	}

	/// <summary>
	/// Reruns on the previous collider only if no new configuration has claimed this object and the
	/// collider still exists.
	/// </summary>
	void UseSame(){
		if (can_change_shape && current_shape)
		{
			can_change_shape = false;
			ExecuteMovingAround();
		}
	}
}
