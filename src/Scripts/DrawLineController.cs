/*
 * Animates a LineRenderer through the world positions of the grandchildren under the first child,
 * which serve as ordered path points. It can grow the line point by point from the first or the
 * last point, and retract it. A separate method shows the whole line at once. Each coroutine eases
 * a single vertex toward its target over several frames before moving to the next one. When
 * _limboZone is set, each coroutine calls AumentarLineaMostrando before animating and
 * DisminuirLineaMostrando after, bracketing the animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class DrawLineController : MonoBehaviour {
    LineRenderer _line;
    /// <summary>
    /// Optional; every animation coroutine checks it for null before notifying it.
    /// </summary>
    public LimboDoorZone _limboZone;
    float velocidad_base;
    /// <summary>
    /// Assigned a prefab in the inspector; Start replaces it with a child instance at this
    /// position, stores its scale and shrinks it to zero so it can grow in.
    /// </summary>
    public GameObject point_halo;
    Vector3 original_halo_scale;
    int previous = -1;
    void Start() {
        if (point_halo) {
            point_halo = Instantiate(point_halo, transform);
            point_halo.name = "Halo";
            point_halo.transform.position = transform.position;

            original_halo_scale = point_halo.transform.localScale;

            point_halo.transform.localScale = Vector3.zero;
        }

        // Starting easing rate; each coroutine resets its local speed to this for every point.
        velocidad_base = 2.5f;
    }

    IEnumerator MostrarIndicadorCompleto() {
        if (_limboZone) {
            _limboZone.AumentarLineaMostrando();
        }
        _line = GetComponent<LineRenderer>();

        // Waits a random 0.25 to 0.5 seconds before drawing starts.
        yield return new WaitForSeconds(Random.Range(.25f, .5f));

        int cantidad_puntos = transform.GetChild(0).childCount;

        Vector3 last_pos = transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1).position;

        // DOTween grows the halo back to its stored scale over one second while the tip moves.
        if (point_halo) point_halo.transform.DOScale(original_halo_scale, 1f);

        for (int a = 0; a < cantidad_puntos; a++) {
            // The line gains one vertex per point, so only the segments reached so far are
            // visible.
            _line.numPositions = a + 1;

            Vector3 next_pos = transform.GetChild(0).GetChild(a).position;
            // For the first point the start equals the target, so the loop is skipped and vertex 0
            // is placed directly.
            Vector3 previous_pos = (a == 0) ? (next_pos) : transform.GetChild(0).GetChild(a - 1).position;

            float velocidad = velocidad_base;

            // Each frame the vertex moves deltaTime*speed of the remaining gap, and speed then
            // grows 10%; at 60 fps it first covers about 2.5/60 ≈ 4%, and after 30 frames
            // 2.5*1.1^30 ≈ 43.6 gives about 73%. Vector2.Distance ignores z, and the loop stops
            // within 0.1 units.
            while (Vector2.Distance(next_pos, previous_pos) > 0.1f) {
                previous_pos += (next_pos - previous_pos) * Time.deltaTime * velocidad;
                _line.SetPosition(a, previous_pos);

                if (point_halo) point_halo.transform.position = previous_pos;
                yield return new WaitForEndOfFrame();

                velocidad *= 1.1f;

            }

            // Snaps the halo and vertex onto the exact point, since the loop stops up to 0.1
            // short.
            if (point_halo) point_halo.transform.position = next_pos;
            _line.SetPosition(a, next_pos);
        }

        if (point_halo) point_halo.transform.DOScale(Vector3.zero, 1f);

        if (_limboZone) {
            _limboZone.DisminuirLineaMostrando();
        }
    }

    /// <summary>
    /// Same easing, but walks the points from last to first while filling vertices from index 0, so
    /// the line grows from the final point back to the first; there is no halo.
    /// </summary>
    IEnumerator MostrarIndicadorCompletoInvertido() {
        if (_limboZone) {
            _limboZone.AumentarLineaMostrando();
        }
        _line = GetComponent<LineRenderer>();

        yield return new WaitForSeconds(Random.Range(.25f, .5f));

        int cantidad_puntos = transform.GetChild(0).childCount;

        Vector3 last_pos = transform.GetChild(0).GetChild(0).position;

        int index_position = 0;


        for (int a = (cantidad_puntos - 1); a > -1; a--) {
            _line.numPositions = index_position + 1;

            Vector3 next_pos = transform.GetChild(0).GetChild(a).position;
            Vector3 previous_pos = (a == (cantidad_puntos - 1)) ? (next_pos) : transform.GetChild(0).GetChild(a + 1).position;

            float velocidad = velocidad_base;

            while (Vector2.Distance(next_pos, previous_pos) > 0.1f) {
                previous_pos += (next_pos - previous_pos) * Time.deltaTime * velocidad;
                _line.SetPosition(index_position, previous_pos);

                yield return new WaitForEndOfFrame();

                velocidad *= 1.1f;

            }

            _line.SetPosition(index_position, next_pos);

            index_position++;

        }

        if (_limboZone) {
            _limboZone.DisminuirLineaMostrando();
        }
    }

    IEnumerator OcultarIndicadorCompleto() {
        if (_limboZone) {
            _limboZone.AumentarLineaMostrando();
        }

        _line = GetComponent<LineRenderer>();
        yield return new WaitForSeconds(Random.Range(.25f, .5f));

        // Needs numPositions no greater than the point count, since each vertex index is also used
        // as a point index.
        for (int a = _line.numPositions - 1; a > -1; a--) {

            // Moves each vertex, from the second to last back to the first, from its own point to
            // the following point's position, then clears the line.
            Vector3 previous_pos = transform.GetChild(0).GetChild(a).position;
            Vector3 next_pos = (a == _line.numPositions - 1) ? (previous_pos) : transform.GetChild(0).GetChild(a + 1).position;

            float velocidad = velocidad_base;

            while (Vector2.Distance(next_pos, previous_pos) > 0.1f) {
                previous_pos += (next_pos - previous_pos) * Time.deltaTime * velocidad;
                _line.SetPosition(a, previous_pos);

                yield return new WaitForEndOfFrame();
                velocidad *= 1.1f;

            }
        }

        _line.numPositions = 0;

        if (_limboZone) {
            _limboZone.DisminuirLineaMostrando();
        }
    }
    IEnumerator OcultarIndicadorCompletoInvertido() {
        if (_limboZone) {
            _limboZone.AumentarLineaMostrando();
        }
        _line = GetComponent<LineRenderer>();

        // Reverses the current vertex order before retracting.
        Vector3[] posiciones = new Vector3[_line.numPositions];

        for (int a = 0; a < _line.numPositions; a++) {

            posiciones[_line.numPositions - 1 - a] = _line.GetPosition(a);

        }

        _line.SetPositions(posiciones);

        yield return new WaitForSeconds(Random.Range(.5f, .75f));

        int amount_points = transform.GetChild(0).childCount;

        // numPositions drops by one per pass, so index amount_points-1-a is always the current
        // last vertex; it is eased from point a toward point a+1 and then removed. This assumes
        // the line starts with one vertex per point.
        for (int a = 0; a < amount_points; a++) {

            Vector3 previous_pos = transform.GetChild(0).GetChild(a).position;
            Vector3 next_pos = (a == amount_points - 1) ? (previous_pos) : transform.GetChild(0).GetChild(a + 1).position;

            float velocidad = velocidad_base;

            while (Vector2.Distance(next_pos, previous_pos) > 0.1f) {
                previous_pos += (next_pos - previous_pos) * Time.deltaTime * velocidad;
                _line.SetPosition(amount_points - 1 - a, previous_pos);

                yield return new WaitForEndOfFrame();

                velocidad *= 1.1f;

            }

            _line.numPositions--;
        }

        _line.numPositions = 0;

        if (_limboZone) {
            _limboZone.DisminuirLineaMostrando();
        }

    }
    /// <summary>
    /// Draws the full path instantly, then tints the first and last points and the line material
    /// white; both end points must carry a SpriteRenderer.
    /// </summary>
    public void MostrarLineaCompleta() {
        _line = GetComponent<LineRenderer>();
        _line.numPositions = transform.GetChild(0).childCount;

        for (int a = 0; a < _line.numPositions; a++) {
            _line.SetPosition(a, transform.GetChild(0).GetChild(a).position);
        }

        transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
        transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1).GetComponent<SpriteRenderer>().color = Color.white;

        _line.material.color = Color.white;
    }

}
