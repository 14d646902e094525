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
            Add(SecondApp, "Ludo", -1, new[] { typeof(GlobalGameManager), typeof(SoundManager), typeof(InGameManager), typeof(Ludo2.AIManager), typeof(SocketController) }, Ludo);
            Add(SecondApp, "OpenCardHistory", -1, new[] { typeof(GlobalGameManager), typeof(SocketController), typeof(InGameManager), typeof(CardsManager),
                typeof(DiscardedCardHistoryManager), typeof(InGameUiManager), typeof(OpenCardHistoryUIManager) }, OpenCardHistory);

            // The teen patti tables: splash, home screen (1) and table (2), each with the managers they keep across scenes.
            Type[] managers = { typeof(GlobalGameManager), typeof(SoundManager), typeof(tp.DataManager), typeof(tp.MusicManager), typeof(tp.TestSocketIO) };
            Add(SecondApp, "Splash_tp", -1, managers.Append(typeof(tp.SlpashScrrenScript)).ToArray(), TeenPatti);
            Add(SecondApp, "Home_screen_tp", 1, managers.Concat(new[] { typeof(tp.Login_Screen_Management), typeof(tp.TextClear), typeof(tp.HomeScreenManager),
                typeof(tp.UIManager), typeof(tp.ProfileUpdate), typeof(tp.SettingScreen), typeof(tp.ToggleSwitch) }).ToArray(), TeenPatti);
            Add(SecondApp, "Game_screen_tp", 2, managers.Concat(new[] { typeof(tp.GameManage), typeof(tp.TableScreenManager), typeof(tp.TIPWindow),
                typeof(tp.SendGift), typeof(tp.VariationManager), typeof(tp.SecondManage), typeof(tp.SelfDestroy) }).ToArray(), TeenPatti);
            Add(SecondApp, "Roulette", GameConstants.roulette_scene_splace, new[] { typeof(casino_roulette.DataManager), typeof(tp.TestSocketIO),
                typeof(casino_roulette.MakeBet), typeof(casino_roulette.TableScreenManager), typeof(casino_roulette.WinnerWinManager) }, Roulette);
            // The fruit line game is the slot machine FlamingFruit played for the app's wallet: its scene is the app's (scene 0,
            // which it exits to, is the main menu), with the managers it reaches and its win celebration.
            SceneDef fruitLine = Find("FlamingFruit");
            Action<SceneBuild> slot = fruitLine.Setup;
            (fruitLine.Part, fruitLine.Components) = (SecondApp, managers.Append(typeof(win_animation)).Concat(fruitLine.Components).ToArray());
            fruitLine.Setup = b => { FruitLine(b); slot(b); LongReels(b); };
            Add(SecondApp, "Zhandimundi", -1, new[] { typeof(GlobalGameManager), typeof(SoundManager), typeof(tp.DataManager), typeof(tp.TestSocketIO),
                typeof(Socket_Controller_zhandimundi), typeof(GameManager_zhandimundi) }, Zhandimundi);
        }

        /// <summary>The tables' scenes: the socket component on the socket object and, when the tables start here,
        /// the player signed in and seated in a room; the avatars, the log-in form's fields in its object, the
        /// settings' switches on, the panels that open on demand hidden, the table's five seats, the room code's
        /// label and the gift buttons.</summary>
        static void TeenPatti(SceneBuild b)
        {
            Socket(b);
            if (tp.DataManager.Instance == null)
            {
                tp.DataManager player = b.Get<tp.DataManager>();
                (player.userId, player.userName, player.token, player.roomId, player.roomPrice, player.amount) = ("101", "Asha", "tok-101", "room-7", 5, 250);
            }
            Sprite[] avatars = Enumerable.Range(1, 4).Select(i => new Sprite { name = "avatar" + i }).ToArray();
            if (b.Def.Name == "Home_screen_tp")
            {
                tp.ProfileUpdate profile = b.Get<tp.ProfileUpdate>();
                b.Get<tp.UIManager>().avtars = profile.profileSprites = avatars;
                Hide(profile.HistoryPanel, profile.EditPanel, profile.ErrorMsg);
                tp.Login_Screen_Management login = b.Get<tp.Login_Screen_Management>();
                foreach (InputField field in new[] { login.name_txt, login.email_txt, login.mobile_txt, login.password_txt, login.confirm_txt })
                    field.transform.SetParent(login.transform, false);
                tp.SettingScreen settings = b.Get<tp.SettingScreen>();
                settings.tmusic.isOn = settings.tsound.isOn = settings.tvibration.isOn = true;
            }
            if (b.Def.Name == "Game_screen_tp")
            {
                tp.GameManage game = b.Get<tp.GameManage>();
                game.AllUsers = Enumerable.Range(1, 5).Select(i => b.Make<tp.PlayerDataList>("Player" + i).gameObject).ToList();
                b.NewObject("Code", b.Get<tp.TableScreenManager>().RoomCode.transform).AddComponent<Text>();
                Hide(game.pleaseWaitWin, b.Get<tp.SendGift>().GiftWin);
                foreach (Type t in new[] { typeof(tp.TableScreenManager), typeof(tp.TIPWindow) })
                    Hide(t.GetFields().Where(f => f.FieldType == typeof(GameObject)).Select(f => (GameObject)f.GetValue(b.Shared(t, t.Name))).ToArray());
                b.Get<tp.SendGift>().btn = Enumerable.Range(1, 5).Select(i => b.NewObject("Gift" + i).AddComponent<Button>()).ToArray();
            }
        }

        /// <summary>The fruit line game (opened from the main menu, where the player signed in): the socket, the panels
        /// that open on demand hidden.</summary>
        static void FruitLine(SceneBuild b)
        {
            Socket(b);
            CSlotMachineFlamingFruit machine = b.Get<CSlotMachineFlamingFruit>();
            Hide(machine.error_pnl, machine.winninganimation);
        }

        /// <summary>The fruit line's reels lay their strip out from a tenth of its length below the screen (CReelFlamingFruit):
        /// each strip goes round twice, so the reel's seam is off the screen.</summary>
        static void LongReels(SceneBuild b)
        {
            foreach (CReelFlamingFruit reel in b.Get<CSlotMachineFlamingFruit>().BaseReel)
                reel.BaseSymbols = reel.BaseSymbols.Concat(reel.BaseSymbols).ToArray();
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

        /// <summary>The ludo board with two players: Blue (this device's, path from shared square 1) and Red (from
        /// square 14), four tokens each at home; the 52 shared squares on a ring, each with a splash dot, every
        /// path's last 5 squares a lane to the centre, where a token finishes.</summary>
        static void Ludo(SceneBuild b)
        {
            b.NewObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            InGameManager game = b.Get<InGameManager>();
            game.tokenWinAnimation.SetActive(false);
            game.home_partical_animnation.SetActive(false);
            game.home_plus_point_animnation.AddComponent<Animator>();
            game.home_plus_point_animnation.AddComponent<AudioSource>();
            game.home_plus_point_animnation.SetActive(false);
            Vector3 Ring(int square, float radius) { float a = (square - 1) * Mathf.PI * 2 / 52; return new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0); }
            GameObject board = b.NewObject("Board");
            SpriteRenderer[] dots = Enumerable.Range(1, 52).Select(g =>
            {
                GameObject dot = Child(b, board, "Square" + g + "/Dot");
                dot.AddComponent<Ludo2.self_hide_dot>();
                dot.SetActive(false);
                return dot.AddComponent<SpriteRenderer>();
            }).ToArray();
            game.players = new[] { (Ludo2.BoardColors.BLUE, 0), (Ludo2.BoardColors.RED, 13) }.Select(p =>
            {
                Ludo2.PlayerScript player = b.Make<Ludo2.PlayerScript>(p.Item1.ToString());
                (player.boardColor, player.globalValue, player.isMe) = (p.Item1, p.Item2, p.Item2 == 0);
                (player.playerData.userId, player.playerData.userName) = (101 + p.Item2 / 13, p.Item1 == Ludo2.BoardColors.BLUE ? "Asha" : "Ravi");
                int Square(int pos) { return (pos + p.Item2 - 1) % 52 + 1; }
                player.wayPoints = Enumerable.Range(1, Ludo2.TokenScript.END_POS).Select(pos => new Ludo2.WayPoint
                {
                    pos = pos <= 51 ? Ring(Square(pos), 6) : pos < Ludo2.TokenScript.END_POS ? Ring(Square(51), 6 - (pos - 51)) : Vector3.zero,
                    layer = 11,
                    splash_dot = pos <= 51 ? dots[Square(pos) - 1] : null
                }).ToArray();
                player.quickModeWayPoints = Enumerable.Range(1, 52).Select(pos => new Ludo2.WayPoint { pos = Ring(Square(pos), 6), layer = 11 }).ToArray();
                player.tokens = Enumerable.Range(1, 4).Select(i =>
                {
                    Ludo2.TokenScript token = b.Make<Ludo2.TokenScript>(p.Item1.ToString().Substring(0, 1) + p.Item1.ToString().Substring(1).ToLower() + i, player.transform);
                    token.transform.position = Ring(Square(1), 8) + new Vector3(i % 2, i / 2, 0) * 0.5f;
                    Child(b, token.gameObject, "Token/ActiveTokenEffect").AddComponent<SpriteRenderer>();
                    token.transform.Find("Token").gameObject.AddComponent<SpriteRenderer>();
                    return token;
                }).ToArray();
                return player;
            }).ToArray();
        }

        /// <summary>A card table with two players (Asha 101, Ravi 102), the 52 card faces, and the history kept on
        /// this device: Asha threw the ace of spades and picked the seven of hearts, Ravi threw the king of clubs.</summary>
        static void OpenCardHistory(SceneBuild b)
        {
            OpenCardHistoryUIManager history = b.Get<OpenCardHistoryUIManager>();
            b.Get<InGameUiManager>().screens = new[] { b.NewObject("MessageScreen"), history.gameObject };
            b.Get<InGameManager>().players = new[] { (101, "Asha"), (102, "Ravi") }.Select(p =>
            {
                Ludo2.PlayerScript player = b.Make<Ludo2.PlayerScript>(p.Item2);
                (player.playerData.userId, player.playerData.userName) = p;
                return player;
            }).ToArray();
            GameObject prefabs = b.NewObject("Prefabs");
            prefabs.SetActive(false);
            history.playerRecordsPrefab.transform.SetParent(prefabs.transform, false);
            Child(b, history.playerRecordsPrefab, "Name").AddComponent<Text>();
            Child(b, history.playerRecordsPrefab, "Profile/Photo").AddComponent<RawImage>();
            Child(b, history.playerRecordsPrefab, "ScrollRect/Cards");
            history.cardsRecordPrefab.transform.SetParent(prefabs.transform, false);
            history.cardsRecordPrefab.AddComponent<Image>();
            CardsManager cards = b.Get<CardsManager>();
            cards.cardSprites = Enumerable.Range(0, 52).Select(i => new Sprite { name = (CardIcon)(i / 13) + "_" + (CardNumber)(i % 13) }).ToArray();
            CardData Card(CardIcon icon, CardNumber number, bool discarded) { return new CardData { cardIcon = icon, cardNumber = number, isDiscarded = discarded, cardsSprite = cards.cardSprites[(int)icon * 13 + (int)number] }; }
            b.Get<DiscardedCardHistoryManager>().discardedCardHistoryData.playerDiscardedCardHistory.AddRange(new[]
            {
                new PlayerDiscardedCardHistory { userId = 101, cards = { Card(CardIcon.SPADES, CardNumber.ACE, true), Card(CardIcon.HEARTS, CardNumber.SEVEN, false) } },
                new PlayerDiscardedCardHistory { userId = 102, cards = { Card(CardIcon.CLUBS, CardNumber.KING, true) } }
            });
        }

        /// <summary>The socket component on the tables' socket object, when the socket starts in this scene.</summary>
        static void Socket(SceneBuild b)
        {
            if (tp.TestSocketIO.Instance == null) b.Get<tp.TestSocketIO>().gameObject.AddComponent<SocketIO_tp.SocketIOComponent>();
        }

        /// <summary>The 36-number roulette table (with "00"), as the main menu opens it, for player 101 in room-7 with
        /// 250 in the wallet when the table starts here: a spot per number, per outside bet and per inside bet (split,
        /// street, corner, six-line) that the payouts name, each with a laid chip ("Table/17/chip", "Table/16_17/chip");
        /// the gain or loss popup (a Text and an Image); the coin window.</summary>
        static void Roulette(SceneBuild b)
        {
            Socket(b);
            if (casino_roulette.DataManager.Instance == null)
            {
                casino_roulette.DataManager player = b.Get<casino_roulette.DataManager>();
                (player.GameType, player.userId, player.roomId, player.amount) = (casino_roulette.eBettingType.AmericanRoulette, "101", "room-7", 250);
            }
            GameObject table = b.NewObject("Table");
            string[] outside = { "0_2_1", "1to18", "19to36", "Even", "ODD", "Red", "Black", "1st12", "2nd12", "3rd12", "2to1Up", "2to1Middle", "2to1Down" };
            // The inside bets, named as the payouts (WinnerWinManager) name them.
            string[] inside =
            {
                "00_2", "00_3", "0_00", "00_2_3", "00_2_0", "0_2", "1_0", "1_2", "1_4", "1to3", "1to6", "2_5_1_4", "2_5", "2_3", "3_6_2_5", "3_6",
                "4_7", "4_5", "4to6", "4to9", "5_8_4_7", "5_8", "5_6", "6_9_5_8", "6_9", "7_10", "7_8", "7to9", "7to12", "8_11_7_10", "8_11", "8_9",
                "9_12_8_11", "9_12", "10_13", "10_11", "10to12", "10to15", "11_14_10_13", "11_14", "11_12", "12_15_11_14", "12_15", "13_16", "13_14",
                "13to15", "13to18", "14_17_13_16", "14_17", "14_15", "15_18_14_17", "15_18", "16_19", "16_17", "16to18", "16to21", "17_20_16_19",
                "17_20", "17_18", "18_21_17_20", "18_21", "19_22", "19_20", "19to21", "19to24", "20_23_19_22", "20_23", "20_21", "21_24_20_23",
                "21_24", "22_25", "22to24", "22to27", "23_26_22_25", "23_26", "23_24", "22_23", "24_27_23_26", "24_27", "25_28", "25_26",
                "25to27", "25to30", "26_29_25_28", "26_29", "26_27", "27_30_26_29", "27_30", "28_31", "28_29", "28to30", "28to33", "29_32_28_31",
                "29_32", "29_30", "30_33_29_32", "30_33", "31_34", "31_32", "31to33", "31to36", "32_35_31_34", "32_33", "32_35", "33_36_32_35",
                "33_36", "34_35", "34to36", "35_36", "1 to 6", "4 to 9", "9 to 12"
            };
            foreach (string spot in Enumerable.Range(0, 37).Select(n => n.ToString()).Append("00").Concat(outside).Concat(inside))
                b.NewObject("chip", b.NewObject(spot, table.transform).transform);
            GameObject popup = b.Get<casino_roulette.WinnerWinManager>().LossPrefab;
            popup.AddComponent<Image>();
            b.NewObject("Text", popup.transform).AddComponent<Text>();
            casino_roulette.TableScreenManager screen = b.Get<casino_roulette.TableScreenManager>();
            screen.CoinWindows = new[] { b.NewObject("CoinWindow") };
            b.NewObject("Text", screen.CoinWindows[0].transform).AddComponent<Text>();
        }

        /// <summary>The dice game: six spots (faces 1 to 6, each with its "active" mark and bet total), the six dice,
        /// the player's seat and the bank's, five opponents (201 to 205), the chip images, the win popup (its
        /// Text, coin and crown); the dice and the panels that slide in start hidden.</summary>
        static void Zhandimundi(SceneBuild b)
        {
            Socket(b);
            GameManager_zhandimundi game = b.Get<GameManager_zhandimundi>();
            GameObject board = b.NewObject("Board");
            game.type_bets_transform = Enumerable.Range(1, 6).Select(i => b.NewObject("Spot" + i, board.transform).transform).ToArray();
            foreach (Transform spot in game.type_bets_transform) b.NewObject("active", spot).SetActive(false);
            game.TotalTexes = Enumerable.Range(1, 6).Select(i => b.NewObject("Total" + i, board.transform).AddComponent<Text>()).ToArray();
            foreach (Text total in game.TotalTexes) total.text = "0";
            game.dices_animation_object = Enumerable.Range(1, 6).Select(i => b.NewObject("Dice" + i).AddComponent<Animator>()).ToArray();
            game.users = new[] { b.NewObject("Player").transform, b.NewObject("Bank").transform };
            game.players_opppent_profile = Enumerable.Range(1, 5).Select(i => b.Make<opponenet_player_scripts>("Opponent" + i)).ToList();
            for (int i = 0; i < 5; i++) game.players_opppent_profile[i].userid = (201 + i).ToString();
            game.betsimages = new[] { 10, 50, 100, 1000, 5000 }.Select(v => new Sprite { name = "chip" + v }).ToArray();
            foreach (string part in new[] { "Text", "coin", "crown" }) b.NewObject(part, game.win_amount_animation.transform);
            game.win_amount_animation.transform.Find("Text").gameObject.AddComponent<Text>();
            foreach (GameObject panel in new[] { game.exact_7_win_prefab, game.startbetting, game.stopbetting }) panel.AddComponent<AnimatableObject>();
            Hide(game.dices_animation_object.Select(d => d.gameObject).Append(game.startbetting).Append(game.stopbetting).Append(game.message_pnl).ToArray());
        }

        /// <summary>Panels that open on demand start hidden.</summary>
        static void Hide(params GameObject[] panels)
        {
            foreach (GameObject panel in panels) panel.SetActive(false);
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
