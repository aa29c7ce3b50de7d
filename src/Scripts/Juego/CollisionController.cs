/*
 * Builds a probe box from a shape and a check position, then tests whether that box overlaps
 * anything on physics layer 8.
 */
using UnityEngine;

public class CollisionController : MonoBehaviour {

    /// <summary>
    /// The box is 75% of the shape's scale; if check_pos differs from the shape in x, that axis
    /// takes the character's x and an absolute width of 0.75 (shape scale (4,1) gives (0.75,0.75));
    /// otherwise the y test applies the same way.
    /// </summary>
    public void UpdateShape(GameObject shape, Vector3 check_pos)
    {
        Vector3 new_scale = shape.transform.localScale * 0.75f;
        if (check_pos.x != shape.transform.position.x)
        {
            check_pos.x = Personaje.instance.transform.position.x;
            new_scale.x = 0.75f;
        }
        else if (check_pos.y != shape.transform.position.y)
        {
            check_pos.y = Personaje.instance.transform.position.y;
            new_scale.y = 0.75f;
        }
        this.transform.localScale = new_scale;
        this.transform.position = check_pos;
    }

    public bool CanFit()
    {
        // The box size comes from this object's localScale, set by UpdateShape, so UpdateShape has
        // to run before this call. Any overlap returns false, and each hit carrying SolidoGeneral
        // is told to glow.
        Collider2D[] hit = Physics2D.OverlapBoxAll(this.transform.position, this.transform.localScale, 0f, (1 << 8));
        if (hit.Length > 0)
        {
            for (int i = 0;i < hit.Length;i++)
            {
                if (hit[i].GetComponent<SolidoGeneral>())
                {
                    hit[i].GetComponent<SolidoGeneral>().BlockedGlow();
                }
            }
            return false;
        }
        else
        {
            return true;
        }
    }
}
