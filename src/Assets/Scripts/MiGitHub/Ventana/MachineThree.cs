/*
 * Spins this object at a random speed and direction, and drives two sliding parts from one
 * measurement. The distance from ref_point to element1 is divided by the element1–element2
 * distance taken at Start. That ratio places element11 and element22 along their own
 * initial-to-final segments. LineRenderers added on element11 and element22 join each part to its
 * element.
 */
using UnityEngine;

public class MachineThree : MonoBehaviour {
    public Transform element1;
    public Transform element11;
    public Transform element2;
    public Transform element22;
    public Transform ref_point;
    public Transform initial_point11;
    public Transform final_point11;
    public Transform initial_point22;
    public Transform final_point22;

    private LineRenderer _lineA;
    private LineRenderer _lineB;

    public float rotate_speed = 2.5f;

    private float lerp_value;
    private float distancia_maxima;
    private int sentido;

    private void Start() {
        Material material = Resources.Load("Materials/BlackSprite", typeof(Material)) as Material;
        float scale = transform.parent.localScale.x;

        _lineA = element11.gameObject.AddComponent<LineRenderer>();
        _lineA.startWidth = 0.25f * scale;
        _lineA.endWidth = 0.25f * scale;
        _lineA.material = material;

        _lineB = element22.gameObject.AddComponent<LineRenderer>();
        _lineB.startWidth = 0.25f * scale;
        _lineB.endWidth = 0.25f * scale;
        _lineB.material = material;

        // Measured once at Start. A ratio of 1 places both parts at their final points and 0 at
        // their initial points, and Vector3.Lerp clamps anything outside that range.
        distancia_maxima = Vector2.Distance(element1.position, element2.position);
        // With the default of 2.5 the speed falls in [2.5, 3.125], which Update turns into 250 to
        // 312.5 degrees per second.
        rotate_speed = Random.Range(2.5f, 2.5f + rotate_speed * 0.25f);

        transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
        sentido = Random.Range(0, 2) == 0 ? -1 : 1;
    }

    private void Update() {
        float speed_a = rotate_speed;
        transform.Rotate(sentido * Vector3.forward * speed_a * 100 * Time.deltaTime);

        // Lines are updated before element11 and element22 move, so their ends trail the sliding
        // parts by one frame.
        _lineA.SetPosition(0, element1.position);
        _lineA.SetPosition(1, element11.position);
        _lineB.SetPosition(0, element2.position);
        _lineB.SetPosition(1, element22.position);
        lerp_value = Vector2.Distance(ref_point.position, element1.position) / distancia_maxima;
        element11.position = Vector3.Lerp(initial_point11.position, final_point11.position, lerp_value);
        element22.position = Vector3.Lerp(initial_point22.position, final_point22.position, lerp_value);
    }

}
