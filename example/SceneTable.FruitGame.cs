using System;
using System.Linq;
using fruit_dagger;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The fruit-cutting game: its menu (scene 1), which holds the withdraw panel, and the rounds it loads: arcade and classic (2),
    /// two players on a split screen (3), multiplayer and tournament (4).</summary>
    public static partial class SceneTable
    {
        static partial void AddFruitGameScenes()
        {
            Add(FruitGame, "FruitMenu", 1, new[] { typeof(GlobalGameManager), typeof(MenuManager), typeof(withdrow_request) }, FruitMenu);
            Type[] round = { typeof(GlobalGameManager), typeof(SocketController), typeof(GameManager), typeof(FroutSpawner), typeof(CutterFinger), typeof(Floor) };
            Add(FruitGame, "FruitRound", 2, round, FruitRound);
            Add(FruitGame, "FruitSplitScreen", 3, round, FruitRound);
            Add(FruitGame, "FruitMultiplayer", 4, round, FruitRound);
        }

        /// <summary>The store panel starts hidden; the withdraw panel's UPI toggle switches the fields; its message panel starts hidden.</summary>
        static void FruitMenu(SceneBuild b)
        {
            b.Get<MenuManager>().StorePanel.SetActive(false);
            withdrow_request withdraw = b.Get<withdrow_request>();
            withdraw.upi.onValueChanged.AddListener(on => withdraw.upi_behavior());
            withdraw.error_pnl.SetActive(false);
        }

        /// <summary>A round: the screen (UiManager) beside the GameManager, a camera per player that shakes,
        /// the blade under the finger, player 2's floor, and the spawner's fruit (apple, banana, melon, each
        /// breaking into two slices) and bomb.</summary>
        static void FruitRound(SceneBuild b)
        {
            GameManager game = b.Get<GameManager>();
            UiManager ui = game.gameObject.AddComponent<UiManager>();
            b.Fill(ui);
            ui.LostLives = Enumerable.Range(1, 3).Select(i => b.NewObject("Life" + i, ui.LivesPanel.transform)).ToArray();
            foreach (GameObject life in ui.LostLives) life.SetActive(false);

            GameObject camera = b.Get<CameraShake>().gameObject;
            camera.name = "Main Camera";
            camera.tag = "MainCamera";
            game.P2_Camerashaker = b.Make<CameraShake>("Player2Camera");
            CutterFinger cutter = b.Get<CutterFinger>();
            cutter.PlayerCamera = camera.GetComponent<Camera>();
            cutter.farDistance = 10;
            cutter.Blade.gameObject.AddComponent<FingerBlade>().BladeSounds = new[] { new AudioClip { name = "Swish" } };
            cutter.Blade.gameObject.SetActive(false);
            b.Make<Floor>("FloorPlayer2").IsPlayer2 = true;

            GameObject prefabs = b.NewObject("Prefabs");
            prefabs.SetActive(false);
            GameObject Prefab(string name, bool bomb)
            {
                GameObject fruit = b.NewObject(name, prefabs.transform);
                b.NewObject("Mesh", fruit.transform).AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
                DrageListner listener = fruit.AddComponent<DrageListner>();
                listener.IsBomb = bomb;
                listener.BrokenObject = b.NewObject(name + (bomb ? "Blast" : "Broken"), prefabs.transform);
                if (!bomb)
                {
                    b.NewObject("Slice1", listener.BrokenObject.transform);
                    b.NewObject("Slice2", listener.BrokenObject.transform);
                    BrokenFruit broken = listener.BrokenObject.AddComponent<BrokenFruit>();
                    broken.ParticleFX = b.NewObject("Juice", prefabs.transform);
                    broken.force = new Vector3(100, 0, 0);
                }
                return fruit;
            }
            FroutSpawner spawner = b.Get<FroutSpawner>();
            spawner.Fruits = new[] { Prefab("Apple", false), Prefab("Banana", false), Prefab("Melon", false), Prefab("Bomb", true) };
            spawner.SpawnSFX = new AudioClip { name = "Throw" };
            spawner.Shootforce = new Vector3(0, 600, 0);
            game.Spawners = new[] { spawner };
        }
    }
}
