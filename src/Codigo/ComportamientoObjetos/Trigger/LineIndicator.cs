/*
 * Draws two tapered line hints around the player, one for a block that can be jumped through and
 * one for a block that can be dragged. Start builds both LineRenderers, and CanJumpBloque and
 * CanDragBloque reposition them and fade their material alpha with DOTween. Each activating call
 * restarts a short Invoke timer that fades the line out again, so the line stays visible only
 * while callers keep reporting the block. Nothing happens while Personaje.instance is missing.
 */
using DG.Tweening;
using UnityEngine;

public class LineIndicator : MonoBehaviour
{
	// Indicador del Trigger que se puede accionar
	private LineRenderer _lineIndicator;
	// Indicador que se puede mover
	private LineRenderer[] _linesIndicatorDrag;

	void Start()
    {
		Material _materialPrefab = Resources.Load("Materials/LineCanJumpMaterial", typeof(Material)) as Material;
		GameObject father = new GameObject();
		father.name = "CanDragIndicator";

		// Only one drag line is created, and the positioning code writes only to index 0.
		int amount = 1;
		_linesIndicatorDrag = new LineRenderer[amount];

		for (int i = 0; i < amount; i++) {
			GameObject _line = new GameObject();
			_line.name = "DragLine" + i;
			_linesIndicatorDrag[i] = _line.AddComponent<LineRenderer>();
			// Each line has two points: a wide end and a zero-width end.
			_linesIndicatorDrag[i].numPositions = 2;		

			_linesIndicatorDrag[i].startWidth = 0.15f;
			_linesIndicatorDrag[i].endWidth = 0.15f;
			_linesIndicatorDrag[i].material = _materialPrefab;
		}

		GameObject __line = new GameObject();
		__line.name = "CanJumpIndicator";
		// This LineRenderer is placed on its own new GameObject, not on this component's object.
		_lineIndicator = __line.AddComponent<LineRenderer>();
		_lineIndicator.numPositions = 2;
		_lineIndicator.material = _materialPrefab;
		_lineIndicator.material.color = Color.white;
	}

	/// <summary>
	/// Called by name through Invoke when the activation timer runs out.
	/// </summary>
	void DeactivateJumpEffect() {
		CanJumpBloque(false);
	}

	void DeactivateDragEffect() {
		CanDragBloque(false);
	}

	/// <summary>
	/// When activate_effect is true, _transform must be the block and must not be null, because its
	/// position decides the side of the hint.
	/// </summary>
	public void CanDragBloque(bool activate_effect, Transform _transform = null) {
		int amount = 1;

		if (Personaje.instance) {
			Personaje target = Personaje.instance;
			if (activate_effect) {
				// Cancelling before Invoke restarts the 0.25 s countdown on each call, so the
				// fade-out comes only 0.25 s after the last activating call.
				CancelInvoke("DeactivateDragEffect");
				Invoke("DeactivateDragEffect", 0.25f);
				// Si no esta prendido se prende
				for (int i = 0; i < amount; i++) {
					// The fade-in starts only when the line is fully transparent, so repeated
					// calls don't restart a running tween.
					if (_linesIndicatorDrag[i].material.color.a == 0) {
						_linesIndicatorDrag[i].material.DOKill();
						_linesIndicatorDrag[i].material.DOFade(1, 0.25f);
					}
				}
				
				// In horizontal movement the hint goes above or below the player, and otherwise it
				// goes left or right.
				if (target.tipo_actual == Personaje.tipo_movimiento.horizontal) {					
					// For example, with the player at y=5 above the block, the line runs from
					// y=5.5 (width 0.5) to y=6.5 (width 0), so the wedge points away from the
					// block.
					if (target.transform.position.y > _transform.position.y) {
						// Reposicionamiento indicador superior
						_linesIndicatorDrag[0].startWidth = 0.5f;
						_linesIndicatorDrag[0].endWidth = 0;
						float y = target.transform.position.y + 1;
						float x = target.transform.position.x;
						Vector3 direccion = new Vector3(x, y, target.transform.position.z) + Vector3.down * 0.5f;
						Vector3 direccion2 = new Vector3(x, y, target.transform.position.z) + Vector3.up * 0.5f;
						_linesIndicatorDrag[0].SetPosition(0, direccion);
						_linesIndicatorDrag[0].SetPosition(1, direccion2);			
					} else {						
						// Reposicionamiento indicador inferior
						_linesIndicatorDrag[0].startWidth = 0.5f;
						_linesIndicatorDrag[0].endWidth = 0;
						float y = target.transform.position.y - 1;
						float x = target.transform.position.x;
						Vector3 direccion = new Vector3(x, y, target.transform.position.z) + Vector3.up * 0.5f;
						Vector3 direccion2 = new Vector3(x, y, target.transform.position.z) + Vector3.down * 0.5f;
						_linesIndicatorDrag[0].SetPosition(0, direccion);
						_linesIndicatorDrag[0].SetPosition(1, direccion2);	
					}
				} else {
					if (target.transform.position.x < _transform.position.x) {
						// Reposicionamiento indicador derecha
						_linesIndicatorDrag[0].startWidth = 0.5f;
						_linesIndicatorDrag[0].endWidth = 0;
						float y = target.transform.position.y;
						float x = target.transform.position.x - 1;
						Vector3 direccion = new Vector3(x, y, target.transform.position.z) + Vector3.right * 0.5f;
						Vector3 direccion2 = new Vector3(x, y, target.transform.position.z) + Vector3.left * 0.5f;
						_linesIndicatorDrag[0].SetPosition(0, direccion);
						_linesIndicatorDrag[0].SetPosition(1, direccion2);
					} else {
						// Reposicionamiento indicador izquierda
						_linesIndicatorDrag[0].startWidth = 0.5f;
						_linesIndicatorDrag[0].endWidth = 0;
						float y = target.transform.position.y;
						float x = target.transform.position.x + 1;
						Vector3 direccion = new Vector3(x, y, target.transform.position.z) + Vector3.left * 0.5f;
						Vector3 direccion2 = new Vector3(x, y, target.transform.position.z) + Vector3.right * 0.5f;
						_linesIndicatorDrag[0].SetPosition(0, direccion);
						_linesIndicatorDrag[0].SetPosition(1, direccion2);
					}
				}


			} else {
				for (int i = 0; i < amount; i++) {
					_linesIndicatorDrag[i].material.DOKill();
					_linesIndicatorDrag[i].material.DOFade(0, 0.25f);
				}
			}

		}
	}

	/// <summary>
	/// When activate_effect is true, _transform must not be null and must have a BoxCollider2D.
	/// </summary>
	public void CanJumpBloque(bool activate_effect, Transform _transform = null) {
		if(Personaje.instance) {
			Personaje target = Personaje.instance;

			if (activate_effect) {
				CancelInvoke("DeactivateJumpEffect");
				// This timer is shorter than the drag timer, so the jump hint fades 0.15 s after
				// the last activating call.
				Invoke("DeactivateJumpEffect", 0.15f);
				// Si no esta prendido se prende
				if(_lineIndicator.material.color.a == 0) {
					_lineIndicator.material.DOKill();
					_lineIndicator.material.DOFade(1, 0.25f);
				}

				BoxCollider2D _collider = _transform.GetComponent<BoxCollider2D>();
				// Scaling the collider size gives the block's extent in world units.
				float x_size = _collider.size.x * _transform.localScale.x;
				float y_size = _collider.size.y * _transform.localScale.y;

				// Bloque para tipo agua
				if (target.tipo_actual == Personaje.tipo_movimiento.horizontal) {
					// The wide end is at the top when the player is above the block and at the
					// bottom when the player is below it.
					if (target.transform.position.y > _transform.position.y) {
						_lineIndicator.startWidth = 0.5f;
						_lineIndicator.endWidth = 0;
					} else {
						_lineIndicator.startWidth = 0;
						_lineIndicator.endWidth = 0.5f;
					}
					float y = _transform.position.y;
					float x = target.transform.position.x;
					// For example, a block at y=3 with collider height 2 and scale 1.5 gives
					// y_size=3, so the line spans y=4.5 to y=1.5 at the player's x.
					Vector3 direccion = new Vector3(x, y, target.transform.position.z) + Vector3.up * (y_size / 2);
					Vector3 direccion2 = new Vector3(x, y, target.transform.position.z) + Vector3.down * (y_size / 2);

					_lineIndicator.SetPosition(0, direccion);
					_lineIndicator.SetPosition(1, direccion2);
				} else {
					if (target.transform.position.x > _transform.position.x) {
						_lineIndicator.startWidth = 0.5f;
						_lineIndicator.endWidth = 0;
					} else {
						_lineIndicator.startWidth = 0;
						_lineIndicator.endWidth = 0.5f;
					}
					float y = target.transform.position.y;
					// The line crosses the block's full width at the player's height.
					float x = _transform.position.x;
					Vector3 direccion = new Vector3(x, y, target.transform.position.z) + Vector3.right * (x_size / 2);
					Vector3 direccion2 = new Vector3(x, y, target.transform.position.z) + Vector3.left * (x_size / 2);

					_lineIndicator.SetPosition(0, direccion);
					_lineIndicator.SetPosition(1, direccion2);
				}


			} else {
				_lineIndicator.material.DOKill();
				_lineIndicator.material.DOFade(0, 0.25f);
			}
		}
		
	}
}
