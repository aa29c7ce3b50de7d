using UnityEngine;

public class EscalarLerp : MonoBehaviour
{
    private float max_escala;
    private Camera main;

    private float ref_orthosize = 14f;

    // Use this for initialization
    void Start()
    {
        max_escala = transform.localScale.x;
        main = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        transform.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f) * max_escala, Vector3.zero, main.orthographicSize / ref_orthosize);
    }
}
