/*
 * Sets this object's sprite to a random entry of the container list matching its type and section;
 * nothing changes without a container or sprites.
 */
using UnityEngine;

public class SelectShape : MonoBehaviour {

    public enum tipo { recto, esquina, tres, final }
    public tipo current_tipo;
    public int section = 1;

    public void UpdateBasicShape() {
        ContenedorSpritesSections c = FindObjectOfType<ContenedorSpritesSections>();
        if (!c) {
            return;
        }
        Sprite[][] sprites = {
            c.recto_s1, c.recto_s2, c.recto_s3, c.recto_s4, c.esquina_s1, c.esquina_s2, c.esquina_s3, c.esquina_s4,
            c.tres_s1, c.tres_s2, c.tres_s3, c.tres_s4, c.final_s1, c.final_s2, c.final_s3, c.final_s4 };
        // The index is type times four plus section minus one: tres (2) with section 3 gives 10,
        // which is tres_s3.
        Sprite[] opciones = sprites[(int)current_tipo * 4 + section - 1];
        if (opciones != null && opciones.Length > 0) {
            GetComponent<SpriteRenderer>().sprite = opciones[Random.Range(0, opciones.Length)];
        }
    }
}
