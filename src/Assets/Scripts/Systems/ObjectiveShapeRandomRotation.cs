/*
 * Makes the object jitter in z rotation while its negative zone is active. It alternates direction
 * with random tilts up to 5 degrees every 0.1–0.25 seconds, and snaps back to zero rotation when
 * the zone is left.
 */
using System.Collections;
using UnityEngine;
public class ObjectiveShapeRandomRotation : MonoBehaviour
{
    int sentido;
    bool execute;
    int nega_id = -1;

    void Start()
    {
        // Picks a random starting direction, -1 or 1.
        sentido = Random.Range(0, 2) == 0 ? -1 : 1;

        BloqueNegativo.OnEnterZone += ExecuteOn;
        BloqueNegativo.OnExitZone += ExecuteOff;
    }

    private void ExecuteOn(BloqueNegativo this_zone)
    {
        if (nega_id == -1)
        {
            // The zone id is looked up on the first enter event from a BloqueNegativo three
            // parents up, and cached afterwards.
            nega_id = transform.parent.parent.parent.GetComponent<BloqueNegativo>().id_zona_negativa;
        }

        if (nega_id == this_zone.id_zona_negativa)
        {
            // Stops any running loop first so repeated enter events never run two loops at once.
            StopCoroutine("ShowEffect");
            execute = true;
            StartCoroutine("ShowEffect");
        }
    }
    private void ExecuteOff(int id)
    {
        if (nega_id == id)
        {
            // The loop ends at its next check after the current wait.
            execute = false;
            transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
        }
    }
    private void OnDestroy()
    {
        BloqueNegativo.OnEnterZone -= ExecuteOn;
        BloqueNegativo.OnExitZone -= ExecuteOff;
    }
    IEnumerator ShowEffect()
    {
        while (execute)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Random.Range(0.0f, 5.0f) * sentido));
            yield return new WaitForSeconds(Random.Range(0.1f, 0.25f));
            // The direction flips after each wait, so tilts alternate sides.
            sentido = -sentido;
        }
    }
}
