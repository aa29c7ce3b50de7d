/*
 * Draws direction indicators around the character: a singleton whose Update follows the character
 * every frame, placing the upper and lower sprites 0.9 units along its up axis and turning them to
 * fit horizontal or vertical movement. Show calls fade an indicator in, tinted with the current
 * background colour when it marks a jump and magenta otherwise. Hide calls fade it out. Start
 * fills the sprite references, so show and hide calls need Start to have run.
 */
using UnityEngine;
using DG.Tweening;

public class ControlIndicadores : MonoBehaviour
{
    private SpriteRenderer indicador_superior, indicador_inferior, indicador_action;
    public static ControlIndicadores instance;

    private bool superior_en_uso, inferior_en_uso, action_en_uso;
    private bool superior_para_saltar, inferior_para_saltar;
    void Awake()
    {
        // A second instance destroys its own GameObject and the first one stays as instance.
        if (instance)
        {
            if (instance != this)
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            instance = this;
        }
    }

    public void MostrarIndicadorSuperior(bool es_para_saltar)
    {
        // Each call moves the automatic hide 0.25 s later, so the upper indicator stays only while
        // it is shown again and again, and fades once the calls stop.
        this.CancelInvoke("OcultarIndicadorSuperior");
        this.Invoke("OcultarIndicadorSuperior", 0.25f);
        if (!this.superior_en_uso)
        {
            // Only the first call of a showing sets the colour; later calls just retint when the
            // jump/other kind changes.
            this.superior_para_saltar = es_para_saltar;
            this.superior_en_uso = true;
            
            Color c;
            if (es_para_saltar)
            {
                c = Controlador.instance.current_background_color;
            }
            else
            {
                c = Color.magenta;
            }
            c.a = 0f;
            // DOKill drops any running fade-out, so the fresh fade-in from alpha 0 to 1 over 0.25
            // s is not overridden.
            this.indicador_superior.DOKill();
            this.indicador_superior.color = c;
            this.indicador_superior.DOFade(1f, 0.25f);
        }
        else
        {
            // While shown, a change of kind tweens to the other colour over 0.25 s with no fade.
            if (this.superior_para_saltar != es_para_saltar)
            {
                this.superior_para_saltar = es_para_saltar;
                if (es_para_saltar)
                {
                    this.indicador_superior.DOColor(Controlador.instance.current_background_color, 0.25f);
                }
                else
                {
                    this.indicador_superior.DOColor(Color.magenta, 0.25f);
                }
            }
        }
    }

    public void OcultarIndicadorSuperior()
    {
        // Clearing the flag lets the next show call restart from alpha 0 with a fresh colour.
        this.superior_en_uso = false;
        this.indicador_superior.DOFade(0f, 0.25f);
    }

    /// <summary>
    /// Unlike the upper one, this has no timed hide and stays until OcultarIndicadorInferior is
    /// called.
    /// </summary>
    public void MostrarIndicadorInferior(bool es_para_saltar)
    {
        if (!this.inferior_en_uso)
        {
            this.inferior_para_saltar = es_para_saltar;
            this.inferior_en_uso = true;
            
            Color c;
            if (es_para_saltar)
            {
                c = Controlador.instance.current_background_color;
            }
            else
            {
                c = Color.magenta;
            }
            c.a = 0f;
            this.indicador_inferior.DOKill();
            this.indicador_inferior.color = c;
            this.indicador_inferior.DOFade(1f, 0.25f);
        }
        else
        {
            if (this.inferior_para_saltar != es_para_saltar)
            {
                this.inferior_para_saltar = es_para_saltar;
                if (es_para_saltar)
                {
                    this.indicador_inferior.DOColor(Controlador.instance.current_background_color, 0.25f);
                }
                else
                {
                    this.indicador_inferior.DOColor(Color.magenta, 0.25f);
                }
            }
        }
    }

    public void OcultarIndicadorInferior()
    {
        this.inferior_en_uso = false;
        this.indicador_inferior.DOFade(0f, 0.25f);
    }

    void Start()
    {
        this.indicador_superior = this.transform.FindChild("indicador_superior").GetComponent<SpriteRenderer>();
        this.indicador_inferior = this.transform.FindChild("indicador_inferior").GetComponent<SpriteRenderer>();
        this.indicador_action = this.transform.FindChild("indicador_action").GetComponent<SpriteRenderer>();
    }
    void Update()
    {
        if (Personaje.instance)
        {
            this.indicador_action.transform.position = Personaje.instance.transform.position;
            this.indicador_inferior.transform.position = Personaje.instance.transform.position - (Personaje.instance.transform.up * 0.9f);
            this.indicador_superior.transform.position = Personaje.instance.transform.position + (Personaje.instance.transform.up * 0.9f);
            // Horizontal movement points the upper sprite at 0° and the lower at 180°; otherwise
            // both turn by 90° (to 90° and 270°).
            if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
            {
                this.indicador_superior.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.indicador_inferior.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            }
            else
            {
                this.indicador_superior.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                this.indicador_inferior.transform.localRotation = Quaternion.Euler(0f, 0f, 270f);
            }
        }
    }
}
