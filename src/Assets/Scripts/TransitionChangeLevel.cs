/*
 * Moves the player between scenes through numbered holes. On load, the matching hole drops the
 * player in; touching a hole fades out, stores its next_hole in ValoresGlobales and loads
 * next_level.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionChangeLevel : MonoBehaviour
{
    public int hole_id;
    public int next_level, next_hole;
    public bool por_defecto;

    private void Start()
    {
        GetComponent<SpriteRenderer>().enabled = false;

        // A result of -1 from GetNextHole means no hole is pending, so the default hole is used;
        // otherwise only the hole whose hole_id matches is used.
        if((ValoresGlobales.instance.GetNextHole() == -1 && por_defecto) || ValoresGlobales.instance.GetNextHole() == hole_id)
        {
            IngresarNivel();
        }
    }

    public void IngresarNivel()
    {
        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, 0.2f, 3f);
        Personaje.instance.transform.position = new Vector3(transform.position.x, transform.position.y, Personaje.instance.transform.position.z);
        CameraController.instance.ChangeTarget(Personaje.instance.transform, true);
        CameraController.instance.ResumeFollow();
        Personaje.instance.ShowParticulas();
        // Slides the player 4 units against this hole's up axis over one second, then hands
        // control back.
        Personaje.instance.transform.DOMove(Personaje.instance.transform.position - transform.up * 4f, 1f, false).OnComplete(Personaje.instance.PuedeMoverse);

    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Requiring puede_moverse, then clearing it, keeps a second contact from starting another
        // transition.
        if(col.tag == "Player" && Personaje.instance.puede_moverse)
        {
            Personaje.instance.NoPuedeMoverse();
            StartCoroutine("ChangeLevel");
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            CameraController.instance.ChangeTarget(Personaje.instance.transform);
            CameraController.instance.ResumeFollow();
        }
    }

    IEnumerator ChangeLevel()
    {
        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, 0f, 2f);
        FondoOpaco.instance.ChangeAlpha(1f, 1f, null);
        yield return new WaitForSeconds(2f);
        // Stored before loading so that the new scene's holes can match it in their Start.
        ValoresGlobales.instance.SetHoleTransition(next_hole);
        SceneManager.LoadScene(next_level);
    }
}
