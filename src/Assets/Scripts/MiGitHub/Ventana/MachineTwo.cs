/*
 * Spins this object at a random speed and direction while counter-rotating circle1 and circle2.
 * Two lines, element1 to element11 and element2 to element22, are drawn by LineRenderers added to
 * the circles, with widths sized by the parent's x scale.
 */
using UnityEngine;

public class MachineTwo : MonoBehaviour {
    public Transform element1;
    public Transform element11;
    public Transform element2;
    public Transform element22;
    public Transform circle1;
    public Transform circle2;

    private LineRenderer _lineA;
    private LineRenderer _lineB;

    public float rotate_speed = 2.5f;

    private int sentido;

    private void Start() {
        Material material = Resources.Load("Materials/BlackSprite", typeof(Material)) as Material;
        float scale = transform.parent.localScale.x;

        _lineA = circle1.gameObject.AddComponent<LineRenderer>();
        _lineA.startWidth = 0.25f * scale;
        _lineA.endWidth = 0.25f * scale;
        _lineA.material = material;

        _lineB = circle2.gameObject.AddComponent<LineRenderer>();
        _lineB.startWidth = 0.25f * scale;
        _lineB.endWidth = 0.25f * scale;
        _lineB.material = material;

        // With the default of 2.5 the speed falls in [2.5, 3.125]. Update applies 100 times that
        // in degrees per second, in the direction given by sentido, which is -1 or 1.
        rotate_speed = Random.Range(2.5f, 2.5f + rotate_speed * 0.25f);

        transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
        sentido = Random.Range(0, 2) == 0 ? -1 : 1;
    }

    private void Update() {
        float speed_a = rotate_speed;
        transform.Rotate(sentido * Vector3.forward * speed_a * 100 * Time.deltaTime);

        // Sets each circle's local rotation to the negation of this object's angles, so a circle
        // parented directly to this transform keeps a fixed world orientation while the body
        // turns.
        circle1.localRotation = Quaternion.Euler(-transform.localRotation.eulerAngles);
        circle2.localRotation = Quaternion.Euler(-transform.localRotation.eulerAngles);
        _lineA.SetPosition(0, element1.position);
        _lineA.SetPosition(1, element11.position);
        _lineB.SetPosition(0, element2.position);
        _lineB.SetPosition(1, element22.position);
    }

}
