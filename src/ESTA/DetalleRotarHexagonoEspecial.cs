/*
 * Spins its parent transform about the Z axis forever while three vertex children pulse out to
 * fixed local positions and back to the centre. The Start coroutine loops through the phases and
 * tweens the shared velocidad_rotacion, which Update reads every frame to turn the parent.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DetalleRotarHexagonoEspecial : MonoBehaviour {

    public Transform vertice1;
    public Transform vertice2;
    public Transform vertice3;

    private float velocidad_inicial;
    private float velocidad_rotacion;

    /// <summary>
    /// Sign of the spin: 1 turns the parent one way around Z and -1 the other.
    /// </summary>
    public int direccion = 1;

    // Start is called before the first frame update
    IEnumerator Start() {
        velocidad_inicial = Random.Range(25f, 50f);
        // The peak speed is four times the random start, for example 30 deg/s rising to 120 deg/s.
        float velocidad_maxima = 4 * velocidad_inicial;

        velocidad_rotacion = velocidad_inicial;

        // tiempo is at least 1 s, so each 1 s vertex move finishes before the next phase starts.
        float tiempo = Random.Range(1f, 2f);

        while (true) {
            vertice1.DOLocalMove(new Vector3(0, 0.75f, 0), 1f);
            vertice2.DOLocalMove(new Vector3(-0.5f, -0.125f, 0), 1f);
            vertice3.DOLocalMove(new Vector3(0.5f, -0.125f, 0), 1f);

            yield return new WaitForSeconds(tiempo);

            DOTween.To(() => velocidad_rotacion, x => velocidad_rotacion = x, velocidad_maxima, 2 * tiempo);
            yield return new WaitForSeconds(2 * tiempo);

            vertice1.DOLocalMove(Vector3.zero, 1f);
            vertice2.DOLocalMove(Vector3.zero, 1f);
            vertice3.DOLocalMove(Vector3.zero, 1f);

            // The vertices collapse to the centre while the speed eases back to its start value
            // over 1 s.
            DOTween.To(() => velocidad_rotacion, x => velocidad_rotacion = x, velocidad_inicial, 1);
            yield return new WaitForSeconds(tiempo);
        }
    }

    // Update is called once per frame
    void Update() {
        transform.parent.eulerAngles += Vector3.forward * direccion * velocidad_rotacion * Time.deltaTime;
    }
}
