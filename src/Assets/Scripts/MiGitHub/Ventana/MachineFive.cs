/*
 * Moves the exterior transform repeatedly around a closed loop of points, easing toward each one
 * in turn while spinning the interior transform and pulsing the corazon scale. Start draws the
 * loop once as a closed LineRenderer and drops exterior at a random spot on the way to the first
 * point. Each frame Update either keeps travelling, or shrinks corazon once a point is reached.
 * When corazon has shrunk, it fires an expanding, fading wave on onda and moves on to the next
 * point. current_index is the shared cursor and wraps to 0 after the last point.
 */
using UnityEngine;
using DG.Tweening;

public class MachineFive : MonoBehaviour {
    public TrailRenderer _trail;
    public Transform interior;
    public Transform exterior;
    public Transform corazon;
    public Transform onda;
    public Transform[] points_exterior;
    private int current_index;
    private float init_distance;
    private Vector3 escala_objetivo;
    private Tween fade_tween;

    public Color color;

    private float rotation_speed = 25;
    private float factor_movement = 2f;

    private void Start() {
        escala_objetivo = new Vector3(0.5f, 0.5f, 0.5f);
        // Measured once against point 0 and before the random placement below, so later ratios are
        // relative to this first gap and can exceed 1 for farther points.
        init_distance = Vector2.Distance(exterior.position, points_exterior[current_index].position);

        LineRenderer l = gameObject.AddComponent<LineRenderer>();
        // One extra position repeats the first point so the drawn line closes the loop.
        l.numPositions = points_exterior.Length + 1;
        for (int i=0; i<points_exterior.Length; i++) {
            l.SetPosition(i, points_exterior[i].position + Vector3.forward);
        }
        l.SetPosition(points_exterior.Length, points_exterior[0].position + Vector3.forward);
        l.startWidth = 0.0125f * transform.localScale.x;
        l.endWidth = 0.0125f * transform.localScale.x;
        l.material = Resources.Load("Materials/BlackSprite", typeof(Material)) as Material;

        exterior.position = Vector3.Lerp(exterior.position, points_exterior[current_index].position, Random.Range(0f, 1f));
    }

    private void Update() {
        // Distances are 2D, so the z offset is ignored when judging arrival.
        if (Vector2.Distance(exterior.position, points_exterior[current_index].position) > 0.05f) {
            // Covers a fixed fraction of the remaining gap per second, so it slows as it nears the
            // point and relies on the 0.05 threshold to finish.
            exterior.position += (points_exterior[current_index].position - exterior.position) * Time.deltaTime * factor_movement;
            float ratio = Vector2.Distance(exterior.position, points_exterior[current_index].position) / init_distance;
            // Rotation is added per frame and scaled by ratio, so the spin fades as exterior
            // approaches the point.
            interior.localRotation = Quaternion.Euler(0, 0, interior.localRotation.eulerAngles.z + rotation_speed * ratio);
            corazon.localScale += (escala_objetivo - corazon.localScale) * Time.deltaTime * factor_movement;
        } else {
            // Shrinks ten times faster than it grows; the next leg regrows it toward
            // escala_objetivo.
            corazon.localScale += (Vector3.zero - corazon.localScale) * Time.deltaTime * factor_movement * 10;
            if (corazon.localScale.x <= 0.05f) {
                //DoTween para generar la onda
                ExecuteWave();

                current_index++;
                if (current_index == points_exterior.Length) {
                    current_index = 0;
                }
            }
        }
    }

    private void ExecuteWave() {
        Rectangulo rec = onda.GetComponent<Rectangulo>();

        onda.DOKill();
        onda.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        float time_wave = 1f;
        // The fade lasts 25% longer than the scale-up: 1s of growth, 1.25s of fade.
        float fade_wave = time_wave + time_wave * 0.25f;
        onda.DOScale(15f, time_wave).SetEase(Ease.OutCubic);
        // Any running fade is stopped before fade_value is reset to 1, so waves can restart
        // cleanly.
        fade_tween.Kill();
        rec.fade_value = 1f;
        fade_tween = DOTween.To(()=> rec.fade_value, x=> rec.fade_value=x , 0f, fade_wave);        
    }

    private void OnDrawGizmos() {
        for (int i=0; i<points_exterior.Length-1; i++) {
            Gizmos.color = color;
            Gizmos.DrawLine(points_exterior[i].position, points_exterior[i + 1].position);
        }
        Gizmos.color = color;
        // Closing edge from the last point back to the first.
        Gizmos.DrawLine(points_exterior[0].position, points_exterior[points_exterior.Length - 1].position);
    }

}
