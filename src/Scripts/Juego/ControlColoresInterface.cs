/*
 * Recolours the tutorial and menu UI on every scene load. Awake finds the Image and Text parts
 * under the children named Tutorial and Menu and subscribes CheckColores to
 * SceneManager.sceneLoaded. OnDestroy removes the subscription. Menu scenes leave the colours
 * unchanged; limbo scenes get white rectangles and other scenes black ones, with backgrounds and
 * texts in each case at zero alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ControlColoresInterface : MonoBehaviour {
    private Image rectangulo_tuto,back_tuto,rectangulo1_menu,rectangulo2_menu,back_menu;
    private Text texto_tuto,option1_menu,option2_menu;
	// Use this for initialization
	void Awake () {
        Transform hijo_tutorial = this.transform.FindChild("Tutorial");
        // Under Tutorial, the Image named Back becomes the backdrop, any other Image becomes the
        // rectangle, and any child without an Image is read as the text; if several children
        // match, the last one wins.
        for (int i = 0; i < hijo_tutorial.childCount; i++)
        {
            if (hijo_tutorial.GetChild(i).GetComponent<Image>())
            {
                if (hijo_tutorial.GetChild(i).name == "Back")
                {
                    this.back_tuto = hijo_tutorial.GetChild(i).GetComponent<Image>();
                }
                else
                {
                    this.rectangulo_tuto = hijo_tutorial.GetChild(i).GetComponent<Image>();
                }
            }
            else
            {
                this.texto_tuto = hijo_tutorial.GetChild(i).GetComponent<Text>();
            }
        }

        Transform hijo_menu = this.transform.FindChild("Menu");
        // Under Menu, Images other than Back are skipped; a non-Image child named Return gives
        // option 1, any other gives option 2, and each option's rectangle is that child's first
        // child.
        for (int i = 0; i < hijo_menu.childCount; i++)
        {
            if (hijo_menu.GetChild(i).GetComponent<Image>())
            {
                if (hijo_menu.GetChild(i).name == "Back")
                {
                    this.back_menu = hijo_menu.GetChild(i).GetComponent<Image>();
                }
            }
            else
            {
                if (hijo_menu.GetChild(i).name == "Return")
                {
                    this.option1_menu = hijo_menu.GetChild(i).GetComponent<Text>();
                    this.rectangulo1_menu = hijo_menu.GetChild(i).GetChild(0).GetComponent<Image>();
                }
                else
                {
                    this.option2_menu = hijo_menu.GetChild(i).GetComponent<Text>();
                    this.rectangulo2_menu = hijo_menu.GetChild(i).GetChild(0).GetComponent<Image>();
                }
            }
        }


        


        // Paired with the removal in OnDestroy, so a destroyed instance is no longer called on
        // later scene loads.
        SceneManager.sceneLoaded += CheckColores;
	}

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= CheckColores;
    }

    void CheckColores(Scene scene,LoadSceneMode mode)
    {
        if (ValoresGlobales.instance.current_scene_type != Initializer.type.menu)
        {
            
                // Both transparent colours have zero alpha, so backgrounds and texts start
                // invisible and only the rectangles are opaque.
                Color transparente_white = Color.white;
                transparente_white.a = 0f;
                Color transparente_black = Color.black;
                transparente_black.a = 0f;
            // Limbo uses white rectangles with white text over a black backdrop; other non-menu
            // scenes invert this to black on white.
            if (ValoresGlobales.instance.current_scene_type == Initializer.type.limbo)
            {
                
                this.back_tuto.color = transparente_black;
                this.texto_tuto.color = transparente_white;
                this.rectangulo_tuto.color = Color.white;

                this.back_menu.color = transparente_black;
                this.option1_menu.color = transparente_white;
                this.rectangulo1_menu.color = Color.white;
                this.option2_menu.color = transparente_white;
                this.rectangulo2_menu.color = Color.white;

            }
            else
            {
                this.back_tuto.color = transparente_white;
                this.texto_tuto.color = transparente_black;
                this.rectangulo_tuto.color = Color.black;

                this.back_menu.color = transparente_white;
                this.option1_menu.color = transparente_black;
                this.rectangulo1_menu.color = Color.black;
                this.option2_menu.color = transparente_black;
                this.rectangulo2_menu.color = Color.black;

            }
        }
        
    }
}
