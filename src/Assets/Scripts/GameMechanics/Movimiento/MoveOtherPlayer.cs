/*
 * Moves another object along waypoints taken from the children of several parent transforms, one
 * parent's segment at a time. Awake puts every child position into one flat array, and
 * UpdateCurrentBoundaries picks out the slice that belongs to the current parent. GoToNextPos then
 * steps the index forward or back, tweens the other transform to that point and schedules itself
 * again after each move. With loop set, the object bounces between the two ends of the segment;
 * without it, it stops at an end. IncreaseParentIndex and DecreaseParentIndex either switch to a
 * neighbouring segment or reverse the direction.
 */
using DG.Tweening;
using UnityEngine;

public class MoveOtherPlayer : MonoBehaviour
{
    public float speed = 7.5f;
    public bool with_delay = true;
    public Ease using_easing = Ease.Linear;

    public Transform other;
    public Transform[] point_parents;
    public bool play_on_awake;
    public bool loop;
    /// <summary>
    /// Child count of each parent, used to find where that parent's points start and end inside
    /// points.
    /// </summary>
    int[] length_per_parent;

    int current_parent_index;

    int current_index;
    /// <summary>
    /// Positions of all children, grouped parent by parent in hierarchy order and captured once in
    /// Awake, so later moves of the children have no effect.
    /// </summary>
    Vector3[] points;
    bool go_back;
    public bool stop;
    /// <summary>
    /// Exclusive end of the current segment; current_min is its first index.
    /// </summary>
    int current_max;
    int current_min;

    void Awake()
    {
        int total = 0;

        length_per_parent = new int[point_parents.Length];

        for (int i = 0; i < point_parents.Length; i++)
        {
            length_per_parent[i] = point_parents[i].childCount;
            total += point_parents[i].childCount;
        }

        points = new Vector3[total];

        int index = 0;

        for (int i = 0; i < point_parents.Length; i++)
        {
            for (int j = 0; j < length_per_parent[i]; j++)
            {
                points[index] = point_parents[i].GetChild(j).position;
                index++;
            }
        }

        UpdateCurrentBoundaries();

        if (play_on_awake)
        {
            GoToNextPos();
        }
    }

    public void Play()
    {
        stop = false;
        GoToNextPos();
    }
    /// <summary>
    /// Adds up the child counts of earlier parents to get the segment start and puts the index on
    /// that first point. For example, counts {3, 4} with parent 1 give min 3 and max 7.
    /// </summary>
    void UpdateCurrentBoundaries()
    {
        current_min = 0;
        current_max = 0;

        for (int i = 0; i < current_parent_index; i++)
        {
            current_min += length_per_parent[i];
        }

        current_max = current_min + length_per_parent[current_parent_index];

        current_index = current_min;
    }
    public void IncreaseParentIndex()
    {
        // This is true only after a non-looping forward run has stopped, because GoToNextPos
        // leaves the index on current_max in that case. The next parent, wrapping to 0, then
        // becomes active; otherwise only the direction flips. Neither branch starts a move, so
        // Play has to follow.
        if (current_index == current_max)
        {
            current_parent_index++;
            if (current_parent_index == point_parents.Length)
            {
                current_parent_index = 0;
            }

            UpdateCurrentBoundaries();
        }
        else
        {
            go_back = !go_back;
        }
    }
    public void DecreaseParentIndex()
    {
        // Switches to the previous parent, wrapping to the last one, only while the index sits on
        // the segment's first point; otherwise the direction flips.
        if (current_index == current_min)
        {
            current_parent_index--;
            if (current_parent_index == -1)
            {
                current_parent_index = point_parents.Length - 1;
            }

            UpdateCurrentBoundaries();
        }
        else
        {
            go_back = !go_back;
        }
    }
    void GoToNextPos()
    {
        if (!go_back)
        {
            current_index++;

            // Reaching the exclusive end while looping steps back onto the last point, so the next
            // tween goes to where the object already is and takes zero time before the reverse run
            // starts.
            if (current_index == current_max)
            {
                if (loop)
                {
                    current_index--;
                    go_back = true;
                }
                else
                {
                    stop = true;
                }
            }
        }
        else
        {
            current_index--;

            // Going below the segment start while looping returns the index to the first point and
            // turns the run forward again.
            if(current_index < current_min)
            {
                if (loop)
                {
                    current_index++;
                    go_back = false;
                }
                else
                {
                    stop = true;
                }
            }
        }
       
        if (!stop)
        { 
            if (points == null)
            {
                stop = true;
                return;
            }

            // The duration keeps the speed constant: 15 units at speed 7.5 take 2 seconds.
            float move_time = Vector3.Distance(other.position, points[current_index]) / speed;

            if (with_delay)
            {
                other.DOMove(points[current_index], move_time).SetEase(using_easing);
                // Schedules the next step by name after the tween time plus a random 0.1 to 0.25 s
                // pause. If stop is set in the meantime, the chain ends at that step without
                // moving.
                Invoke("GoToNextPos", move_time + Random.Range(0.1f, 0.25f));
            }
            else
            {
                // Without delay, the next step starts as soon as the tween completes.
                other.DOMove(points[current_index], move_time).SetEase(using_easing).OnComplete(GoToNextPos);
            }
        }
    }
}
