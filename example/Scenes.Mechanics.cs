// The mechanics' pieces of the game's levels and overworlds (jobs.md J17–J21): rotator, traslador, negative zone, switch, random spot.
using System;
using UnityEngine;

public static partial class Scenes
{
    // The mechanics' sounds whose length sets their timings (jobs.md §2.4); AudioController loads them in its Awake.
    static void MechanicClips()
    {
        Host.AddResource("Audio/Mecanicas/rotador_on", Clip("rotador_on", 2f));
        Host.AddResource("Audio/Mecanicas/negativo_on", Clip("negativo_on", 2f));
        Host.AddResource("Audio/Mecanicas/interruptor_on", Clip("interruptor_on", .5f));
        Host.AddResource("Audio/Mecanicas/traslador_on", Clip("traslador_on", .5f));
    }

    // A mechanic pad: its trigger box, its "inside" and "outline" sprites.
    public static T Pad<T>(string name, Vector3 position) where T : MecanicaGeneral
    {
        var go = new GameObject(name);
        go.transform.position = position;
        Add<BoxCollider2D>(go).isTrigger = true;
        T m = Add<T>(go);
        m._inside = Make<SpriteRenderer>("inside", go.transform).transform;
        m._inside.localScale = Vector3.one * .5f;
        m._outline = Make<SpriteRenderer>("outline", go.transform).transform;
        return m;
    }

    // A rotation point and its cross; it turns its blocks when the rotator of its id acts.
    public static ObjetosQueRotan RotPoint(string name, Vector3 pivot, int id_rotador, params SolidoGeneral[] blocks)
    {
        ObjetosQueRotan p = Make<ObjetosQueRotan>(name);
        p.transform.position = pivot;
        p.id_rotador = id_rotador;
        p.objects_to_rotate = Array.ConvertAll(blocks, b => b.transform);
        p.cross_sprite = Make<SpriteRenderer>("cross", p.transform);
        return p;
    }

    public static Traslador TrasladorPad(string name, Vector3 position, Traslador.mode mode, float angle = 0f)
    {
        Traslador t = Pad<Traslador>(name, position);
        t.transform.eulerAngles = new Vector3(0f, 0f, angle);
        t.current_mode = mode;
        t.solido_layer = 1 << 8;
        return t;
    }

    // A negative zone: its pad, with a Rigidbody2D so that its objective area's messages reach it; "objective_shape",
    // where the area goes; a shape jittering in the area; a pulsing "a". The area's collider has the zone's size.
    public static BloqueNegativo NegativeZone(string name, Vector3 pad, Vector3 area_center, Vector2 area_size, params MoveOnNega[] negas)
    {
        BloqueNegativo z = Pad<BloqueNegativo>(name, pad);
        Add<Rigidbody2D>(z.gameObject);
        Make<Transform>("objective_shape", z.transform);
        BoxCollider2D area = Make<BoxCollider2D>("objective_area");
        area.isTrigger = true;
        area.transform.position = area_center;
        area.size = area_size;
        Make<ObjectiveShapeRandomRotation>("forma", area.transform);
        Make<ScaleInOut>("a", z.transform);
        z.objective_area = area.transform;
        z.move_on_negas = negas;
        return z;
    }

    // A solid block (SolidoGeneral or one of its kinds, e.g. PuntoDeControl) under the colour selector.
    public static T Block<T>(string name, Vector3 position, Vector3 scale) where T : SolidoGeneral
    {
        T s = Make<T>(name, GameObject.Find("Solidos").transform, 8);
        s.transform.position = position;
        s.transform.localScale = scale;
        Add<BoxCollider2D>(s.gameObject);
        Make<SpriteRenderer>("renderer", s.transform);
        return s;
    }

    // A magenta block: it follows the player's displacement in the zone of its id, along its axis.
    public static MoveOnNega Magenta(Vector3 position, int id_zona, MoveOnNega.MovementDirection axis = MoveOnNega.MovementDirection.horizontal)
    {
        MoveOnNega m = Add<MoveOnNega>(Block<SolidoGeneral>("Magenta", position, Vector3.one).gameObject);
        m.id_zona_negativa = id_zona;
        m.current_movement = axis;
        return m;
    }

    // A block a switch moves by its translation.
    public static MoveWithTrigger SwitchBlock(Vector3 position, Vector3 scale, Vector3 traslation)
    {
        MoveWithTrigger m = Add<MoveWithTrigger>(Block<SolidoGeneral>("BloqueInterruptor", position, scale).gameObject);
        m.traslation = traslation;
        return m;
    }

    // A switch two units wide: "inside" with its side circles, the three outlines, "Particulas".
    public static Interruptor Switch(string name, Vector3 position, int id, params MoveWithTrigger[] blocks)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        BoxCollider2D trigger = Add<BoxCollider2D>(go);
        trigger.isTrigger = true;
        trigger.size = new Vector2(2.5f, 1f);
        Transform inside = Make<SpriteRenderer>("inside", go.transform).transform;
        inside.localScale = new Vector3(.5f, .5f, 1f);
        foreach (string side in new[] { "right_circle", "left_circle" })
        {
            Transform c = Make<SpriteRenderer>(side, inside).transform;
            c.position = position + new Vector3(side[0] == 'r' ? .75f : -.75f, 0f, 0f);
            c.localScale = Vector3.one * .01f;
        }
        foreach (string n in new[] { "outline_left", "outline_center", "outline_right" }) Make<SpriteRenderer>(n, go.transform);
        Make<ParticleSystem>("Particulas", go.transform);
        Interruptor s = Add<Interruptor>(go);
        s._inside = inside;
        s.id_interruptor = id;
        s.objetos_referencia = blocks;
        return s;
    }

    // A spot cycling through its mechanics, which are its children at its centre.
    public static RandomMechanic RandomSpot(string name, Vector3 position, params MecanicaGeneral[] mecanicas)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        Add<BoxCollider2D>(go).isTrigger = true;
        foreach (MecanicaGeneral m in mecanicas)
        {
            m.transform.parent = go.transform;
            m.transform.localPosition = Vector3.zero;
        }
        RandomMechanic r = Add<RandomMechanic>(go);
        r.mecanicas_asociadas = mecanicas;
        return r;
    }
}
