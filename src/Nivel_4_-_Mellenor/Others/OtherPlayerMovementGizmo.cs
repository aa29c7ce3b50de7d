/*
 * Draws editor gizmo lines in the chosen color, joining each child's position to the next in
 * sibling order.
 */
using UnityEngine;

public class OtherPlayerMovementGizmo : MonoBehaviour
{
    public Color color;
    void OnDrawGizmos()
    {
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            Gizmos.color = color;
            Gizmos.DrawLine(transform.GetChild(i).position, transform.GetChild(i + 1).position);
        }
    }
}
