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

            PaymentScreen(b, menu.screens[(int)ScreenType.PAYMENT]);
            ProfilePages(b, menu.screens[(int)ScreenType.PLAYER_PROFILE]);

            MainMenuRoomHandller rooms = Prefab<MainMenuRoomHandller>(b, menu.screens[(int)ScreenType.MAIN_MENU]);
            foreach (FieldInfo f in typeof(MainMenuRoomHandller).GetFields().Where(f => f.Name.EndsWith("_gameicon")))
            {
                GameObject downloading = Child(b, (GameObject)f.GetValue(rooms), "download/downloading");
                Child(b, downloading, "fill").AddComponent<Image>();
                Child(b, downloading, "fill/Text").AddComponent<Text>();
                downloading.SetActive(false);
            }
        }

        /// <summary>Add cash: a coin package with the parts the code fills, the packages' five pictures,
        /// the manual UPI panel hidden.</summary>
        static void PaymentScreen(SceneBuild b, GameObject screen)
        {
            PaymentManager pay = Prefab<PaymentManager>(b, screen);
            GameObject package = pay.Prefab_coinpacjage;
            package.AddComponent<Button>();
            foreach (string part in new[] { "offer/Text", "coin", "amount" }) Child(b, package, part).AddComponent<Text>();
            Child(b, package, "Image").AddComponent<Image>();
            Template(b, screen, package);
            pay.coin_huze_sprite = Enumerable.Range(0, 5).Select(i => Picture("coin" + i)).ToArray();
            pay.menualpaymentgateway_pnl.SetActive(false);
        }

        /// <summary>The profile screen's pages: the profile (its name and avatar popups); the KYC page with
        /// its Aadhaar/PAN screen (hidden) and the camera; the referred users, hidden until shown.</summary>
        static void ProfilePages(SceneBuild b, GameObject screen)
        {
            GameObject profile = Child(b, screen, "profile");
            Prefab<Ludo2.ProfileManager>(b, profile);
            Prefab<avatar_controller>(b, Child(b, profile, "avatars")).avatar_sprites = Enumerable.Range(0, 3).Select(i => Picture("avatar" + i)).ToArray();
            Transform avatars = Prefab<Ludo2.save_profile_name>(b, Child(b, profile, "editName")).profilecontext;
            for (int i = 0; i < 3; i++)
            {
                Child(b, avatars.gameObject, "Avatar" + i + "/Toggle").AddComponent<Toggle>();
                Child(b, avatars.gameObject, "Avatar" + i + "/Toggle/Frame/Image").AddComponent<Image>().sprite = Picture("avatar" + i);
            }
            Child(b, avatars.gameObject, "BtnUploadPicture");

            GameObject edit = Prefab<Ludo2.KYCScreenScript>(b, Child(b, screen, "kyc")).editAadharPanScreen;
            Ludo2.KYCVerification kyc = Prefab<Ludo2.KYCVerification>(b, edit);
            kyc.screens = new[] { "SelectID", "FieldPopup", "CaptureType", "CaptureScreen", "Preview" }.Select(n => Child(b, edit, n)).ToArray();
            Child(b, kyc.screens[2], "Heading").AddComponent<Text>();
            Child(b, kyc.screens[3], "Camera/Preview");
            Child(b, kyc.screens[4], "Photos/Back");
            kyc.fieldInput.placeholder = Child(b, kyc.fieldInput.gameObject, "Placeholder").AddComponent<Text>();
            Prefab<Ludo2.WebCamera>(b, edit).rawimage.material = new Material((Shader)null);
            edit.SetActive(false);

            GameObject referrals = Child(b, screen, "referrals");
            GameObject row = Prefab<Ludo2.Refered_Users_>(b, referrals).historyElementPrefabs;
            foreach (string part in new[] { "Header_", "Date" }) Child(b, row, part).AddComponent<Text>();
            Child(b, row, "view").AddComponent<Button>();
            Template(b, referrals, row);
            referrals.SetActive(false);
        }

        /// <summary>Keeps a prefab the code copies out of the live screen: in a hidden holder, itself active.</summary>
        static void Template(SceneBuild b, GameObject screen, GameObject template)
        {
            GameObject holder = Child(b, screen, "Prefabs");
            template.transform.SetParent(holder.transform, false);
            holder.SetActive(false);
        }

        static Sprite Picture(string name)
        {
            return Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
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
