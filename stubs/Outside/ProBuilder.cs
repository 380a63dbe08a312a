// Stand-in for ProBuilder (ProBuilder2.Common): the cube generator and the editable-mesh component it makes.
using System.Linq;
using UnityEngine;

namespace ProBuilder2.Common
{
    // The vertex indices that share one position.
    [System.Serializable]
    public class pb_IntArray
    {
        public int[] array;
    }

    public class pb_Object : MonoBehaviour
    {
        [SerializeField] private pb_IntArray[] _sharedIndices;
        [SerializeField] private Color[] _colors;

        public pb_IntArray[] sharedIndices { get { return _sharedIndices; } }

        public Color[] colors { get { return _colors; } }

        public void SetColors(Color[] colors)
        {
            _colors = colors;
        }

        // Pushes the vertex colours to the mesh.
        public void Refresh()
        {
            GetComponent<MeshFilter>().sharedMesh.colors = _colors;
        }

        internal void Init(pb_IntArray[] sharedIndices, Color[] colors)
        {
            _sharedIndices = sharedIndices;
            _colors = colors;
        }
    }

    public static class pb_ShapeGenerator
    {
        // Corner of each of the 24 vertices, four per face; corner c sits at (c & 1, c >> 1 & 1, c >> 2 & 1).
        private static readonly int[] Corners = { 0, 2, 3, 1, 5, 7, 6, 4, 4, 6, 2, 0, 1, 3, 7, 5, 4, 0, 1, 5, 2, 6, 7, 3 };
        private static readonly int[] Quad = { 0, 1, 2, 0, 2, 3 };

        // A cube of the given size centred on a new GameObject's origin, each face with its own four vertices.
        public static pb_Object CubeGenerator(Vector3 size)
        {
            Vector3[] vertices = Corners.Select(c => Vector3.Scale(new Vector3((c & 1) - .5f, (c >> 1 & 1) - .5f, (c >> 2 & 1) - .5f), size)).ToArray();
            int[] triangles = Enumerable.Range(0, 36).Select(i => i / 6 * 4 + Quad[i % 6]).ToArray();

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.triangles = triangles;

            GameObject go = new GameObject("Cube");
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            pb_Object pb = go.AddComponent<pb_Object>();
            pb.Init(Enumerable.Range(0, 8).Select(c => new pb_IntArray { array = Enumerable.Range(0, 24).Where(v => Corners[v] == c).ToArray() }).ToArray(),
                Enumerable.Repeat(Color.white, 24).ToArray());
            pb.Refresh();
            return pb;
        }
    }
}
