/*
 * Cycles through a set of mechanics while the player is away, showing one at a time and jittering
 * it in place, and freezes whichever one is shown when the player enters. The cycling coroutine
 * and the jitter coroutine both stop once inside is true. Leaving restores that mechanic and
 * restarts cycling from a new random index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomMechanic : MonoBehaviour
{
    public MecanicaGeneral[] mecanicas_asociadas;

    public enum mecanicas { ninguna, rotador, negativo, traslador, trigger }

    public mecanicas mecanica_necesaria;

    private bool inside;
    private int current_index;

    public bool random_delay;
    public float delay_entre = 1f;

    private void Start()
    {
        // CambiarMecanica is started and stopped by name so that OnTriggerEnter2D can stop it.
        StartCoroutine("CambiarMecanica");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag=="Player" && !inside)
        {
            inside = true;
            StopCoroutine("CambiarMecanica");
            // The mechanic shown at that moment is kept, recentered and given its collider.
            mecanicas_asociadas[current_index].gameObject.SetActive(true);
            mecanicas_asociadas[current_index].transform.localPosition = Vector3.zero;
            mecanicas_asociadas[current_index].ActivarCollider();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player" && inside)
        {
            inside = false;
            mecanicas_asociadas[current_index].SetOriginalState();
            StartCoroutine("CambiarMecanica");
        }
    }

    IEnumerator CambiarPos()
    {
        while (!inside)
        {
            // Each 0.1 s, the current mechanic is offset by up to 0.25 units on x and y.
            mecanicas_asociadas[current_index].transform.localPosition = new Vector3(Random.Range(-.25f, .25f), Random.Range(-.25f, .25f));
            yield return new WaitForSeconds(.1f);
        }
    }

    IEnumerator CambiarMecanica()
    {
        StartCoroutine("CambiarPos");

        // Integer Random.Range excludes the upper bound, so the start is any valid index. From
        // there the loop cycles in order and wraps to 0 after the last.
        current_index = Random.Range(0, mecanicas_asociadas.Length);

        foreach(MecanicaGeneral mecanica in mecanicas_asociadas)
        {
            mecanica.DesactivarCollider();
            mecanica.gameObject.SetActive(false);
        }

        while (!inside)
        {
            mecanicas_asociadas[current_index].gameObject.SetActive(true);
            
            if(random_delay)
            {
                // Float Random.Range: with delay_entre at 1, each mechanic stays visible for 1 to
                // 3 seconds.
                yield return new WaitForSeconds(Random.Range(delay_entre, delay_entre * 3f));
            }
            else
            {
                yield return new WaitForSeconds(delay_entre);
            }

            mecanicas_asociadas[current_index].gameObject.SetActive(false);

            current_index++;

            if(current_index==mecanicas_asociadas.Length)
            {
                current_index = 0;
            }
        }
    }
}
