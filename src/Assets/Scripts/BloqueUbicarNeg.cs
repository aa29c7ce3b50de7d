/*
 * Glides a target transform between two positions on each Ubicar call, only while the linked
 * negative block is activated. It also tints this object's material black once when activation
 * begins. Update remembers last frame's state so the tint starts only on that transition.
 */
using UnityEngine;
using DG.Tweening;

public class BloqueUbicarNeg : MonoBehaviour {
    private MeshRenderer _renderer;
    public BloqueNegativo negativo;
    public Vector3 pos_original, pos_nueva;
    public Transform objeto_a_ubicar;
    private MecanicaGeneral.Estados estado_anterior;
    private bool a_nueva;
    // Use this for initialization
    void Start () {
        a_nueva = true;
        if (!objeto_a_ubicar)
        {
            objeto_a_ubicar = transform;
        }
        _renderer = GetComponent<MeshRenderer>();
    }
	public void Ubicar()
    {
        if (negativo.estado == MecanicaGeneral.Estados.activado)
        {
            // Stops any move still running, so a quick second call reverses direction instead of
            // stacking tweens.
            objeto_a_ubicar.transform.DOKill();
            if (a_nueva)
            {
                objeto_a_ubicar.DOMove(pos_nueva, 1f);
            }
            else
            {
                objeto_a_ubicar.DOMove(pos_original, 1f);
            }
            a_nueva = !a_nueva;
        }
    }
	// Update is called once per frame
	void Update () {
        // Fires only on the frame the state changes to activated.
        if (negativo.estado == MecanicaGeneral.Estados.activado && estado_anterior != negativo.estado)
        {
            _renderer.material.DOColor(Color.black, 0.5f);
        }
        estado_anterior = negativo.estado;
    }
}
