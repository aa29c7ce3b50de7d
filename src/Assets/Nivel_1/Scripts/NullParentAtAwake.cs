/*
 * Detaches the object from its parent on Awake, then, if change_to_parent is set, puts it under
 * the object named new_parent_name, creating an empty object with that name if none is found.
 */
using UnityEngine;

public class NullParentAtAwake : MonoBehaviour
{
    public bool change_to_parent;
    public string new_parent_name;
    void Awake()
    {
        this.transform.parent = null;
        if(change_to_parent)
        {
            if (GameObject.Find(new_parent_name))
            {
                this.transform.parent = GameObject.Find(new_parent_name).transform;
            }
            else
            {
                GameObject p = new GameObject();
                p.name = new_parent_name;
                this.transform.parent = p.transform;
            }
        }
    }
}
