/*
 * Awake places the parent object at depth -2.1, keeping its x and y.
 */
using UnityEngine;

public class ContenedorSpritesSections : MonoBehaviour {
    public Sprite[] recto_s1,recto_s2,recto_s3,recto_s4,esquina_s1,esquina_s2,esquina_s3,esquina_s4,tres_s1,tres_s2,tres_s3,tres_s4,final_s1,final_s2,final_s3,final_s4;
    private float shapes_z_pos = -2.1f;
    void Awake()
    {
        this.transform.parent.position = new Vector3(this.transform.parent.position.x , this.transform.parent.position.y,this.shapes_z_pos);
    }
}
