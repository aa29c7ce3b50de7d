/*
 * Animates a two-part machine: element1 eases back and forth between ref_point2 and ref_point1,
 * and element2 chases element1. A LineRenderer, its width scaled by the parent's x scale, joins
 * the two.
 */
using UnityEngine;

public class MachineFour : MonoBehaviour {
    public Transform element1;
    public Transform element2;
    public Transform ref_point1;
    public Transform ref_point2;
    private LineRenderer _line;

    public Color color_line = Color.gray;

    public float speed_move = 0.5f;
    public float speed_follow = 0.15f;

    bool to_initial = false;

    private void Start() {
        float scale = transform.parent.localScale.x;

        _line = gameObject.AddComponent<LineRenderer>();
        _line.startWidth = 0.5f * scale;
        _line.endWidth = 0.5f * scale;
        _line.material = Resources.Load("Materials/BlackSprite", typeof(Material)) as Material;
        _line.material.color = color_line;
    }

    void Update() {
        float speed_a = speed_move;
        float speed_b = speed_move;

        if (to_initial) {
            // Each frame closes the fraction speed_move × deltaTime of the remaining gap, for
            // example 0.5 × 0.02 = 1%, so the target is only approached. The 0.01 distance check
            // is what flips the direction.
            element1.position += (ref_point1.position - element1.position) * speed_a * Time.deltaTime;
            if (Vector2.Distance(element1.position, ref_point1.position) < 0.01f) {
                to_initial = false;
            }
        } else {
            element1.position += (ref_point2.position - element1.position) * speed_a * Time.deltaTime;
            if (Vector2.Distance(element1.position, ref_point2.position) < 0.01f) {
                to_initial = true;
            }
        }

        // The line is set before element2 moves, so its far end trails element2 by one frame.
        _line.SetPosition(0, element1.position);
        _line.SetPosition(1, element2.position);
        element2.position += (element1.position - element2.position) * speed_b * Time.deltaTime;
    }

}
