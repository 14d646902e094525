using System;
using System.Linq;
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
            Add(Casino, "Loading", 0, new[] { typeof(CLoading), typeof(CDotsAnim), typeof(FendaVexSparkManager) }, b => { Camera(b); Slot(); });
            // The lobby, with its free-credits and tournaments panels: the scenes the slots return to.
            foreach (string lobby in new[] { "Lobby", "FreeCredits", "TournamentsMenu" })
                Add(Casino, lobby, lobby == "Lobby" ? 1 : -1, new[] { typeof(CLobby), typeof(MenuControllerScript), typeof(StartAppBackPlugin) }, b =>
                {
                    Camera(b);
                    Slot();
                    LeaderboardPages(b);
                    TournamentPanels(b);
                });
            // The code's route to a slot: the scene that brings in the slot UserManager names, and
            // "Slot1", the slot's own scene in a build of one slot.
            Add(Casino, "LoadingAssetBundleScene", 2, new Type[0], b => SceneManager.LoadScene(UserManager.Instance.SlotSceneName));
            Add(Casino, "Slot1", -1, new Type[0], b => SceneManager.LoadScene(UserManager.Instance.SlotSceneName));
            Add(Casino, "FortuneWheel", -1, new[] { typeof(CFortuneWheel), typeof(CFortuneWheelArrow) }, b =>
            {
                CFortuneWheel wheel = b.Get<CFortuneWheel>();
                wheel.SpinButton.onClick.AddListener(wheel.OnSpinButtonClick);
                wheel.StopButton.onClick.AddListener(wheel.OnStopButtonClick);
                for (int day = 1; day <= 7; day++) wheel.RewardDays.Add(b.NewObject("Day" + day, wheel.transform));
            });
            Add(Casino, "Leaderboard", -1, new[] { typeof(CLeaderboard) }, b => { Camera(b); LeaderboardPages(b); });
            Add(Casino, "MoreSlots", -1, new[] { typeof(CMoreSlots) }, b => Camera(b));
            // The info scene's lobby controller brings the lobby in with it.
            Add(Casino, "TournamentInfo", -1, new[] { typeof(CTournamentInfo) }, b =>
            {
                Camera(b);
                LeaderboardPages(b);
                CTournamentInfo info = b.Get<CTournamentInfo>();
                info.PrizePoolPage.content = b.NewObject("Content", info.PrizePoolPage.transform).AddComponent<RectTransform>();
                Template(info.PrizePoolPanelBase);
            });
            Add(Casino, "TournamentHistory", -1, new[] { typeof(CTournamentHistory) }, b =>
            {
                Camera(b);
                CTournamentHistory history = b.Get<CTournamentHistory>();
                history.HistoryPage.content = b.NewObject("Content", history.HistoryPage.transform).AddComponent<RectTransform>();
                Template(history.HistoryPanelBase);
            });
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
            Template(board.LeaderboardPanelBase);
        }

        /// <summary>The lobby's tournament panels: the prize-pool and history scroll views' content, and
        /// the tournament plank, prize-pool row and history row kept as prefabs (under an inactive object),
        /// the history row's take button wired to the row's take.</summary>
        static void TournamentPanels(SceneBuild b)
        {
            TournamentControllerScript list = b.Get<TournamentControllerScript>();
            TournamentHistoryControllerScript history = b.Get<TournamentHistoryControllerScript>();
            list.PrizePoolPage.content = b.NewObject("Content", list.PrizePoolPage.transform).AddComponent<RectTransform>();
            history.HistoryPage.content = b.NewObject("Content", history.HistoryPage.transform).AddComponent<RectTransform>();
            GameObject prefabs = b.NewObject("Prefabs");
            prefabs.SetActive(false);
            foreach (Component prefab in new Component[] { list.TournamentPlayPlankBase, list.PrizePoolPanelBase, history.HistoryPanelBase })
            {
                Template(prefab);
                prefab.transform.SetParent(prefabs.transform, false);
            }
            history.HistoryPanelBase.TakeButton.onClick.AddPersistentListener(history.HistoryPanelBase, "OnTakePrizeButtonClick");
        }

        /// <summary>Makes a component a template the code clones (a prefab): the objects its fields
        /// hold become its children, so each clone gets its own.</summary>
        static void Template(Component template)
        {
            foreach (var f in SceneBuild.SceneFields(template.GetType()))
            {
                Transform t = f.GetValue(template) is GameObject go ? go.transform : (f.GetValue(template) as Component)?.transform;
                if (t != null && t != template.transform && t.parent == null && t.GetComponents<MonoBehaviour>().All(m => m.GetType().Assembly == typeof(GameObject).Assembly)) t.SetParent(template.transform, false);
            }
        }
    }
}
