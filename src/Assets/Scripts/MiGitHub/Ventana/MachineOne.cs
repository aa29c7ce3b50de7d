/*
 * Spins this object at a random speed and direction. It slides element1 between ref_point3 and
 * ref_point2 according to how far element2 sits from ref_point1, and draws a line between element1
 * and element2.
 */
using UnityEngine;

public class MachineOne : MonoBehaviour {
    public Transform element1;
    public Transform element2;
    public Transform ref_point1;
    public Transform ref_point2;
    public Transform ref_point3;    
    private LineRenderer _line;

    public float rotate_speed = 2.5f;

    private float lerp_value;
    private float distancia_maxima;
    private int sentido;

    private void Start() {
        float scale = transform.parent.localScale.x;

        _line = gameObject.AddComponent<LineRenderer>();
        _line.startWidth = 0.25f * scale;
        _line.endWidth = 0.25f * scale;
        _line.material = Resources.Load("Materials/BlackSprite", typeof(Material)) as Material;

        distancia_maxima = Vector2.Distance(ref_point1.position, element2.position);
        // With the default of 2.5 this picks a speed in [2.5, 3.125]; Update multiplies it by 100,
        // so 2.5 turns 250 degrees per second.
        rotate_speed = Random.Range(2.5f, 2.5f + rotate_speed*0.25f);

        transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
        sentido = Random.Range(0, 2) == 0 ? -1 : 1;

    }

    private void Update() {
        float speed_a = rotate_speed;
        transform.Rotate(sentido * Vector3.forward * speed_a * 100 * Time.deltaTime);

        _line.SetPosition(0, element1.position);
        _line.SetPosition(1, element2.position);
        // The distance is divided by the one measured at Start, so a ratio of 1 puts element1 at
        // ref_point2 and 0 puts it at ref_point3; Vector3.Lerp clamps ratios above 1.
        lerp_value = Vector2.Distance(ref_point1.position, element2.position) / distancia_maxima;
        element1.position = Vector3.Lerp(ref_point3.position, ref_point2.position, lerp_value);
    }
}
