// Stand-in for the Unity engine (UnityEngine): renderers, materials, meshes, lights, cameras, particles,
// gizmos and canvases. Nothing is drawn; they hold the state a run can read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] Material instance;

        // Like Unity, the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (instance == null && sharedMaterial != null)
                    sharedMaterial = instance = new Material(sharedMaterial);
                return sharedMaterial;
            }
            set { sharedMaterial = instance = value; }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// A new shader is returned for any name, unlike Unity, which gives null when no shader of
        /// that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        public Shader shader;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
    }

    public partial class Sprite : Object
    {
    }

    public partial class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Reading mesh gives the shared mesh itself in this stub, unlike Unity, which makes and
        /// assigns a copy on the first read.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public partial class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        // The first enabled camera tagged MainCamera.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        float aspect => (float)Screen.width / Screen.height;
        float tanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
            Quaternion r = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + r * new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane), r * Vector3.forward);
            Vector3 d = new Vector3(x * tanHalf * aspect, y * tanHalf, 1f);
            return new Ray(transform.position + r * d * nearClipPlane, r * d);
        }

        // x and y from 0 to 1 across the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = orthographic ? orthographicSize : l.z * tanHalf;
            return new Vector3((l.x / (w * aspect) + 1f) * 0.5f, (l.y / w + 1f) * 0.5f, l.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public partial class ParticleSystem : Component
    {
        public bool emissionEnabled = true;
        public float startSize = 1f;
        public float duration = 5f;

        public EmissionModule emission => new EmissionModule { system = this };

        // A view on its system, as in Unity: setting enabled on a copy changes the system.
        public partial struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }
    }

    public static partial class Gizmos
    {
        public static Color color = Color.white;
        // What was drawn, in order, for a run to read back.
        public static readonly List<(Color color, Vector3 from, Vector3 to)> lines = new List<(Color, Vector3, Vector3)>();
        public static readonly List<(Vector3 center, string name)> icons = new List<(Vector3, string)>();

        public static void DrawLine(Vector3 from, Vector3 to) { lines.Add((color, from, to)); }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { icons.Add((center, name)); }
    }

    public partial class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
