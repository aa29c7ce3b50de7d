/*
 * Lets a block slide along one axis within limits and shows when its negative zone is active. A
 * BloqueNegativo OnEnterZone event with a matching id outlines it magenta, and OnExitZone outlines
 * it black. Callers test a proposed position with CanMove. When the test fails, the clamped edge
 * is stored in boundary_x or boundary_y, so SetOnBoundary only gives a correct position after a
 * failed CanMove on the same axis. UpdateBoundaries and CorregirCuandoRota change which axis and
 * limits apply. The half-extents used for clamping come from the BoxCollider2D size times local
 * scale.
 */
using DG.Tweening;
using UnityEngine;

public class MoveOnNega : MonoBehaviour
{
    public enum MovementDirection { horizontal, vertical }
    public enum BlockDirection { none, right, up }

    private MovableOutline _outline;
    private AudioSource _source;
    public bool inverse_movement;

    public int id_zona_negativa;
    [HideInInspector]
    public Vector2 decimales_inicial;

    public float limite_y_positivo, limite_y_negativo, limite_x_positivo, limite_x_negativo;
    private int current_case = 0;

    public SolidoGeneral _solidoColor;

    public MovementDirection current_movement;

    private BoxCollider2D _collider;
    private float _ancho, _alto;

    public BlockDirection blockedDirection;

    float boundary_x, boundary_y;

    /// <summary>
    /// Adds the outline here so the GetComponent call in Start finds it.
    /// </summary>
    private void Awake()
    {
        if(!GetComponent<MovableOutline>())
        {
            gameObject.AddComponent<MovableOutline>();
        }
    }
    private void Start()
    {
        // Starts a fully 3D looping clip at volume 0, so it makes no sound until something raises
        // the volume.
        _source = gameObject.AddComponent<AudioSource>();
        _source.loop = true;
        _source.clip = Resources.Load("Audio/Bloques/Bloques Magenta/loop_test_magenta", typeof(AudioClip)) as AudioClip;
        _source.spatialBlend = 1;
        _source.volume = 0;
        _source.Play();

        BloqueNegativo.OnEnterZone += HighElement;
        BloqueNegativo.OnExitZone += DownElement;

        _solidoColor = GetComponent<SolidoGeneral>();

        _collider = GetComponent<BoxCollider2D>();

        // Keeps only the fractional parts, e.g. x = 3.25 gives 0.25, and x = -1.25 floors to -2
        // and gives 0.75.
        decimales_inicial = new Vector2(transform.position.x - Mathf.FloorToInt(transform.position.x), transform.position.y - Mathf.FloorToInt(transform.position.y));

        // Half-width in world units, e.g. scale 2 with collider width 1 gives 1; CanMoveX keeps
        // the centre this far inside each limit.
        _ancho = transform.localScale.x * _collider.size.x / 2.0f;
        _alto = transform.localScale.y * _collider.size.y / 2.0f;

        _outline = GetComponent<MovableOutline>();
    }
    private void OnDestroy()
    {
        BloqueNegativo.OnEnterZone -= HighElement;
        BloqueNegativo.OnExitZone -= DownElement;
    }
    private void HighElement(BloqueNegativo zona_negativa)
    {
        if (id_zona_negativa == zona_negativa.id_zona_negativa)
        {
            _outline.Highlight(Color.magenta);
        }
    }
    private void DownElement(int id_zona_negativa)
    {
        if (this.id_zona_negativa == id_zona_negativa)
        {
            _outline.Highlight(Color.black);
            // Resets z to 0 when the zone is left.
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }
    }
    /// <summary>
    /// The same two parameters fill the y limits when the block moves vertically, with
    /// limite_izquierdo becoming the lower limit.
    /// </summary>
    public void UpdateBoundaries(float limite_izquierdo, float limite_derecho)
    {
        if (current_movement == MovementDirection.horizontal)
        {
            limite_x_positivo = limite_derecho;
            limite_x_negativo = limite_izquierdo;
        }
        else
        {
            limite_y_positivo = limite_derecho;
            limite_y_negativo = limite_izquierdo;
        }
    }
    public void CorregirCuandoRota()
    {
        // Swaps the axis and recomputes both half-extents from the current scale and collider
        // size.
        current_movement = current_movement == MovementDirection.horizontal ? MovementDirection.vertical : MovementDirection.horizontal;
        _ancho = transform.localScale.x * _collider.size.x / 2.0f;
        _alto = transform.localScale.y * _collider.size.y / 2.0f;
    }
    public bool CanMove(Vector3 new_pos)
    {
        if (current_movement == MovementDirection.horizontal)
        {
            return CanMoveX(new_pos.x);
        }
        else
        {
            return CanMoveY(new_pos.y);
        }
    }
    public Vector3 SetOnBoundary(Vector3 sentido_local)
    {
        Vector3 nueva_posicion = transform.position;
        // Any direction other than exactly Vector3.right is treated as vertical and uses
        // boundary_y.
        if (sentido_local == Vector3.right)
        {
            nueva_posicion.x = boundary_x;
        }
        else
        {
            nueva_posicion.y = boundary_y;
        }
        return nueva_posicion;
    }
    /// <summary>
    /// Movement is allowed only strictly between the limits. With limits -5..5 and _ancho 1, the
    /// range is (-4, 4): 4.5 stores boundary_x = 4 and returns false, and exactly 4 is also
    /// rejected.
    /// </summary>
    private bool CanMoveX(float new_pos_x)
    {
        float max_x = limite_x_positivo - _ancho;
        float min_x = limite_x_negativo + _ancho;

        if (new_pos_x < max_x && new_pos_x > min_x)
        {
            return true;
        }
        else
        {
            boundary_x = new_pos_x >= max_x ? max_x : min_x;
            return false;
        }
    }
    private bool CanMoveY(float new_pos_y)
    {
        float max_y = limite_y_positivo - _alto;
        float min_y = limite_y_negativo + _alto;

        if (new_pos_y < max_y && new_pos_y > min_y)
        {
            return true;
        }
        else
        {
            // A rejected value at or beyond the top snaps to max_y, and anything else snaps to
            // min_y.
            boundary_y = new_pos_y >= max_y ? max_y : min_y;
            return false;
        }
    }
}
