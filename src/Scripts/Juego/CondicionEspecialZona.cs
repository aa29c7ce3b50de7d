/*
 * Opens a zone: the coroutine moves the camera to each listed element in turn, moves that element,
 * then plays a random completion clip and gives the camera back to its follow behaviour.
 */
using UnityEngine;
using System.Collections;

public class CondicionEspecialZona : MonoBehaviour {

    public MoveOnCompletedZone[] elementos;
    public bool opening_this;

    public void SetThis()
    {
        for (int i = 0;i < this.elementos.Length;i++)
        {
            this.elementos[i].SetElement();
        }
    }


    public void OpenThis()
    {
        this.StartCoroutine("OpenThisCoroutine");
    }

    IEnumerator OpenThisCoroutine()
    {
        // opening_this stays true from here until camera follow resumes at the end of the
        // coroutine.
        this.opening_this = true;
        float tiempo_espera;
        float factor = 10f;
        for (int i = 0;i < this.elementos.Length;i++)
        {
            Vector3 new_position = this.elementos[i].transform.position;
            // The pan time grows with planar distance, ignoring z: 25 units at factor 10 gives a
            // 2.5 s pan before the element moves over 0.5 s.
            tiempo_espera = Vector2.Distance(Controlador.instance.main_camera.transform.position, new_position) / factor;
            CameraController.instance.ChangePosition(new_position, tiempo_espera, false);
            yield return new WaitForSeconds(tiempo_espera);
            tiempo_espera = 0.5f;
            this.elementos[i].Move(tiempo_espera);
            yield return new WaitForSeconds(tiempo_espera);
        }
        yield return new WaitForSeconds(0.5f);
        AudioController.instance.PlayRandomCompletedZoneClip();
        yield return new WaitForSeconds(0.5f);
        CameraController.instance.ResumeFollow();
        this.opening_this = false;
    }
}
