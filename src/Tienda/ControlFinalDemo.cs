/*
 * Plays a short closing screen. A white overlay fades out while every Text fades in; after four
 * seconds the texts fade out and the overlay fades back. The main level scene then loads, 5.5
 * seconds after Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class ControlFinalDemo : MonoBehaviour
{
    private void Awake()
    {
        // Destroys the first active objects found named Main Camera and Interface, if any, before
        // Start runs.
        if (GameObject.Find("Main Camera"))
        {
            Destroy(GameObject.Find("Main Camera"));
        }
        if (GameObject.Find("Interface"))
        {
            Destroy(GameObject.Find("Interface"));
        }
    }

    // Use this for initialization
    IEnumerator Start()
    {
        GameObject.Find("fondo_opaco").GetComponent<Image>().color = Color.white;
        GameObject.Find("fondo_opaco").GetComponent<Image>().DOFade(0f, 1f);
        foreach(Text t in FindObjectsOfType<Text>())
        {
            t.DOFade(1f, 2.5f);
        }
        yield return new WaitForSeconds(4f);
        foreach (Text t in FindObjectsOfType<Text>())
        {
            t.DOFade(0f, 1f);
        }
        yield return new WaitForSeconds(0.5f);
        GameObject.Find("fondo_opaco").GetComponent<Image>().DOFade(1f, 1f);
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("Niveles/0 - Main");
    }

}
