using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SolidoGeneral : EtherealObject
{
    public bool save_last_position;
    public bool can_move;

    protected SpriteRenderer _renderer;
    private float ancho;
    private float alto;
    protected Color can_not_move_color = new Color(.65f, .65f, .65f, 1f);
    public bool efecto_on;

    private MoveOnNega _moveOnNega;

    protected virtual void Awake()
    {
        if (transform.FindChild("renderer"))
        {
            _renderer = transform.FindChild("renderer").GetComponent<SpriteRenderer>();
        }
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
        if (_moveOnNega)
        {
            if (_moveOnNega.current_movement == MoveOnNega.MovementType.both_up_down)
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
        _renderer.DOKill(false);
        _renderer.DOColor(Color.black, 0.5f).OnComplete(BackToInitialColor);
    }

    public bool InsideDarkZone(bool is_horizontal)
    {
        float x = GetComponent<BoxCollider2D>().size.x * transform.localScale.x / 2;
        float y = GetComponent<BoxCollider2D>().size.y * transform.localScale.y / 2;
        ancho = x;
        alto = y;
        Transform plano_oscuro = Controlador.instance.nega_activado.transform;
        if (is_horizontal)
        {
            if (transform.position.x == plano_oscuro.transform.position.x)
            {
                return true;
            }
            else if (transform.position.x > plano_oscuro.transform.position.x)//estoy a su derecha
            {
                float oscuro_ancho = plano_oscuro.GetComponent<BoxCollider2D>().size.x * plano_oscuro.localScale.x / 2;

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
        return false;
    }
}
