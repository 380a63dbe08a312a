/*
 * Builds a unit ProBuilder cube at Start and gives each shared vertex group its own hue, spaced
 * evenly around the colour wheel. Colours are computed once per group, then written to every
 * vertex index in that group, so split vertices at one corner match. SetColors then Refresh apply
 * the result to the mesh. HSVtoRGB turns hue degrees, saturation and value into an opaque Color.
 */
using UnityEngine;
using ProBuilder2.Common;

namespace ProBuilder2.Examples
{
    public class HueCube : MonoBehaviour
    {
        pb_Object pb;

        void Start()
        {
            pb = pb_ShapeGenerator.CubeGenerator(Vector3.one);

            int count = pb.sharedIndices.Length;
            Color[] cols = new Color[count];

            // Hue stays below 360; with 8 groups, i = 2 gives 90 degrees.
            for(int i = 0; i < count; i++)
                cols[i] = HSVtoRGB((float)i/(float)count * 360f, 1f, 1f);

            // Indexed by vertex, filled in place through each group's index array.
            Color[] colors = pb.colors;

            for(int i = 0; i < pb.sharedIndices.Length; i++)
                foreach(int j in pb.sharedIndices[i].array)
                    colors[j] = cols[i];

            pb.SetColors(colors);
            pb.Refresh();
        }

        /// <summary>
        /// Converts an HSV color value to RGB. Conversion formula
        /// adapted from http://en.wikipedia.org/wiki/HSV_color_space.
        /// Assumes h is in degrees [0, 360) and s and v are in [0, 1];
        /// returns an opaque color with r, g, and b in [0, 1].
        /// </summary>
        private static Color HSVtoRGB(float h, float s, float v)
        {
            // With zero saturation the result is grey and the hue is ignored.
            if(s == 0f)
            {
                return new Color(v, v, v, 1f);
            }
            else
            {
                // Splits the wheel into six 60-degree sectors: i picks the sector and f is the
                // position inside it. Example: h = 90 gives 1.5, so i = 1 and f = 0.5. With s = v
                // = 1 that makes m = 0 and n = 0.5, so case 1 returns (0.5, 1, 0).
                h /= 60;
                float r, g, b;
                int i = (int)Mathf.Floor(h);
                float f = h - i;
                float m = v * (1 - s);
                float n = v * (1 - s * f);
                float k = v * (1 - s * (1 - f));

                switch(i)
                {
                    case 0:
                        r = v;
                        g = k;
                        b = m;
                        break;

                    case 1:
                        r = n;
                        g = v;
                        b = m;
                        break;

                    case 2:
                        r = m;
                        g = v;
                        b = k;
                        break;

                    case 3:
                        r = m;
                        g = n;
                        b = v;
                        break;

                    case 4:
                        r = k;
                        g = m;
                        b = v;
                        break;

                    // Covers sector 5, and also any i outside 0–4, such as h = 360 giving 6.
                    default:
                        r = v;
                        g = m;
                        b = n;
                        break;
                }

                return new Color(r, g, b, 1f);
            }
        }
    }
}
