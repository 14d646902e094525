using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The second games app: its main menu (scene 0) with the menu's screens as prefabs.</summary>
    public static partial class SceneTable
    {
        static partial void AddSecondAppScenes()
        {
            Add(SecondApp, "MainMenu", 0, new[] { typeof(GlobalGameManager), typeof(global_all_scene_manager), typeof(WebServices),
                typeof(SoundManager), typeof(Loadassetsbundle), typeof(tp.DataManager), typeof(casino_roulette.DataManager), typeof(MainMenuController) }, MainMenu);
        }

        /// <summary>The menu's screen layers, and one prefab per ScreenType holding its ScreenScript and the
        /// screen's own script (the objects its fields name are inside the prefab, so each copy has its own).</summary>
        static void MainMenu(SceneBuild b)
        {
            MainMenuController menu = b.Get<MainMenuController>();
            menu.screenLayer = Enum.GetNames(typeof(UIScreenLayers)).Select(n => b.NewObject(n, menu.canvas.transform).transform).ToArray();
            Child(b, menu.userProfileImage, "Mask/Photo").AddComponent<RawImage>();
            Child(b, menu.userProfileImage, "Loading");
            Child(b, menu.runningGameObject, "Text").AddComponent<Text>();
            Child(b, menu.levelBar, "Text").AddComponent<Text>();
            Child(b, menu.levelBar, "Bar").AddComponent<Image>();

            menu.screens = new GameObject[(int)ScreenType.NULL];
            for (int i = 0; i < menu.screens.Length; i++)
            {
                string name = Enum.IsDefined(typeof(ScreenType), i) ? ((ScreenType)i).ToString() : i == 18 ? "FRUIT_CUTTER_MODES" : "TEENPATTI_MODES";
                GameObject screen = menu.screens[i] = b.NewObject(name);
                screen.SetActive(false);
                if (Enum.IsDefined(typeof(ScreenType), i)) screen.AddComponent<ScreenScript>().screenType = (ScreenType)i;
            }
            Prefab<MessageScript>(b, menu.screens[(int)ScreenType.MESSAGE]);
            RegistrationManager registration = Prefab<RegistrationManager>(b, menu.screens[(int)ScreenType.REGISTRATION]);
            registration.pages = Enum.GetNames(typeof(UIScreenState)).Select(n => Child(b, registration.gameObject, n)).ToArray();
            foreach (GameObject page in registration.pages) page.SetActive(false);
            Child(b, menu.screens[(int)ScreenType.FETCHING_DATA], "BarBg/Bar").AddComponent<Image>();
            Child(b, menu.screens[(int)ScreenType.SPLASH], "Icon").AddComponent<Image>();
            Child(b, Prefab<PlayerProfileManager>(b, menu.screens[(int)ScreenType.PLAYER_PROFILE]).profileImage, "Mask/Photo").AddComponent<RawImage>();
            Transform wheel = Prefab<FortuneWheelScript>(b, menu.screens[(int)ScreenType.FORTUNE_WHEEL]).wheel;
            for (int i = 0; i < 15; i++) Child(b, Child(b, wheel.gameObject, "Column" + i), "Text").AddComponent<Text>();

            MainMenuRoomHandller rooms = Prefab<MainMenuRoomHandller>(b, menu.screens[(int)ScreenType.MAIN_MENU]);
            foreach (FieldInfo f in typeof(MainMenuRoomHandller).GetFields().Where(f => f.Name.EndsWith("_gameicon")))
            {
                GameObject downloading = Child(b, (GameObject)f.GetValue(rooms), "download/downloading");
                Child(b, downloading, "fill").AddComponent<Image>();
                Child(b, downloading, "fill/Text").AddComponent<Text>();
                downloading.SetActive(false);
            }
        }

        /// <summary>Adds the script to a prefab; the GameObjects and engine components its fields name are made inside it.</summary>
        static T Prefab<T>(SceneBuild b, GameObject prefab) where T : Component
        {
            T c = prefab.AddComponent<T>();
            foreach (FieldInfo f in SceneBuild.SceneFields(typeof(T)))
            {
                if (f.GetValue(c) is UnityEngine.Object o && o != null) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(c, b.NewObject(f.Name, prefab.transform));
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(GameObject).Assembly && !f.FieldType.IsAbstract)
                {
                    GameObject go = b.NewObject(f.Name, prefab.transform);
                    f.SetValue(c, f.FieldType == typeof(Transform) ? go.transform : go.AddComponent(f.FieldType));
                }
            }
            b.Fill(c);
            return c;
        }

        /// <summary>The object at the slash path under the parent, made where missing.</summary>
        static GameObject Child(SceneBuild b, GameObject parent, string path)
        {
            Transform t = parent.transform;
            foreach (string name in path.Split('/'))
                t = t.Find(name) ?? b.NewObject(name, t).transform;
            return t.gameObject;
        }
    }
}
