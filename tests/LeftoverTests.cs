/*
 * Builds each component on a bare GameObject instead of loading a scene. It then drives the engine
 * for a frame or a short run and checks one visible effect. Ads, the keeper and the back key act
 * through engine or singleton state, so those tests assert on counts, flags or the quit state. The
 * bundle test serves its downloads from a server stub fed a JSON file of request paths and
 * answers.
 */
using System.IO;
using GameServerStub;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The files that belong to no screen: bundles, ads, the back key, the camera crop, the
    /// blinking lights, the real-time vectors, the single-instance keeper, the loading dots.</summary>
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
            // The camera sits at the origin with half-height 5, so its view spans y from -5 to 5.
            // The lower corner at -1 maps to (-1 + 5) / 10 = 0.4, and the 2-unit band between the
            // corners maps to 0.2 of the height. The full width is kept.
            scissor.RightCornerObject.position = new Vector3(0, -1, 0);

            // A single frame is enough for the component to set the camera's viewport rect.
            Example.Host.Frame();

            Rect r = cam.GetComponent<Camera>().rect;
            Assert.Equal(0.4f, r.y, 4);
            Assert.Equal(0.2f, r.height, 4);
            Assert.Equal(1f, r.width, 4);
        }

        [Fact]
        public void RealTimeVectorsRoundTripAndAShorterVectorReadsAsNone()
        {
            var data = new RTData().SetVector2(1, new Vector2(1, 2)).SetVector3(2, new Vector3(1, 2, 3)).SetVector4(3, new Vector4(1, 2, 3, 4));

            Assert.Equal(new Vector2(1, 2), data.GetVector2(1));
            Assert.Equal(new Vector3(1, 2, 3), data.GetVector3(2));
            Assert.Equal(4f, data.GetVector4(3).Value.w);
            // Each getter returns a nullable value. A vector stored with fewer parts than asked
            // reads as null, and so does an index that was never set.
            Assert.Null(data.GetVector3(1));
            Assert.Null(data.GetVector4(2));
            Assert.Null(data.GetVector2(9));
        }

        [Fact]
        public void QueuedInterstitialIsShownOnceByTheAdsSystem()
        {
            var ads = new GameObject("Ads").AddComponent<CAdsSystem>();
            // The count is compared with its value before the test, not with zero, because the ads
            // instance is shared and may already have shown ads.
            int shown = ZalsaNia.Ads.Instance.Interstitial.ShownCount;
            ZalsaNia.Ads.Instance.NeedShowInterstition = true;

            Example.Host.Frame();
            Example.Host.Frame();

            // After two frames the interstitial has been shown exactly once and the request flag
            // is cleared, so it is not shown again.
            Assert.Equal(shown + 1, ZalsaNia.Ads.Instance.Interstitial.ShownCount);
            Assert.False(ZalsaNia.Ads.Instance.NeedShowInterstition);
        }

        [Fact]
        public void BackKeyQuitsWhenTheAdDoesNotTakeIt()
        {
            new GameObject("Back").AddComponent<StartAppBackPlugin>();

            Example.Host.Command("key Escape");

            // The key command is handled at once, with no frame run: with no ad taking the key,
            // the app quits.
            Assert.True(Application.HasQuit);
        }

        [Fact]
        public void BundlesLoadFromAFolderOrDownloadWithTheirManifest()
        {
            string folder = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(folder);
            // A local bundle file lists its asset names one per line. A name that is not listed
            // returns null.
            File.WriteAllText(Path.Combine(folder, "local"), "Chip\nTable\n");
            AssetBundle loaded = null;
            AssetBundleManager.LoadAssetBundle(folder, "local", b => loaded = b);
            Assert.NotNull(AssetBundleManager.GetAsset<GameObject>("local", "Table"));
            Assert.Null(AssetBundleManager.GetAsset<GameObject>("local", "Missing"));

            string data = Path.Combine(Application.persistentDataPath, "server.json");
            // The stub answers the manifest path with a manifest whose CRC line is 1234, and the
            // bundle path with one asset name.
            File.WriteAllText(data, "{ \"/bundles/remote.manifest\": [ { \"answer\": \"ManifestFileVersion: 0\\nCRC: 1234\\nHashes:\\n  AssetFileHash:\\n    serializedVersion: 2\\n    Hash: 0a1b2c\\n\" } ], \"/bundles/remote\": [ { \"answer\": \"Wheel\\n\" } ] }");
            using (GameServer.Start(data))
            {
                var config = new AssetConfig { name = "remote", path = "http://bundles.example/bundles" };
                bool failed = false;
                config.onFailure = () => failed = true;
                var runner = new GameObject("Runner").AddComponent<MonoBehaviour>();
                runner.StartCoroutine(AssetBundleManager.Download(config));
                Example.Host.Run(0.3f);

                Assert.False(failed);
                // The CRC is read from the downloaded manifest into the config before the bundle
                // is loaded.
                Assert.Equal(1234u, config.crc);
                Assert.True(config.isLoaded);
                Assert.NotNull(config.bundle.GetAsset<GameObject>("Wheel"));

                // This name has no entry in the stub's data, so the download fails. The failure
                // callback sets the shared flag, which was still false after the first download.
                var missing = new AssetConfig { name = "none", path = "http://bundles.example/bundles", onFailure = () => failed = true };
                runner.StartCoroutine(AssetBundleManager.Download(missing));
                Example.Host.Run(0.3f);
                Assert.True(failed && missing.failed);
            }
            // The local load's callback is checked only here, at the end, after the remote
            // downloads.
            Assert.NotNull(loaded);
        }

        [Fact]
        public void BlinkingLightsFadeAndSwapAThirdOfTheLights()
        {
            var lights = new GameObject("Lights");
            // The six lights start with no sprite and full alpha, so the counts below only see
            // what the component changed.
            for (int i = 0; i < 6; i++) new GameObject("Light" + i, typeof(Image)).transform.SetParent(lights.transform);
            var blink = lights.AddComponent<animation_blink>();
            blink.imagesligth = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };

            Example.Host.Run(0.2f);
            int fading = 0;
            foreach (Transform t in lights.transform) if (t.GetComponent<Image>().color.a < 1f) fading++;
            Example.Host.Run(0.2f);
            int swapped = 0;
            foreach (Transform t in lights.transform) if (t.GetComponent<Image>().sprite != null) swapped++;

            // Two of the six lights, a third, are fading after 0.2 s. Another 0.2 s later, two
            // have been given a sprite from the array.
            Assert.Equal(2, fading);
            Assert.Equal(2, swapped);
        }

        [Fact]
        public void OnlyTheFirstKeeperSurvivesAndItOutlivesTheScene()
        {
            var first = new GameObject("Keeper").AddComponent<FendaVexSparkManager>();
            var second = new GameObject("Keeper").AddComponent<FendaVexSparkManager>();
            Example.Host.Frame();
            UnityEngine.SceneManagement.SceneManager.LoadNow("FortuneWheel");

            // UnityEngine.Object's == treats a destroyed object as null. So the second keeper is
            // gone after one frame, and the first one is still there after the scene load.
            Assert.True(first != null);
            Assert.True(second == null);
        }

        [Fact]
        public void LoadingDotsCycleUpToTheirMaximum()
        {
            var dots = new GameObject("Dots").AddComponent<CDotsAnim>();
            dots.DotsText = new GameObject("DotsText").AddComponent<Text>();
            var seen = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 4; i++) { Example.Host.Run(dots.IncDotsDelay); seen.Add(dots.DotsText.text); }

            // Each delay adds one dot, up to three, then wraps back to one. The text starts at one
            // dot, so the first step gives "..".
            Assert.Equal(new[] { "..", "...", ".", ".." }, seen);
        }
    }
}
