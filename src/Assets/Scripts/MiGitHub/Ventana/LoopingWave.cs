/*
 * Scrolls the material's main texture sideways; each frame the offset is a random start in [-5, 5]
 * plus velocidad_offset times elapsed game time.
 */
using UnityEngine;

public class LoopingWave : MonoBehaviour {
    public float velocidad_offset;
    public float velocidad_escala;
    private Material material;

    private float posicion_actual;

    void Start() {
        posicion_actual = Random.Range(-5f, 5f);
        material = GetComponent<MeshRenderer>().material;
    }

    void Update() {
        material.SetTextureOffset("_MainTex", new Vector2(posicion_actual + velocidad_offset * Time.time, 0));
    }
}
