/*
 * Fades the main camera background to the chosen colour over 2.9 seconds, relying on
 * Controlador.instance.main_camera. After six seconds it fades the alpha of the text object named
 * TheEnd, then loads the Main scene. Pressing F toggles fullscreen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndScreen : MonoBehaviour {
    private bool ocultar;

    public Color color;

    void Start() {
        DOTween.To(() => Controlador.instance.main_camera.backgroundColor, x => Controlador.instance.main_camera.backgroundColor = x, color, 2.9f);
        Invoke("Ocultar", 6);
    }

    void Ocultar() {
        ocultar = true;
    }

    void End() {
        SceneManager.LoadScene("Main");
    }

    // Update is called once per frame
    void Update() {

        if (Input.GetKeyDown(KeyCode.F)) {
            Screen.fullScreen = !Screen.fullScreen;
        }

        if (ocultar) {
            // Alpha drops by deltaTime per frame, so a fully opaque title fades in about one
            // second.
            if (GameObject.Find("TheEnd").GetComponent<UnityEngine.UI.Text>().color.a > 0f) {
                GameObject.Find("TheEnd").GetComponent<UnityEngine.UI.Text>().color -= new Color(0f, 0f, 0f, 1f) * Time.deltaTime;

            }
            else {
                End();
            }
        }
    }
}
