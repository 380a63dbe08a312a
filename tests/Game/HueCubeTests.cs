using System.Linq;
using ProBuilder2.Common;
using ProBuilder2.Examples;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HueCubeTests
    {
        // Job 15: every corner group of the generated cube gets one colour, its hue i/8 of the circle (all six HSV sectors).
        [Fact]
        public void HueCubeColoursEachCornerGroupByHue()
        {
            Engine.Reset();
            new GameObject("HueCube").AddComponent<HueCube>();
            Engine.Frame();
            var pb = Object.FindObjectOfType<pb_Object>();
            var colors = pb.GetComponent<MeshFilter>().sharedMesh.colors;
            var expected = new[] { new Color(1, 0, 0), new Color(1, .75f, 0), new Color(.5f, 1, 0), new Color(0, 1, .25f),
                new Color(0, 1, 1), new Color(0, .25f, 1), new Color(.5f, 0, 1), new Color(1, 0, .75f) };
            Assert.Equal(8, pb.sharedIndices.Length);
            for (int i = 0; i < 8; i++)
                Assert.All(pb.sharedIndices[i].array, j => Assert.Equal(expected[i], colors[j]));
        }
    }
}
