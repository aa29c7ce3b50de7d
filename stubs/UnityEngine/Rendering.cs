// Stands in for Unity's rendering types: Renderer and its kinds, Material, Sprite, Mesh, MeshFilter, ParticleSystem, Camera and Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Color color { get; set; } = Color.white;

        /// <summary>
        /// Unity has no parameterless Material constructor and needs a shader; this one makes a
        /// material with no shader.
        /// </summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }

        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; vectors.TryGetValue(name, out v); return v; }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; offsets.TryGetValue(name, out v); return v; }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int vertexCount { get { return vertices.Length; } }
        public Color[] colors { get; set; } = new Color[0];
    }

    public sealed class MeshFilter : Component
    {
        Mesh the_mesh;

        public Mesh mesh
        {
            get { if (the_mesh == null) the_mesh = new Mesh(); return the_mesh; }
            set { the_mesh = value; }
        }
    }

    public class Renderer : Component
    {
        Material slot;
        [NonSerialized] bool instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return slot; }
            set { slot = value; instanced = false; }
        }

        // Unity's rule: the first read makes this renderer's own copy of the shared material, later reads return that copy.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    slot = slot != null ? new Material(slot) { name = slot.name + " (Instance)" } : new Material();
                    instanced = true;
                }
                return slot;
            }
            set { slot = value; instanced = false; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float widthMultiplier { get; set; } = 1f;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;

        public int numPositions
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return positions[index];
        }

        public void SetPositions(Vector3[] new_positions)
        {
            Array.Copy(new_positions, positions, Math.Min(new_positions.Length, positions.Length));
        }
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;

        public bool isPlaying { get { return playing; } }

        // As in Unity, Play and Stop also reach the particle systems of the children.
        public void Play() { SetPlaying(transform, true); }
        public void Stop() { SetPlaying(transform, false); }
        /// <summary>
        /// Clear does nothing here, while Unity removes the system's live particles.
        /// </summary>
        public void Clear() { }

        static void SetPlaying(Transform t, bool value)
        {
            ParticleSystem ps = t.GetComponent<ParticleSystem>();
            if (ps != null) ps.playing = value;
            for (int i = 0; i < t.childCount; i++) SetPlaying(t.GetChild(i), value);
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 0f);
        public int cullingMask { get; set; } = -1;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        // Orthographic projection: (0,0) bottom left, (1,1) top right, z = distance along the camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            Vector3 r = transform.right, u = transform.up;
            Vector3 f = new Vector3(r.y * u.z - r.z * u.y, r.z * u.x - r.x * u.z, r.x * u.y - r.y * u.x);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(Dot(d, r) / (2f * orthographicSize * aspect) + 0.5f, Dot(d, u) / (2f * orthographicSize) + 0.5f, Dot(d, f));
        }

        static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// DrawLine draws nothing here, while Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }

        internal static void ResetState() { color = Color.white; }
    }
}
