/*
 * Scene-wide controller reached through the static instance. Awake spawns the detail particles
 * and, if absent, the indicator controller, saves ValoresGlobales and caches the main camera.
 * Start then either refreshes moved objects in the overworld or, in a level, gives each
 * MasterTarget pair a sprite taken in turn from shapes. HighlightThis draws a magenta rectangle
 * around an object with one LineRenderer reused across calls. LateUpdate recomputes that
 * rectangle's corners each frame from the stored width and height, and the line fades out half a
 * second after the last highlight request.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Controlador : MonoBehaviour {
    public int audio_index = -1;

    public Color current_background_color;

    public delegate void RestartAction();

    public static event RestartAction OnRestart;

    public float color_fondo_init = 0.9f;

    Transform indicadores;
	float[] values_indicadores;

	[HideInInspector]public Personaje.tipo_movimiento orientacion_respawn;
	public static Controlador instance;

    public Vector3 global_offset;
    public Vector3 respawn_pos;

    Button right;
    Button left;
    Button up;
    Button down;
    Text text_tips;

    public bool to_next_level;

    public BloqueNegativo nega_activado;

    public Sprite[] shapes;
    public float ortho_size_global = 18f;
    public float ortho_size_inicial = 18f;
    public bool on_pause = false;
    void Awake(){
		instance = this;

		GameObject particulas = Instantiate (Resources.Load("Prefabs/Detalles/Particulas", typeof(GameObject))) as GameObject;
		particulas.name = "ParticulasMecanicasDetalle";

		// Skipped when a ControlIndicadores already exists in the scene, so only one is created
		// here.
		if(!FindObjectOfType<ControlIndicadores>()){
			GameObject indicadores = Resources.Load("Prefabs/Personaje/ControlIndicadores", typeof(GameObject)) as GameObject;
			Instantiate(indicadores).name = "ControlIndicadores";
		}

		if(ValoresGlobales.instance){
			ValoresGlobales.instance.Save();
		}

        // Set in Awake so other scripts can use main_camera from their own Start.
        main_camera = Camera.main;

    }
    public Camera main_camera;
    public void Start()
    {
        if (ValoresGlobales.instance)
        {
            if (ValoresGlobales.instance.current_scene_type == Initializer.type.overworld)
            {
                ValoresGlobales.instance.UpdateObjetosTrasladados();
            }
            else if (ValoresGlobales.instance.current_scene_type == Initializer.type.level)
            {
                // Shapes are handed out round-robin from a random start: with 3 shapes and a start
                // of 2, masters get 2, 0, 1, 2 and so on. Both targets of a pair and their first
                // two children share one sprite.
                int shape_index = Random.Range(0, shapes.Length);
                MasterTarget[] masters = FindObjectsOfType<MasterTarget>();
                foreach (MasterTarget master in masters)
                {
                    // target 1
                    master.target1.GetComponent<SpriteRenderer>().sprite = shapes[shape_index];
                    master.target1.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = shapes[shape_index];
                    master.target1.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = shapes[shape_index];

                    // target 2
                    master.target2.GetComponent<SpriteRenderer>().sprite = shapes[shape_index];
                    master.target2.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = shapes[shape_index];
                    master.target2.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = shapes[shape_index];

                    shape_index++;

                    if (shape_index == shapes.Length)
                    {
                        shape_index = 0;
                    }
                }
            }
        }
    }

    private void StartGame()
    {
        Personaje.instance.puede_moverse = true;
    }

    void CancelHighlight()
    {
        if (highlight_line)
        {
            highlight_line.material.DOFade(0f, 0.25f);
        }
    }

    public void HighlightThis(GameObject obj)
    {
        // Restarting the invoke puts the fade-out 0.5 s after the latest call, so repeated calls
        // keep the outline visible.
        CancelInvoke("CancelHighlight");
        Invoke("CancelHighlight", 0.5f);

        // MovableOutline supplies explicit dimensions; otherwise the box collider size times local
        // scale is used, so size 2x1 at scale 3 gives 6x3.
        if (obj.GetComponent<MovableOutline>())
        {
            current_highlight_ancho = obj.GetComponent<MovableOutline>().ancho;
            current_highlight_alto = obj.GetComponent<MovableOutline>().alto;
        }
        else
        {
            current_highlight_ancho = obj.GetComponent<BoxCollider2D>().size.x * obj.transform.localScale.x;
            current_highlight_alto = obj.GetComponent<BoxCollider2D>().size.y * obj.transform.localScale.y;
        }
        if (!highlight_line)
        {
            // Created on first use only; later calls reparent the same line to the new object.
            GameObject line = new GameObject("HighlighLine");
            highlight_line = line.AddComponent<LineRenderer>();
            highlight_line.material = Resources.Load("Materials/BlackSprite", typeof(Material)) as Material;
            highlight_line.material.color = Color.magenta;
            highlight_line.startWidth = 0.1f;
            highlight_line.endWidth = 0.1f;
            highlight_line.numPositions = 5;
        }
        highlight_line.transform.position = obj.transform.position;
        // Parenting makes the line follow and rotate with the highlighted object.
        highlight_line.transform.parent = obj.transform;
        highlight_line.material.DOFade(1f, 0.25f);
    }

    LineRenderer highlight_line;
    float current_highlight_ancho;
    float current_highlight_alto;

    private void LateUpdate()
    {
        if (highlight_line)
        {
            Vector3[] highlight_points = new Vector3[5];
            // Corners run top-left, top-right, bottom-right, bottom-left along the line's own
            // right and up axes, so rotation is respected, each shifted by -0.5 on z.
            highlight_points[0] = highlight_line.transform.position - highlight_line.transform.right * (current_highlight_ancho / 2f) + highlight_line.transform.up * (current_highlight_alto / 2f) - Vector3.forward * 0.5f;
            highlight_points[1] = highlight_line.transform.position + highlight_line.transform.right * (current_highlight_ancho / 2f) + highlight_line.transform.up * (current_highlight_alto / 2f) - Vector3.forward * 0.5f;
            highlight_points[2] = highlight_line.transform.position + highlight_line.transform.right * (current_highlight_ancho / 2f) - highlight_line.transform.up * (current_highlight_alto / 2f) - Vector3.forward * 0.5f;
            highlight_points[3] = highlight_line.transform.position - highlight_line.transform.right * (current_highlight_ancho / 2f) - highlight_line.transform.up * (current_highlight_alto / 2f) - Vector3.forward * 0.5f;
            // Repeating the first corner as the fifth position closes the rectangle.
            highlight_points[4] = highlight_points[0];
            for (int i = 0; i < 5; i++)
            {
                highlight_line.SetPosition(i, highlight_points[i]);
            }
        }
    }
}
