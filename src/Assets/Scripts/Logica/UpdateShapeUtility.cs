/*
 * In the editor, calls SelectShape.UpdateBasicShape whenever the selector's current_tipo or
 * section differs from the values seen on the previous Update, and disables itself once the game
 * is playing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UpdateShapeUtility : MonoBehaviour {

    SelectShape selector;
    SelectShape.tipo tipo_previo;
    int id_section_previo;

    void Start () {
        selector = GetComponent<SelectShape>();
	}

    void Update () {
        if(Application.isPlaying) {
            enabled = false;
        }
        if (tipo_previo != selector.current_tipo || id_section_previo != selector.section) {
            selector.UpdateBasicShape();
        }
        id_section_previo = selector.section;
        tipo_previo = selector.current_tipo;
    }
}
