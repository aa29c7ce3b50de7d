/*
 * Moves this object around the corners of a 2D box collider in random back-and-forth sweeps,
 * following the box if it moves. ConfigureNewShape builds the corner points from the collider's
 * size and scale and starts the MoveAround coroutine, which tweens from corner to corner. That
 * coroutine may reverse at random and may stop at either end. After it ends, can_change_shape is
 * set and UseSame restarts the sweep on the same box two seconds later, unless ConfigureNewShape
 * is called first and cancels that pending restart.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MoveAroundShape : ActionAroundShape
{
    /// <summary>
    /// Values above 4 repeat the same four corners, since each index is taken modulo 4.
    /// </summary>
    [SerializeField] int cantidad_puntos = 4;
    public BoxCollider2D current_shape;
    Vector3[] points = null;

    bool move_around;
    Vector3 position_on_configuration;

    private void Start()
    {
        can_change_shape = true;
    }

    public override void ConfigureNewShape(BoxCollider2D shape)
    {
        CancelInvoke("UseSame");
        can_change_shape = false;
        
        current_shape = shape;
        position_on_configuration = current_shape.transform.position;
        points = new Vector3[cantidad_puntos];
        // The 0.15 margin keeps the path just outside the box. For size (2,1) at scale 1: bx =
        // 2.15, by = 1.15, so point 0 is the position plus (-1.075, 0.575).
        float bx = 0.15f + current_shape.size.x * current_shape.transform.localScale.x;
        float by = 0.15f + current_shape.size.y * current_shape.transform.localScale.y;
        for (int i = 0; i < cantidad_puntos; i++)
        {
            // Index modulo 4 gives 0 top-left, 1 top-right, 2 bottom-right and 3 bottom-left,
            // centred on the transform.
            points[i] = position_on_configuration + new Vector3((i % 4 == 0 || i % 4 == 3) ? -bx / 2f : bx / 2f, (i % 4 < 2) ? by / 2f : -by / 2f, 0f);
        }

        ExecuteMovingAround();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void StopMovingAround()
    {
        move_around = false;
    }

    void ExecuteMovingAround()
    {
        move_around = true;
        StartCoroutine("MoveAround");
    }

    IEnumerator MoveAround()
    {
        int index = 0;
        // The start is random: index 0 when sweeping upward, the last index when sweeping
        // downward.
        bool creciente = (Random.Range(0,2) == 0) ? true : false;
        if (creciente)
        {
            index = 0;
        }
        else
        {
            index = points.Length - 1;
        }

        transform.position = points[index];

        while (move_around)
        {
            // The offset lets the corners follow the box after it has moved since configuration.
            Vector3 current_offset = current_shape.transform.position - position_on_configuration;
            float duracion = Random.Range(1.5f, 3);

            Vector3 nueva_pos = points[index] + current_offset;
            nueva_pos.z = current_shape.transform.position.z + 1;

            // z snaps right away to one unit past the box, so only x and y are tweened.
            transform.position = new Vector3(transform.position.x, transform.position.y, nueva_pos.z);
            transform.DOMove(nueva_pos, duracion);
            yield return new WaitForSeconds(duracion);
            // 11 of the 50 values, 0 to 10, reverse the direction, about 22%.
            if (Random.Range(0, 50) <= 10)
            {
                creciente = !creciente;
            }

            if (creciente)
            {
                index++;
            }
            else
            {
                index--;
            }

            // At either end the index steps back onto the end corner and the direction flips, so
            // that corner is the next target again.
            if (index == points.Length || index == -1)
            {
                if (creciente)
                {
                    creciente = false;
                    index--;
                }
                else
                {
                    creciente = true;
                    index++;
                }

                if (Random.Range(0, 2) == 0)
                {
                    // The loop only exits after the current wait, so the last tween always
                    // finishes first.
                    StopMovingAround();
                }
            }
        }

        can_change_shape = true;
        Invoke("UseSame", 2);
    }

    void UseSame()
    {
        if (can_change_shape && current_shape)
        {
            can_change_shape = false;
            ExecuteMovingAround();
        }
    }
}
