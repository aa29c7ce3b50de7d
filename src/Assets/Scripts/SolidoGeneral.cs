/*
 * Manages a solid block's colour and whether it can move. Awake picks the SpriteRenderer and Start
 * greys the block out, or, for a checkpoint, tints it cyan and makes it movable. Each frame,
 * Update copies the renderer colour to the CopyColor objects and, if a MoveOnNega is attached,
 * works out can_move from the player's movement type. Palette picks and BlockedGlow share
 * can_not_move_color as the resting colour. InsideDarkZone tests overlap with the active dark
 * plane along one axis.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SolidoGeneral : EtherealObject
{
    public bool save_last_position;
    public bool can_move;

    protected SpriteRenderer _renderer;
    private float ancho;
    private float alto;
    /// <summary>
    /// Resting colour that BackToInitialColor fades back to; it starts as opaque grey and is
    /// overwritten by CambiarColorPorAgarrarTarget.
    /// </summary>
    protected Color can_not_move_color = new Color(.65f, .65f, .65f, 1f);
    public bool efecto_on;
    public bool color_random;
    public List<CopyColor> copy_color_objects = new List<CopyColor>();

    private MoveOnNega _moveOnNega;

    protected virtual void Awake()
    {
        // A child named "renderer" takes priority over the object's own SpriteRenderer, and
        // _renderer stays null if neither exists.
        if (transform.FindChild("renderer"))
        {
            _renderer = transform.FindChild("renderer").GetComponent<SpriteRenderer>();
        }
        if (!_renderer)
            _renderer = GetComponent<SpriteRenderer>();
    }

    protected override void Start()
    {
        if (_renderer)
        {
            _renderer.color = can_not_move_color;
        }
        if (GetComponent<PuntoDeControl>())
        {
            if (_renderer)
            {
                _renderer.color = Color.cyan;
            }
            // Checkpoints are made movable here, but if a MoveOnNega is also attached, Update
            // overwrites can_move every frame.
            can_move = true;
            transform.position = new Vector3(transform.position.x, transform.position.y, -7f);
        }


        if (GetComponent<MoveOnNega>())
        {
            _moveOnNega = GetComponent<MoveOnNega>();
        }
        base.Start();
    }

    void Update()
    {
        //Las copias (pasto, detalles) siguen el color del solido
        if (_renderer)
        {
            // This runs every frame, so the copies follow colour tweens while they play; the null
            // check skips destroyed entries.
            foreach (CopyColor copia in copy_color_objects)
            {
                if (copia) copia.SetColor(_renderer.color);
            }
        }
        // can_move is true only when the block's axis is the opposite of the player's: a vertical
        // block with a horizontal player, or any non-vertical block with a vertical player.
        if (_moveOnNega)
        {
            if (_moveOnNega.current_movement == MoveOnNega.MovementDirection.vertical)
            {
                if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
                {
                    can_move = true;
                }
                else
                {
                    can_move = false;
                }
            }
            else
            {
                if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.vertical)
                {
                    can_move = true;
                }
                else
                {
                    can_move = false;
                }
            }
        }
    }

    private void BackToInitialColor()
    {
        efecto_on = false;
        if(_renderer)
        _renderer.DOColor(can_not_move_color, 0.5f);
    }

    public void BlockedGlow()
    {
        efecto_on = true;
        SelectorColoresBase.instance.ErrorSfx();
        // DOKill(false) stops a running fade without completing it, so the flash starts from the
        // current colour.
        _renderer.DOKill(false);
        // Fades to black in 0.5 s, then BackToInitialColor fades back to can_not_move_color in
        // another 0.5 s and clears efecto_on.
        _renderer.DOColor(Color.black, 0.5f).OnComplete(BackToInitialColor);
    }

    //Toma un color de la paleta actual: el color base del selector, o uno al azar si es color_random
    public void SeleccionarColor()
    {
        Color[] paleta = SelectorColoresBase.instance.paleta;
        // A null or empty palette leaves the colour unchanged.
        if (paleta == null || paleta.Length == 0)
        {
            return;
        }
        CambiarColorPorAgarrarTarget(color_random ? paleta[Random.Range(0, paleta.Length)] : SelectorColoresBase.instance.color_actual, 1f);
    }

    public void CambiarColorPorAgarrarTarget(Color nuevo_color, float duracion)
    {
        can_not_move_color = nuevo_color; //BlockedGlow vuelve a este color
        if (_renderer)
        {
            // Earlier tweens are stopped first so that a running flash or fade does not fight the
            // new target colour.
            _renderer.DOKill(false);
            _renderer.DOColor(nuevo_color, duracion);
        }
    }

    public bool InsideDarkZone(bool is_horizontal)
    {
        // Half extents in world units: collider size times local scale, halved, and recomputed on
        // every call.
        float x = GetComponent<BoxCollider2D>().size.x * transform.localScale.x / 2;
        float y = GetComponent<BoxCollider2D>().size.y * transform.localScale.y / 2;
        ancho = x;
        alto = y;
        Transform plano_oscuro = Controlador.instance.nega_activado.transform;
        if (is_horizontal)
        {
            // Exactly equal centres count as inside, with no size check.
            if (transform.position.x == plano_oscuro.transform.position.x)
            {
                return true;
            }
            else if (transform.position.x > plano_oscuro.transform.position.x)//estoy a su derecha
            {
                float oscuro_ancho = plano_oscuro.GetComponent<BoxCollider2D>().size.x * plano_oscuro.localScale.x / 2;

                // The block is right of the plane, so its left edge must pass the plane's right
                // edge by more than 0.5. Example: a block at x=5 with half width 1 and a plane at
                // x=2 with half width 2.5 give edges 4 and 4.5, an overlap of 0.5, so the result
                // is false; with a plane half width of 3 the overlap is 1, so it is true.
                if (transform.position.x - ancho < plano_oscuro.transform.position.x + oscuro_ancho)
                {
                    if (Mathf.Abs(transform.position.x - ancho - (plano_oscuro.transform.position.x + oscuro_ancho)) > 0.5f)
                    {
                        return true;
                        
                    }
                    else
                    {
                        return false;
                        
                    }
                }
            }
            else //esta a mi derecha
            {
                float oscuro_ancho = plano_oscuro.GetComponent<BoxCollider2D>().size.x * plano_oscuro.localScale.x / 2;

                // Mirror case with the block left of the plane: its right edge must reach more
                // than 0.5 past the plane's left edge.
                if (transform.position.x + ancho > plano_oscuro.transform.position.x - oscuro_ancho)
                {
                    if (Mathf.Abs(transform.position.x + ancho - (plano_oscuro.transform.position.x - oscuro_ancho)) > 0.5f)
                    {
                        return true;
                        
                    }
                    else
                    {
                        return false;
                        
                    }
                }
            } 
        }
        else//es vertical
        {
            // The vertical test repeats the same logic on y, using half heights and the same 0.5
            // threshold.
            if (transform.position.y == plano_oscuro.transform.position.y)
            {
                return true;
            }
            else if (transform.position.y > plano_oscuro.transform.position.y)//estoy arriba
            {
                float oscuro_alto = plano_oscuro.GetComponent<BoxCollider2D>().size.y * plano_oscuro.localScale.y / 2;

                if (transform.position.y - alto < plano_oscuro.transform.position.y + oscuro_alto)
                {
                    if (Mathf.Abs(transform.position.y - alto - (plano_oscuro.transform.position.y + oscuro_alto)) > 0.5f)
                    {
                        return true;
                        
                    }
                    else
                    {
                        return false;
                        
                    }
                }
            }
            else //esta abajo
            {
                float oscuro_alto = plano_oscuro.GetComponent<BoxCollider2D>().size.y * plano_oscuro.localScale.y / 2;

                if (transform.position.y + alto > plano_oscuro.transform.position.y - oscuro_alto)
                {
                    if (Mathf.Abs(transform.position.y + alto - (plano_oscuro.transform.position.y - oscuro_alto)) > 0.5f)
                    {
                        return true;
                        
                    }
                    else
                    {
                        return false;
                        
                    }
                }
            }
        }
        // Reached when the edges do not overlap at all, for example when the block lies entirely
        // beyond the plane.
        return false;
    }
}
