/*
 * Checks the harness itself: starting a scene builds its components, a named command reaches them,
 * and the output records the scene load.
 */
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineTests : EngineTest
    {
        [Fact]
        public void StartingASceneBuildsItsComponentsAndRunsCommands()
        {
            Start("FortuneWheel");
            var arrow = Example.Host.Find<CFortuneWheelArrow>();
            Assert.NotNull(arrow);

            Example.Host.Command("OnCollisionEnter2D");

            Assert.NotNull(arrow.GetComponent<AudioSource>().LastOneShot);
            Assert.Contains("scene: FortuneWheel", Output.ToString());
        }
    }
}
