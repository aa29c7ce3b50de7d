/*
 * Draws a rectangular outline around a movable block and a second line that marks the path the
 * block can travel. Awake sizes the outline from the block's BoxCollider2D and scale, then picks
 * the block type from which mover components are present and builds the path line for that type.
 * Update redraws the outline whenever the transform changes, or every frame for MoveOnNega blocks.
 * For those blocks it also raycasts for walls on layer 8 and passes the resulting movement limits
 * to MoveOnNega. Rotation events from Personaje fade the path line out and back in, and the
 * Highlight methods recolour every line.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MovableOutline : MonoBehaviour
{
    /// <summary>
    /// Closed rectangle outline, placed on this GameObject itself.
    /// </summary>
    LineRenderer _line1;
    /// <summary>
    /// Path line on a child object; for on_trigger_y_negativo blocks it shows the MoveOnNega track.
    /// </summary>
    LineRenderer _line2;
    /// <summary>
    /// Exists only for on_trigger_y_negativo blocks, where it shows the MoveWithTrigger path next
    /// to the MoveOnNega track.
    /// </summary>
    LineRenderer _line3;
    /// <summary>
    /// World-space width and height of the block (collider size times local scale), refreshed by
    /// UpdateBoundaries.
    /// </summary>
    public float ancho;
    public float alto;
    public float tamanio_x;
    public float tamanio_y;

    /// <summary>
    /// Half of this value extends the trigger path past the block; it is taken from localScale
    /// rather than from the collider size.
    /// </summary>
    float ancho_linea_trigger;
    /// <summary>
    /// The outline's five corners, with the last equal to the first so the loop closes.
    /// </summary>
    Vector3[] posiciones = null;
    /// <summary>
    /// Two endpoints for _line2, before current_offset is applied.
    /// </summary>
    Vector3[] posiciones2 = null;
    Vector3[] posiciones3 = null;

    public tipo_bloque_movimiento current_tipo_bloque;

    public enum tipo_bloque_movimiento
    {
        on_trigger,
        on_complete,
        on_negativo,
        on_trigger_y_negativo
    }
    Vector3 desplazamiento;

    MoveOnCompletedZone move_on_completed_zone;
    MoveWithTrigger move_on_trigger;

    MoveOnNega move_on_nega;
    /// <summary>
    /// Axis that the trigger path runs along; Update keeps the other coordinate locked to the
    /// block.
    /// </summary>
    MoveOnNega.MovementDirection movimiento_trigger;
    /// <summary>
    /// Added to the stored path endpoints each time Update redraws them; nothing in this class sets
    /// it after Awake.
    /// </summary>
    public Vector3 current_offset;
    void Awake()
    {
        // GetComponent returns the first MovableOutline on the object, so any later copy removes
        // itself and only one set of lines is built.
        if (GetComponent<MovableOutline>() != this)
        {
            Destroy(this);
            return;
        }

        current_offset = Vector3.zero;

        UpdateBoundaries();
        posiciones = new Vector3[5];
        // Corners run top-left, top-right, bottom-right, bottom-left along the block's own right
        // and up axes, shifted 0.1 toward negative z.
        posiciones[0] = transform.position - transform.right * (ancho / 2) + transform.up * (alto / 2) - Vector3.forward * 0.1f;
        posiciones[1] = transform.position + transform.right * (ancho / 2) + transform.up * (alto / 2) - Vector3.forward * 0.1f;
        posiciones[2] = transform.position + transform.right * (ancho / 2) - transform.up * (alto / 2) - Vector3.forward * 0.1f;
        posiciones[3] = transform.position - transform.right * (ancho / 2) - transform.up * (alto / 2) - Vector3.forward * 0.1f;
        posiciones[4] = posiciones[0];

        _line1 = gameObject.AddComponent<LineRenderer>();
        _line1.startWidth = 0.075f;
        _line1.endWidth = 0.075f;
        _line1.material = Resources.Load("Materials/BlackSprite", typeof(Material)) as Material;
        _line1.numPositions = 5;
        for (int i = 0; i < 5; i++)
        {
            _line1.SetPosition(i, posiciones[i]);
        }

        GameObject _new = new GameObject();
        _new.transform.position = transform.position;
        _new.transform.parent = transform;
        // The path line goes on a child because a GameObject can hold only one LineRenderer, and
        // _line1 already uses this one.
        _line2 = _new.AddComponent<LineRenderer>();
        _line2.startWidth = 0.1f;
        _line2.endWidth = 0.1f;
        _line2.material = _line1.material;
        posiciones2 = new Vector3[2];


        // Unsubscribed in OnDestroy so the static event does not keep calling a destroyed block.
        Personaje.OnRotate += UpdateLineOnRotation;
        move_on_nega = GetComponent<MoveOnNega>();
        move_on_trigger = GetComponent<MoveWithTrigger>();
        move_on_completed_zone = GetComponent<MoveOnCompletedZone>();

        // MoveOnNega is checked first, so a block with it never gets the on_complete type even if
        // it also has MoveOnCompletedZone.
        if (move_on_nega)
        {
            if (move_on_trigger)
            {
                current_tipo_bloque = tipo_bloque_movimiento.on_trigger_y_negativo;
                GameObject _new2 = new GameObject();
                _new2.transform.position = transform.position;
                _new2.transform.parent = transform;
                _line3 = _new2.AddComponent<LineRenderer>();
                _line3.startWidth = 0.1f;
                _line3.endWidth = 0.1f;
                _line3.material = _line1.material;
                posiciones3 = new Vector3[2];
                UpdateMovementLine();
            }
            else
            {
                current_tipo_bloque = tipo_bloque_movimiento.on_negativo;
            }
            
        }
        else if (move_on_completed_zone)
        {
            current_tipo_bloque = tipo_bloque_movimiento.on_complete;
            desplazamiento = move_on_completed_zone.desplazamiento;
            // A purely horizontal shift extends by half the width, any other by half the height.
            // Example: desplazamiento (3,0,0) and ancho 2 give a line from position−(1,0) to
            // position+(4,0), covering the block's start and end footprints, 0.1 behind in z.
            if (Mathf.Abs(desplazamiento.normalized.x) == 1)
            {
                posiciones2[0] = transform.position + Vector3.forward * 0.1f - desplazamiento.normalized * (ancho / 2);
                posiciones2[1] = transform.position + Vector3.forward * 0.1f + desplazamiento.normalized * (ancho / 2) + desplazamiento;
            }
            else
            {
                posiciones2[0] = transform.position + Vector3.forward * 0.1f - desplazamiento.normalized * (alto / 2);
                posiciones2[1] = transform.position + Vector3.forward * 0.1f + desplazamiento.normalized * (alto / 2) + desplazamiento;
            }

            _line2.SetPositions(posiciones2);
        }
        else if (move_on_trigger)
        {
            current_tipo_bloque = tipo_bloque_movimiento.on_trigger;
            UpdateMovementLine();
        }
    }

    public void UpdateBoundaries()
    {
        BoxCollider2D _box = GetComponent<BoxCollider2D>();

        ancho = _box.size.x * transform.localScale.x;
        alto = _box.size.y * transform.localScale.y;
    }

    /// <summary>
    /// Requires a MoveWithTrigger component. It draws from the trailing edge of the block to the
    /// far edge after the move, on _line3 when MoveOnNega owns _line2 and on _line2 otherwise.
    /// </summary>
    public void UpdateMovementLine()
    {
        LineRenderer _working_line = move_on_nega ? _line3 : _line2;
        Vector3[] _working_position = move_on_nega ? posiciones3 : posiciones2;

        desplazamiento = move_on_trigger.traslation;
        // The stored translation is mirrored when the trigger moves in its negative sense, so the
        // line points where the block will actually go.
        if (!move_on_trigger.positive)
        {
            desplazamiento *= -1;
        }

        if (Mathf.Abs(desplazamiento.normalized.x) == 1)
        {
            ancho_linea_trigger = transform.localScale.x;
            movimiento_trigger = MoveOnNega.MovementDirection.horizontal;

            _working_position[0] = transform.position + Vector3.forward * 0.1f - desplazamiento.normalized * (ancho_linea_trigger / 2f);
            _working_position[1] = transform.position + Vector3.forward * 0.1f + desplazamiento.normalized * (ancho_linea_trigger / 2f) + desplazamiento;
        }
        else
        {
            ancho_linea_trigger = transform.localScale.y;
            movimiento_trigger = MoveOnNega.MovementDirection.vertical;

            _working_position[0] = transform.position + Vector3.forward * 0.1f - desplazamiento.normalized * (ancho_linea_trigger / 2);
            _working_position[1] = transform.position + Vector3.forward * 0.1f + desplazamiento.normalized * (ancho_linea_trigger / 2) + desplazamiento;
        }

        _working_line.SetPositions(_working_position);
    }

    void OnDestroy()
    {
        Personaje.OnRotate -= UpdateLineOnRotation;
    }

    void UpdateLineOnRotation(int tipo)
    {
        // Stopping by name works here because the coroutine is also started by name, and a new
        // rotation restarts the fade instead of running two at once.
        StopCoroutine("ChangeLineCoroutine");
        StartCoroutine("ChangeLineCoroutine", tipo);
    }

    IEnumerator ChangeLineCoroutine(int tipo)
    {
        // Only the trigger or completion path fades; the outline and the MoveOnNega track stay
        // visible.
        LineRenderer _line = move_on_nega ? _line3 : _line2;
        if (_line)
        {
            // DOKill cancels any colour or fade tween still running so it cannot fight the new
            // fade. The line is hidden for about one second, then fades back in over 0.25 s.
            _line.material.DOKill();
            _line.material.DOFade(0, 0.25f);
            yield return new WaitForSeconds(1);
            _line.material.DOKill();
            _line.material.DOFade(1, 0.25f);
        }
    }

    /// <summary>
    /// Sets the colour at once, while Highlight tweens it over 0.25 s. Both skip _line3 when it was
    /// never created.
    /// </summary>
    public void HighlightDiscrete(Color color)
    {
        _line1.material.color = color;
        _line2.material.color = color;
        if (_line3)
        {
            _line3.material.color = color;
        }
    }

    public void Highlight(Color color)
    {
        _line1.material.DOKill();
        _line1.material.DOColor(color, 0.25f);
        _line2.material.DOKill();
        _line2.material.DOColor(color, 0.25f);
        if (_line3)
        {
            _line3.material.DOKill();
            _line3.material.DOColor(color, 0.25f);
        }
    }

    void Update()
    {
        // MoveOnNega blocks redraw every frame because their walls can change; other blocks redraw
        // only when VerificarCambio sees a transform change.
        if (move_on_nega || VerificarCambio())
        {
            posiciones[0] = transform.position - transform.right * (ancho / 2) + transform.up * (alto / 2) - Vector3.forward * 0.1f;
            posiciones[1] = transform.position + transform.right * (ancho / 2) + transform.up * (alto / 2) - Vector3.forward * 0.1f;
            posiciones[2] = transform.position + transform.right * (ancho / 2) - transform.up * (alto / 2) - Vector3.forward * 0.1f;
            posiciones[3] = transform.position - transform.right * (ancho / 2) - transform.up * (alto / 2) - Vector3.forward * 0.1f;
            posiciones[4] = posiciones[0];
            for (int i = 0; i < 5; i++)
            {
                _line1.SetPosition(i, posiciones[i]);
            }

            if (current_tipo_bloque == tipo_bloque_movimiento.on_negativo || current_tipo_bloque == tipo_bloque_movimiento.on_trigger_y_negativo)
            {
                if(move_on_nega.current_movement == MoveOnNega.MovementDirection.horizontal)
                {
                    // Each ray starts 0.001 beyond the block's edge so it does not begin inside
                    // the block, and it travels up to 50 units against layer 8 only. With no hit,
                    // the endpoint sits on the block's own edge. The Vector2 cast drops z.
                    RaycastHit2D _hit = Physics2D.Raycast(transform.position + transform.right * (ancho / 2 + 0.001f), transform.right, 50, 1 << 8);
                    posiciones2[0] = _hit ? (Vector3)_hit.point : (Vector3)(Vector2)(transform.position + transform.right * (ancho / 2));

                    RaycastHit2D _hit2 = Physics2D.Raycast(transform.position - transform.right * (ancho / 2 + 0.001f), -transform.right, 50, 1 << 8);
                    posiciones2[1] = _hit2 ? (Vector3)_hit2.point : (Vector3)(Vector2)(transform.position - transform.right * (ancho / 2));

                    // The lower limit comes from the wall behind (its far edge) and the upper
                    // limit from the wall ahead (its near edge), defaulting to 50 units away.
                    // Example: a block at x=0 facing a wall at x=5 with scale 1 and width 2 gives
                    // an upper limit of 4.
                    float _working_bound_pos = transform.position.x - 50;
                    float _working_bound_neg = transform.position.x + 50;
                    if (_hit)
                    {
                        // The cast throws if the collider hit on layer 8 is not a BoxCollider2D.
                        BoxCollider2D _box = (BoxCollider2D)_hit.collider;
                        _working_bound_neg = _box.transform.position.x - _box.transform.localScale.x * _box.size.x / 2;
                    }

                    if (_hit2)
                    {
                        BoxCollider2D _box = (BoxCollider2D)_hit2.collider;
                        _working_bound_pos = _box.transform.position.x + _box.transform.localScale.x * _box.size.x / 2;
                    }

                    move_on_nega.UpdateBoundaries(_working_bound_pos, _working_bound_neg);
                }
                else
                {
                    RaycastHit2D _hit = Physics2D.Raycast(transform.position + transform.up * (alto / 2 + 0.001f), transform.up, 50, 1 << 8);
                    posiciones2[0] = _hit ? (Vector3)_hit.point : (Vector3)(Vector2)(transform.position + transform.up * (alto / 2));

                    RaycastHit2D _hit2 = Physics2D.Raycast(transform.position - transform.up * (alto / 2 + 0.001f), -transform.up, 50, 1 << 8);
                    posiciones2[1] = _hit2 ? (Vector3)_hit2.point : (Vector3)(Vector2)(transform.position - transform.up * (alto / 2));

                    float _working_bound_pos = transform.position.y - 50;
                    float _working_bound_neg = transform.position.y + 50;
                    if (_hit)
                    {
                        BoxCollider2D _box = (BoxCollider2D)_hit.collider;
                        _working_bound_neg = _box.transform.position.y - _box.transform.localScale.y * _box.size.y / 2;
                    }

                    if (_hit2)
                    {
                        BoxCollider2D _box = (BoxCollider2D)_hit2.collider;
                        _working_bound_pos = _box.transform.position.y + _box.transform.localScale.y * _box.size.y / 2;
                    }

                    move_on_nega.UpdateBoundaries(_working_bound_pos, _working_bound_neg);
                }

                // z becomes the block's z plus 0.1, which puts the track just behind the block.
                _line2.SetPosition(0, posiciones2[0] + Vector3.forward * (transform.position.z + .1f));
                _line2.SetPosition(1, posiciones2[1] + Vector3.forward * (transform.position.z + .1f));

                if (_line3)
                {
                    Vector3 pos1 = posiciones3[0] + current_offset;
                    Vector3 pos2 = posiciones3[1] + current_offset;
                    // The trigger path slides with the block along the MoveOnNega axis, so the
                    // coordinate across its own direction follows the block's current position.
                    if (movimiento_trigger == MoveOnNega.MovementDirection.vertical)
                    {
                        pos1.x = transform.position.x;
                        pos2.x = transform.position.x;
                    }
                    else
                    {
                        pos1.y = transform.position.y;
                        pos2.y = transform.position.y;
                    }

                    _line3.SetPosition(0, pos1);
                    _line3.SetPosition(1, pos2);
                }
            }
            else
            {
                // on_complete lines keep their Awake endpoints plus the offset. on_trigger lines
                // also follow the block across their axis.
                Vector3 pos1 = posiciones2[0] + current_offset;
                Vector3 pos2 = posiciones2[1] + current_offset;

                if (current_tipo_bloque == tipo_bloque_movimiento.on_trigger)
                {
                    if(movimiento_trigger == MoveOnNega.MovementDirection.vertical)
                    {
                        pos1.x = transform.position.x;
                        pos2.x = transform.position.x;
                    }
                    else
                    {
                        pos1.y = transform.position.y;
                        pos2.y = transform.position.y;
                    }
                }
                _line2.SetPosition(0, pos1);
                _line2.SetPosition(1, pos2);
            }


        }
    }

    Vector3 prev_position;
    Vector3 prev_euler;
    Vector3 prev_scale;

    /// <summary>
    /// Compares scale, position and rotation with the values from the last call and updates the
    /// cache on any change. It runs only when the block has no MoveOnNega.
    /// </summary>
    bool VerificarCambio()
    {
        if (transform.localScale != prev_scale || transform.position != prev_position || transform.eulerAngles != prev_euler)
        {
            prev_scale = transform.localScale;
            prev_euler = transform.eulerAngles;
            prev_position = transform.position;
            return true;
        }
        return false;
    }
}
