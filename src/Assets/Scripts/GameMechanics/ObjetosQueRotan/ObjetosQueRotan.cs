/*
 * Acts as the pivot for a set of objects that rotate together. It reparents them under
 * SelectorColoresBase.instance, then each frame places itself at a fixed offset in the first
 * object's local frame, so it turns with that object. For each object it creates a transparent
 * cyan shadow sprite. ShowCross fades these in at the pose the objects would have after a 90° turn
 * about this pivot, and HideCross fades them out. Rotador.OnEndFix re-runs SetOffsets, which
 * recomputes the offsets only when the first object's scale has changed.
 */
using DG.Tweening;
using UnityEngine;
public class ObjetosQueRotan : MonoBehaviour
{
    public Transform[] objects_to_rotate;
    private Transform original_parent;
    public int id_rotador;

    public bool origin;

    public SpriteRenderer cross_sprite;


    public Vector3 escala_inicial_objeto;

    public Sprite blank_sprite;
    private SpriteRenderer[] shadows;
    private Transform shadows_parent;

    float offset_x, offset_y;

    private void Awake()
    {
        Rotador.OnEndFix += SetOffsets;

        if (objects_to_rotate.Length == 0)
        {
            Debug.LogWarning("##ADVERTENCIA## Hay puntos de rotación que no tiene asignados objetos para rotar");
            Destroy(this);
        }

        foreach (Transform T in objects_to_rotate)
        {
            // Every rotated object gets a MovableOutline if it lacks one.
            if(!T.GetComponent<MovableOutline>())
            {
                T.gameObject.AddComponent<MovableOutline>();
            }
        }
    }
    private void OnDestroy()
    {
        Rotador.OnEndFix -= SetOffsets;
    }
    public void SetOffsets()
    {
        // The scale comparison also gates the call from Start, which stores offsets only if the
        // stored scale differs from the object's current scale.
        if(escala_inicial_objeto != objects_to_rotate[0].localScale)
        {
            escala_inicial_objeto = objects_to_rotate[0].localScale;
            // World-space difference from the first object to this pivot. Update reapplies it
            // along that object's right and up axes. For example, pivot (2,3) and object (1,1)
            // give offsets (1,2), and after a 90° counterclockwise turn the pivot sits at object +
            // (-2,1).
            offset_x = -objects_to_rotate[0].position.x + transform.position.x;
            offset_y = -objects_to_rotate[0].position.y + transform.position.y;
        }
    }
    void Start()
    {
        shadows_parent = new GameObject(gameObject.name + "_Shadows").transform;
        blank_sprite = Resources.Load("Textures/base2", typeof(Sprite)) as Sprite;
        shadows = new SpriteRenderer[objects_to_rotate.Length];
        for (int i = 0; i < objects_to_rotate.Length; i++)
        {
            objects_to_rotate[i].parent = SelectorColoresBase.instance.transform;
            GameObject shad = new GameObject("shadow");
            shadows[i] = shad.AddComponent<SpriteRenderer>();
            shadows[i].sprite = blank_sprite;
            shad.transform.localScale = objects_to_rotate[i].localScale;
            shad.transform.position = objects_to_rotate[i].position;
            shad.transform.parent = shadows_parent;
            // Cyan with alpha subtracted to 0, so shadows are invisible until ShowCross fades them
            // in.
            shadows[i].color = Color.cyan - new Color(0, 0, 0, 1);
        }

        // The pivot is detached only after the objects are reparented, so it no longer inherits
        // any parent transform.
        transform.parent = null;

        SetOffsets();

        cross_sprite.color = Color.black;
    }
    private void Update()
    {
        // The -0.1 z keeps the pivot slightly in front of the first object.
        transform.position = objects_to_rotate[0].position + objects_to_rotate[0].right*offset_x + objects_to_rotate[0].up*offset_y - Vector3.forward * 0.1f;
    }
    public void ShowCross()
    {
        for (int i = 0; i < objects_to_rotate.Length; i++)
        {
            // Killing the running fade first prevents a quick Show/Hide sequence from stacking
            // tweens.
            shadows[i].DOKill();
            shadows[i].DOFade(0.5f, 0.25f);
            float ang_offset = 90;

            // The shadow copies the object's world scale, position (pushed 2 units forward in -z)
            // and rotation, and is then turned about the pivot.
            shadows[i].transform.localScale = objects_to_rotate[i].lossyScale;
            shadows[i].transform.position = objects_to_rotate[i].position - 2 * Vector3.forward;
            shadows[i].transform.eulerAngles = objects_to_rotate[i].eulerAngles;

            // Horizontal movement turns the shadow counterclockwise about +z, and any other type
            // turns it clockwise.
            if(Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
            {
                shadows[i].transform.RotateAround(transform.position, Vector3.forward, ang_offset);
            }
            else
            {
                shadows[i].transform.RotateAround(transform.position, -Vector3.forward, ang_offset);
            }
        }

        cross_sprite.DOKill();
        cross_sprite.DOColor(Color.cyan, 0.5f);
    }
    public void HideCross()
    {
        for (int i = 0; i < objects_to_rotate.Length; i++)
        {
            shadows[i].DOKill();
            shadows[i].DOFade(0.0f, 0.25f);
        }

        cross_sprite.DOKill();
        cross_sprite.DOColor(Color.black, 0.5f);
    }

    void SetInitialConfiguration()
    {
        origin = false;
    }
}
