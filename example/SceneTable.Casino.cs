using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The slot casino's screens: boot, lobby and the lobby's scenes.</summary>
    public static partial class SceneTable
    {
        /// <summary>The slot this build runs (UserManager.SlotSceneName, as the boot scene's
        /// inspector would set it): its "pack_slots" block is the one the boot stores.</summary>
        public const string CasinoSlot = "BookOfEgypt";

        static partial void AddCasinoScenes()
        {
            Add(Casino, "Loading", 0, new[] { typeof(CLoading) }, b => { Camera(b); Slot(); });
            Add(Casino, "Lobby", 1, new[] { typeof(CLobby), typeof(MenuControllerScript) }, b =>
            {
                Camera(b);
                Slot();
                LeaderboardPages(b);
            });
            // The code's route to a slot: the scene that brings in the slot UserManager names.
            Add(Casino, "LoadingAssetBundleScene", 2, new Type[0], b => SceneManager.LoadScene(UserManager.Instance.SlotSceneName));
            Add(Casino, "FortuneWheel", -1, new[] { typeof(CFortuneWheelArrow) });
        }

        static void Camera(SceneBuild b) { b.NewObject("MainCamera"); }

        static void Slot()
        {
            if (string.IsNullOrEmpty(UserManager.Instance.SlotSceneName)) UserManager.Instance.SlotSceneName = CasinoSlot;
        }

        /// <summary>The leaderboard's four pages (total, daily, weekly, monthly), each a scroll view with content.</summary>
        static void LeaderboardPages(SceneBuild b)
        {
            CLeaderboard board = b.Get<CLeaderboard>();
            foreach (string page in new[] { "Total", "Daily", "Weekly", "Monthly" })
            {
                ScrollRect scroll = b.Make<ScrollRect>(page + "Page", board.transform);
                scroll.content = b.NewObject("Content", scroll.transform).AddComponent<RectTransform>();
                board.LeaderboardPages.Add(scroll);
            }
        }
    }
}
