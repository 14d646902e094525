using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LeftoverTests : EngineTest
    {
        [Fact]
        public void ScissorCameraCropsToTheBandBetweenItsCorners()
        {
            var cam = new GameObject("IconsCamera", typeof(Camera));
            cam.GetComponent<Camera>().orthographicSize = 5f;
            var scissor = cam.AddComponent<CScrissorCamera>();
            scissor.LeftCornerObject = new GameObject("Left").transform;
            scissor.RightCornerObject = new GameObject("Right").transform;
            scissor.LeftCornerObject.position = new Vector3(0, 1, 0);
            scissor.RightCornerObject.position = new Vector3(0, -1, 0);

            Example.Host.Frame();

            Rect r = cam.GetComponent<Camera>().rect;
            Assert.Equal(0.4f, r.y, 4);
            Assert.Equal(0.2f, r.height, 4);
            Assert.Equal(1f, r.width, 4);
        }
    }
}
