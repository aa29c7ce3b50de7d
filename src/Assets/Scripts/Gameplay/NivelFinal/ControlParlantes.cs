/*
 * Hides every sprite in focos on Awake and reveals them one at a time, in array order, each time
 * ActivarSiguienteFoco is called.
 */
using UnityEngine;
using DG.Tweening;

public class ControlParlantes : EtherealObject
{
    public Transform[] focos;
    private int current_index;

    private void Awake()
    {
        foreach (Transform t in focos)
        {
            t.GetComponent<SpriteRenderer>().enabled = false;
        }
    }
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        current_index = 0;
    }
    public void ActivarSiguienteFoco()
    {
        // Calls after the last foco do nothing.
        if (current_index < focos.Length)
        {
            focos[current_index].GetComponent<SpriteRenderer>().enabled = true;
            current_index++;
        }
    }
}
