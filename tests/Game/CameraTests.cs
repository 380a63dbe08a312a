using UnityEngine;
using Xunit;

namespace Tests
{
    public class CameraTests
    {
        static LotCamera Lot()
        {
            var main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            main.fieldOfView = 40f;
            main.transform.position = new Vector3(0, 10, -10);
            var g = new GameObject("LotCamera");
            g.transform.position = new Vector3(100, 50, 0);
            g.transform.rotation = Quaternion.Euler(60, 0, 0);
            g.AddComponent<Camera>().enabled = false;
            return g.AddComponent<LotCamera>();
        }

        // Job 14: the lot camera waits disabled; enabled, it flies from the main camera's pose to its own in one second, then pans.
        [Fact]
        public void LotCameraFliesInFromMainCameraThenPans()
        {
            Engine.Reset();
            var lot = Lot();
            var cam = lot.GetComponent<Camera>();
            Engine.Run(4, 0.125f);
            Assert.False(lot.enabled || cam.enabled);
            Assert.Equal(new Vector3(100, 50, 0), lot.transform.position);
            lot.enabled = true;
            Assert.Equal(new Vector3(0, 10, -10), lot.transform.position);
            Assert.True(cam.enabled && cam.fieldOfView == 40f);
            Engine.Run(4, 0.125f);
            Assert.True(new Vector3(50, 30, -5) == lot.transform.position);
            Engine.Run(4, 0.125f);
            Assert.True(new Vector3(100, 50, 0) == lot.transform.position);
            Input.SetAxis("Horizontal", 1f);
            Engine.Frame(0.125f);
            Assert.True(new Vector3(132, 50, 0) == lot.transform.position);
        }

        // Forward pan follows the flattened (not normalised) view direction; Boost doubles the speed.
        [Theory]
        [InlineData(false, 16f)]
        [InlineData(true, 32f)]
        public void LotCameraPanSpeed(bool boost, float dz)
        {
            Engine.Reset();
            var lot = Lot();
            lot.enabled = true;
            Engine.Run(9, 0.125f);
            Input.SetAxis("Vertical", 1f);
            Input.SetButton("Boost", boost);
            Engine.Frame(0.125f);
            Assert.True(new Vector3(100, 50, dz) == lot.transform.position);
        }

        static Player2Cam Look()
        {
            var cam = new GameObject("Player2Cam").AddComponent<Player2Cam>();
            Engine.Frame();
            return cam;
        }

        // Mouse X turns the view right until the yaw clamp of ±90 degrees.
        [Fact]
        public void MouseLookTurnsUntilYawClamp()
        {
            Engine.Reset();
            var cam = Look();
            Input.SetAxis("Mouse X", 1f);
            Engine.Frame();
            Assert.True(cam.transform.forward.x > 0f && cam.transform.forward.x < 0.2f);
            Engine.Run(60);
            Assert.True(Vector3.right == cam.transform.forward);
        }

        // A stick push takes over (its vertical flipped by inversion) and pitch clamps at 45; small mouse drift is ignored, a real move hands back.
        [Fact]
        public void StickTakesOverWithInversionAndMouseTakesBack()
        {
            Engine.Reset();
            Globals.inversion = -1;
            try
            {
                var cam = Look();
                Input.SetAxis("AimV", 1f);
                Engine.Run(30);
                Assert.Equal(-Mathf.Sin(Mathf.PI / 4f), cam.transform.forward.y, 4);
                Input.SetAxis("AimV", 0f);
                Input.SetAxis("Mouse Y", 0.5f);
                Engine.Run(30);
                Assert.Equal(-Mathf.Sin(Mathf.PI / 4f), cam.transform.forward.y, 4);
                Input.SetAxis("Mouse Y", 1f);
                Engine.Run(30);
                Assert.Equal(Mathf.Sin(Mathf.PI / 4f), cam.transform.forward.y, 4);
            }
            finally { Globals.inversion = 1; }
        }
    }
}
