// Stand-in for the Unity engine (UnityEngine): Random.InitState, for a host that wants repeatable runs.
namespace UnityEngine
{
    public static partial class Random
    {
        public static void InitState(int seed) { rng = new System.Random(seed); }
    }
}
