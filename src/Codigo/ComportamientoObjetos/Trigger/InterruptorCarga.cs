/*
 * A switch the player charges by standing on it: entering arms it and raises LoadIndicador, and
 * leaving lowers the indicator and, unless an action is running, shrinks the inner shape back.
 * Activate runs only from the armed state; it freezes the player, pulls them onto the switch and
 * starts ExecuteAction. SpecificAction updates every referenced MoveWithTrigger, and when the
 * inner shape's tween ends, BackToNormal frees the player.
 */
using UnityEngine;
using DG.Tweening;

//Interruptor que se acciona solo cuando el LoadIndicador se llena mientras el personaje esta encima
public class InterruptorCarga : TriggeableObject
{
    public MoveWithTrigger[] objetos_referencia;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            Personaje.instance.inside_trigger = true;
            on_trigger = true;
            estado = Estados.activado_intermedio;
            InitObject();
            TouchElement();
            LoadIndicador.instance.IncreaseIndicator(this);
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            Personaje.instance.inside_trigger = false;
            on_trigger = false;
            LoadIndicador.instance.DecreaseIndicator();
            // While the action runs, leaving keeps the activated state and the tween, so
            // BackToNormal still frees the player.
            if (!executing)
            {
                estado = Estados.desactivado;
                _inside.DOKill();
                _inside.DOScale(initial_scale_inside, 0.5f).SetEase(Ease.InOutElastic);
            }
        }
    }

    public override void Activate()
    {
        if (estado == Estados.activado_intermedio)
        {
            estado = Estados.activado;
            executing = true;
            Personaje.instance.NoPuedeMoverse();
            Personaje.instance.ForceMoveToPosition(transform.position, .25f);
            duration_data durations;
            durations.duracion_accion = .25f;
            durations.duracion_inicio = .25f;
            durations.duracion_final = .25f;
            // The string form of StartCoroutine passes the three 0.25-second durations as its
            // single argument.
            StartCoroutine("ExecuteAction", durations);
        }
    }

    public override void SpecificAction()
    {
        foreach (MoveWithTrigger objeto in objetos_referencia)
        {
            objeto.UpdateTraslation();
        }
        _outline.DOScale(initial_scale_outline, .25f);
        _inside.DOScale(initial_scale_inside, .25f).SetEase(Ease.InOutElastic).OnComplete(BackToNormal);
    }

    void BackToNormal()
    {
        executing = false;
        Personaje.instance.PuedeMoverse();
    }
}
