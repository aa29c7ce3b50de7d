/*
 * When this_is_public_demo is set, waits until the player can move, then checks door states. If
 * every checked door is nonzero, it waits 2 s, calls DeleteData(false) and starts
 * MostrarPantallaFinalDemo on Controlador.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TriggerFinDemo : MonoBehaviour
{
    bool this_is_public_demo = false;
    IEnumerator Start () {
        
        if (this_is_public_demo)
        {
            // Checked once per frame until the player has control again.
            while (!Personaje.instance.puede_moverse)
            {
                yield return new WaitForEndOfFrame();
            }
            bool demo_over = true;
            if (ValoresGlobales.instance.puertas_estado.Length > 0)
            {
                // The last three entries of puertas_estado are left out of the check, and an empty
                // array counts as not finished.
                for (int i = 0; i < ValoresGlobales.instance.puertas_estado.Length - 3; i++)
                {
                    if (ValoresGlobales.instance.puertas_estado[i] == 0)
                    {
                        demo_over = false;
                    }
                }
            }
            else
            {
                demo_over = false;
            }
            if (demo_over)
            {
                yield return new WaitForSeconds(2f);
                ValoresGlobales.instance.DeleteData(false);
                Controlador.instance.StartCoroutine("MostrarPantallaFinalDemo");
            }
        }
        
    }
}
