// Stand-in for the Unity engine: camera, renderers, sprites, materials, shaders, particles, audio
// and WWW (not the real engine). Nothing is drawn or played: they keep what they are given.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    // Orthographic, looking along +z from its position at the screen centre; the screen's height
    // covers 2 * orthographicSize world units.
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        // The first enabled camera tagged "MainCamera" on an active scene object.
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                {
                    if (c is Camera cam && cam.CompareTag("MainCamera") && cam.isActiveAndEnabled) return cam;
                }
                return null;
            }
        }

        float UnitsPerPixel { get { return 2f * m_OrthographicSize / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - c.x) / u + Screen.width * 0.5f, (position.y - c.y) / u + Screen.height * 0.5f, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - Screen.width * 0.5f) * u, c.y + (position.y - Screen.height * 0.5f) * u, c.z + position.z);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // A blank material is made on first use when none was set.
        public Material material
        {
            get { return m_Material != null ? m_Material : (m_Material = new Material((Shader)null)); }
            set { m_Material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] float m_WidthMultiplier = 1f;
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();

        public float widthMultiplier { get { return m_WidthMultiplier; } set { m_WidthMultiplier = value; } }

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] Color m_StartColor = Color.white;

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
    }

    // A blank placeholder (stand-in only constructor).
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        Shader(string name) { this.name = name; }

        // Stand-in only: makes Find know a shader by that name (registrations outlive Engine.Reset).
        public static Shader Register(string name)
        {
            if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader(name);
            return s;
        }

        // A registered shader, else null.
        public static Shader Find(string name)
        {
            return name != null && known.TryGetValue(name, out Shader s) ? s : null;
        }

        // The same id for the same name, numbered from 1 in order of first use.
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader) { name = shader != null ? shader.name : "Material"; }

        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out float v) ? v : 0f; }
    }

    // Stand-in only constructor taking the clip's name.
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    // Plays nothing: records the clip and settings; isPlaying from Play() until Stop() while the
    // source is enabled on an active object.
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        bool playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool isPlaying { get { return playing && isActiveAndEnabled; } }
        public void Play() { playing = m_Clip != null; }
        public void Stop() { playing = false; }
    }

    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        // The fields url-encoded, as the form body.
        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
    }

    // Never reaches a network: done at once, with empty text and an error.
    public class WWW : IDisposable
    {
        public WWW(string url, WWWForm form) { }

        public bool isDone { get { return true; } }
        public string text { get { return ""; } }
        public string error { get { return "no network (stand-in)"; } }
        public void Dispose() { }
    }
}
