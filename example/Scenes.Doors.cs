// The doors of the overworld and the levels, their keys and zones, and the holes between levels, built in code (jobs.md J12–J16).
using UnityEngine;

public static partial class Scenes
{
    // The overworld's PuertaInicial: a door with the global details, whose rays light up when the world is completed.
    public static PuertaGlobal InitialDoor(Vector3 position, Transform parent = null)
    {
        PuertaGlobal door = Door("PuertaInicial", position, parent);
        Transform detalles = Make<Transform>("DetallesPuertaGlobal", door.transform);
        Make<SpriteRenderer>("Marco", detalles);
        Transform rayos = Make<Transform>("Rayos", detalles);
        for (int i = 0; i < 6; i++) Add<LineRenderer>(Make<SpriteRenderer>("Rayo" + i, rayos).gameObject);
        Make<SpriteRenderer>("Brillo", Make<SpriteRenderer>("Rombo", detalles).transform);
        return door;
    }

    // An overworld door to a level, with the line drawn from it when its level is completed.
    public static PuertaGlobal LevelDoor(int id, Vector3 position, Transform parent = null)
    {
        PuertaGlobal door = Door("Puerta" + id, position, parent);
        door.contenedor_indicadores = DoorLine("Indicador" + id, position, position + Vector3.up * 4f, position + new Vector3(4f, 4f));
        return door;
    }

    // A line to draw (DrawLineController): its first child holds the points, the last point has a child of its own.
    public static LineRenderer DoorLine(string name, params Vector3[] points)
    {
        LineRenderer line = Make<LineRenderer>(name);
        line.numPositions = 0;
        Add<DrawLineController>(line.gameObject);
        Transform puntos = Make<Transform>("Puntos", line.transform);
        SpriteRenderer punto = null;
        foreach (Vector3 p in points)
        {
            punto = Make<SpriteRenderer>("Punto", puntos);
            punto.transform.position = p;
        }
        Make<SpriteRenderer>("Rombo", punto.transform);
        return line;
    }

    // A door's key (PuertaTrigger): a child of its door, with its moving part (front, back, trail) and a trigger the player pushes.
    public static PuertaTrigger Key(PuertaGlobal door, Vector3 position, float size = 8f)
    {
        PuertaTrigger key = Make<PuertaTrigger>("Trigger", door.transform);
        key.transform.position = position;
        BoxCollider2D trigger = Add<BoxCollider2D>(key.gameObject);
        trigger.isTrigger = true;
        trigger.size = new Vector2(size, size);
        Transform objeto = Make<Transform>("Objeto", key.transform);
        Make<SpriteRenderer>("Frente", objeto);
        Make<SpriteRenderer>("Fondo", objeto);
        Make<TrailRenderer>("Estela", objeto);
        key.onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;
        return key;
    }

    // A zone (ControlZona): its id is the last digit of its name, its doors are its children.
    public static ControlZona Zone(int id, Vector3 position)
    {
        ControlZona zona = Make<ControlZona>("Zona" + id);
        zona.transform.position = position;
        return zona;
    }

    // A block that slides by desplazamiento when its zone opens.
    public static MoveOnCompletedZone ZoneBlock(Vector3 position, Vector3 desplazamiento)
    {
        MoveOnCompletedZone block = Add<MoveOnCompletedZone>(Solid(position, Vector3.one, "BloqueZona").gameObject);
        block.desplazamiento = desplazamiento;
        return block;
    }

    // A hole (TransitionChangeLevel): a hidden sprite with a trigger that leads to next_level's hole next_hole.
    public static TransitionChangeLevel Hole(int hole_id, Vector3 position, int next_level, int next_hole, bool por_defecto = false)
    {
        SpriteRenderer sprite = Make<SpriteRenderer>("Hoyo" + hole_id);
        sprite.transform.position = position;
        Add<BoxCollider2D>(sprite.gameObject).isTrigger = true;
        TransitionChangeLevel hole = Add<TransitionChangeLevel>(sprite.gameObject);
        hole.hole_id = hole_id;
        hole.next_level = next_level;
        hole.next_hole = next_hole;
        hole.por_defecto = por_defecto;
        return hole;
    }
}
