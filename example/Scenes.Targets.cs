// The pieces of a level the player takes or passes by, built in code (jobs.md J22–J25): node pairs, the collectible and
// its wallpaper, blocks moved by proximity or by a one-shot trigger, the other character and moving platforms.
using UnityEngine;

public static partial class Scenes
{
    // The wave a node sends when it calls (OndaIndicador), a prefab of the nodes.
    public static GameObject NodeWave()
    {
        return Host.AddPrefab("Prefabs/Nodos/OndaIndicador", () =>
        {
            SpriteRenderer onda = Make<SpriteRenderer>("OndaIndicador");
            Add<OndaIndicador>(onda.gameObject).ancho_max = 4f;
            return onda.gameObject;
        });
    }

    // A node (Target): its sprite, "Front" (the shape that shrinks when taken) and "Efecto" (the flash), and its trigger.
    public static Target Node(string name, Vector3 position, Transform parent, GameObject onda)
    {
        SpriteRenderer sprite = Make<SpriteRenderer>(name, parent);
        sprite.transform.position = position;
        Make<SpriteRenderer>("Front", sprite.transform);
        Make<SpriteRenderer>("Efecto", sprite.transform).transform.localScale = Vector3.zero;
        Add<BoxCollider2D>(sprite.gameObject).isTrigger = true;
        Target node = Add<Target>(sprite.gameObject);
        node.onda = onda;
        return node;
    }

    // A pair of nodes (MasterTarget) with its two nodes as children; in a compound, a child of its MasterTargetCompuesto.
    public static MasterTarget NodePair(string name, Vector3 node1, Vector3 node2, Transform parent = null)
    {
        MasterTarget pair = Make<MasterTarget>(name, parent);
        GameObject onda = NodeWave();
        pair.target1 = Node("Nodo1", node1, pair.transform, onda);
        pair.target2 = Node("Nodo2", node2, pair.transform, onda);
        return pair;
    }

    // The collectible: "Shape" (a pulsing mesh), "Particles", and its trigger.
    public static Coleccionable Collectible(Vector3 position)
    {
        var go = new GameObject("Coleccionable");
        go.transform.position = position;
        Add<BoxCollider2D>(go).isTrigger = true;
        Add<ScaleInOut>(Make<MeshRenderer>("Shape", go.transform).gameObject);
        Make<ParticleSystem>("Particles", go.transform);
        return Add<Coleccionable>(go);
    }

    // The wallpaper of the collectible's moment: a background sprite, and a WallpaperController on the main camera (the one
    // kept from the first scene, which then carries it already).
    public static WallpaperController Wallpaper()
    {
        SpriteRenderer fondo = Make<SpriteRenderer>("Fondo");
        fondo.tag = "Background";
        fondo.color = new Color(1f, 1f, 1f, .1f);
        GameObject camera = GameObject.Find("Main Camera");
        WallpaperController wallpaper = camera.GetComponent<WallpaperController>();
        return wallpaper ? wallpaper : Add<WallpaperController>(camera);
    }

    // A trigger (MoveOnApproach) sliding its block by desplazamiento while the player, in the orientation referencia, is inside it.
    public static MoveOnApproach ApproachBlock(Vector3 trigger, Vector3 block, Vector3 desplazamiento, Personaje.tipo_movimiento referencia)
    {
        MoveOnApproach m = Trigger<MoveOnApproach>("MoveOnApproach", trigger, 2f, 2f);
        m.target = Solid(block, Vector3.one, "BloqueAcercamiento").transform;
        m.desplazamiento = desplazamiento;
        m.referencia = referencia;
        m.onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;
        return m;
    }

    // A one-shot trigger (MoveObjectOnTrigger) moving one block by +desplazamiento and the other (if any) by -desplazamiento.
    public static MoveObjectOnTrigger OneShotBlocks(Vector3 trigger, Vector3 desplazamiento, Vector3 pos, Vector3? neg)
    {
        MoveObjectOnTrigger m = Trigger<MoveObjectOnTrigger>("MoveObjectOnTrigger", trigger, 2f, 2f);
        m.desplazamiento = desplazamiento;
        m.traslado_pos = Solid(pos, Vector3.one, "TrasladoPos").transform;
        if (neg.HasValue) m.traslado_neg = Solid(neg.Value, Vector3.one, "TrasladoNeg").transform;
        return m;
    }

    // The other character (MoveOtherPlayer) at the first point, with its loop sound; each path is a parent of its points.
    public static MoveOtherPlayer OtherPlayer(bool loop, params Vector3[][] paths)
    {
        MoveOtherPlayer m = Make<MoveOtherPlayer>("MoveOtherPlayer");
        m.other = Make<SpriteRenderer>("OtherPlayer").transform;
        m.other.position = paths[0][0];
        Add<OtherCharacterSoundController>(m.other.gameObject).move_clip = Clip("move");
        m.point_parents = new Transform[paths.Length];
        for (int i = 0; i < paths.Length; i++)
        {
            m.point_parents[i] = Make<Transform>("Camino" + i, m.transform);
            foreach (Vector3 p in paths[i]) Make<Transform>("Punto", m.point_parents[i]).position = p;
        }
        m.loop = m.play_on_awake = loop;
        m.speed = 5f;
        return m;
    }
}
