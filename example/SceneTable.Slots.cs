using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>The slot machines: one scene per CSlotMachine* type of the game, named after it
    /// without "CSlotMachine", its values derived from the machine's own types by one rule:
    /// - the symbol type S is the component type holding a field of the machine's ESymbolType* enum E;
    ///   each value of E from 0 up gets one symbol prefab (kept under an inactive object, as prefabs
    ///   are not in the scene) carrying that value, pay data (3, 4, 5 of a kind pay (value + 1) × 1,
    ///   5, 20); the one for a value named ST_RINGOFF is the ring: the ring flag set, a wild as the
    ///   machine starts with the extra bet on;
    /// - each reel set (an array or list field of the machine whose element type holds an array or
    ///   list of S) gets ReelsCount reels, each with a strip of StripLength prefabs in the enum's order,
    ///   round and round: the reels keep scatters off free spins by looking for one 44 cells
    ///   (SymbolShiftedOnMove) plus the spin's offset (up to 14) above the strip's centre, so the
    ///   strip reaches past that, and the machine's SpinSpeed makes a spin of its SpinTime move those
    ///   44 cells (plus the offset) at the 40 frames a second the machines ask for;
    /// - any other empty list of S in the scene (the bonus game's choice of symbols) gets the plain
    ///   symbols (not the wild, scatter or ring);
    /// - the pay line config gets CurrentMaxLinesCount lines, the machine's empty int[] bet fields a
    ///   bet ladder, its empty audio lists a clip per symbol, an empty colour list ten line colours,
    ///   the risk game's card list the 52 cards in rank order and four player cards, the tournament's
    ///   participant list six rows, a scroll view its content, a button its image; the four cameras
    ///   and the canvas the machines look up by name are made; the info pages' pay table gets each
    ///   symbol with a text for 3, 4 and 5 of it;
    /// - a machine's IsScatterSupported flag (its free-spin bonus on) is set;
    /// - a component type of the machine's family (named with its name) holding one of the machine's
    ///   own parts (the bonus game's animation-event relays) gets an object.</summary>
    public static partial class SceneTable
    {
        static readonly int[] BetLadder = { 1, 2, 5, 10, 20, 50, 100 };
        const int StripLength = 120;
        const float SpinCells = 44.5f;
        const int SlotFrameRate = 40;
        static readonly string[] SlotCameras = { "MainCamera", "IconsCamera", "LinesCamera", "UICamera" };

        static partial void AddSlotScenes()
        {
            foreach (Type machine in typeof(CSlotMachineBase).Assembly.GetTypes()
                         .Where(t => t.Name.StartsWith("CSlotMachine") && t != typeof(CSlotMachineBase) && typeof(CSlotMachineBase).IsAssignableFrom(t) && !t.IsAbstract)
                         .OrderBy(t => t.Name))
                Add(Casino, machine.Name.Substring("CSlotMachine".Length), -1, new[] { machine }, b => SetupSlot(b, machine));
        }

        static void SetupSlot(SceneBuild b, Type machineType)
        {
            Component machine = b.Shared(machineType, machineType.Name);
            // A machine that can switch its free-spin bonus off has it on in its scene.
            machineType.GetField("IsScatterSupported")?.SetValue(machine, true);
            // A symbol moves sin(t / SpinTime × π) × SpinSpeed a frame: SpinSpeed × 2 / π × SpinTime × 40 in a spin.
            float cellHeight = ((Vector2)machineType.GetField("CellSize").GetValue(null)).y, spinTime = (float)machineType.GetField("SpinTime").GetValue(machine);
            machineType.GetField("SpinSpeed").SetValue(machine, SpinCells * cellHeight * MathF.PI / (2 * spinTime * SlotFrameRate));
            foreach (string camera in SlotCameras) b.NewObject(camera).AddComponent<Camera>();
            b.NewObject("Canvas").AddComponent<Canvas>();

            // Reel sets, the reel's symbol array and the symbol's enum field, found by their types.
            var reelSets = SceneBuild.SceneFields(machineType).Where(f => ReelStripField(ElementType(f.FieldType)) != null).ToList();
            if (reelSets.Count == 0)
                throw new InvalidOperationException(machineType.Name + ": no reel set found (an array or list field whose element type holds an array or list of symbols with an ESymbolType* field)");
            Type symbolType = ElementType(ReelStripField(ElementType(reelSets[0].FieldType)).FieldType);
            FieldInfo typeField = SymbolTypeField(symbolType);
            Type symbolEnum = typeField.FieldType;

            GameObject prefabs = b.NewObject("Prefabs");
            prefabs.SetActive(false);
            // The animation-event relays (on the objects whose clips call them) hold one of the
            // machine's own components, like its bonus game: each gets an object.
            var parts = SceneBuild.SceneFields(machineType).Select(f => f.FieldType).Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).ToList();
            string family = machineType.Name.Substring("CSlotMachine".Length);
            foreach (Type relay in machineType.Assembly.GetTypes().Where(t => t.Name.EndsWith(family) && typeof(MonoBehaviour).IsAssignableFrom(t) && !typeof(CSlotMachineBase).IsAssignableFrom(t)
                         && SceneBuild.SceneFields(t).Any(f => parts.Contains(f.FieldType))))
                b.Shared(relay, relay.Name);

            var symbols = Enum.GetValues(symbolEnum).Cast<object>().Where(v => Convert.ToInt32(v) >= 0)
                .Select(v => MakeSymbol(b, symbolType, typeField, v, prefabs.transform)).ToList();
            var strip = Enumerable.Range(0, StripLength).Select(i => symbols[i % symbols.Count]).ToList();
            var plain = symbols.Where(s => !IsSpecial(typeField.GetValue(s).ToString())).ToList();

            foreach (FieldInfo set in reelSets)
            {
                Type reelType = ElementType(set.FieldType);
                FieldInfo stripField = ReelStripField(reelType);
                GameObject setObject = b.NewObject(set.Name);
                var reels = new List<Component>();
                for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
                {
                    Component reel = b.NewObject(set.Name + i, setObject.transform).AddComponent(reelType);
                    b.Fill(reel);
                    // Unity serializes a public [HideInInspector] array too: it starts empty, not null.
                    foreach (FieldInfo hidden in reelType.GetFields().Where(f => f.IsDefined(typeof(HideInInspector), false) && ElementType(f.FieldType) != null && f.GetValue(reel) == null))
                        hidden.SetValue(reel, ListOf(hidden.FieldType, ElementType(hidden.FieldType), new object[0]));
                    stripField.SetValue(reel, ListOf(stripField.FieldType, symbolType, strip));
                    reels.Add(reel);
                }
                set.SetValue(machine, ListOf(set.FieldType, reelType, reels));
            }

            foreach (GameObject go in EngineLoop.AllGameObjects().ToList())
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c is UnityEngine.UI.ScrollRect scroll && scroll.content == null)
                        scroll.content = b.NewObject("Content", scroll.transform).AddComponent<RectTransform>();
                    if (c is UnityEngine.UI.Selectable button && button.targetGraphic == null)
                        button.targetGraphic = button.GetComponent<UnityEngine.UI.Image>();
                    if (c.GetType().Assembly != machineType.Assembly || symbols.Contains(c)) continue;
                    foreach (FieldInfo f in SceneBuild.SceneFields(c.GetType()))
                    {
                        Type e = ElementType(f.FieldType);
                        if (e == null || !IsEmpty(f.GetValue(c))) continue;
                        if (e == symbolType && !(c is CSlotMachineBase)) f.SetValue(c, ListOf(f.FieldType, symbolType, plain));
                        else if (e == typeof(AudioClip) && c == machine) f.SetValue(c, ListOf(f.FieldType, e, Enumerable.Range(0, symbols.Count).Select(i => new AudioClip { name = f.Name + i }).ToList()));
                        else if (e == typeof(int) && f.Name.Contains("Bet") && f.FieldType.IsArray) f.SetValue(c, BetLadder.ToArray());
                        else if (e == typeof(Color)) f.SetValue(c, ListOf(f.FieldType, e, Enumerable.Range(0, 10).Select(i => (object)new Color(1f, i / 10f, 0f, 1f)).ToList()));
                        else if (e == typeof(CCardData))
                            f.SetValue(c, ListOf(f.FieldType, e, Enum.GetValues(typeof(ECardType)).Cast<ECardType>().SelectMany(t => Enumerable.Range(0, 4).Select(s => new CCardData { m_Type = t, m_Sprite = new Sprite { name = t + "_" + s } })).ToList()));
                        else if (e == typeof(CCard))
                            f.SetValue(c, ListOf(f.FieldType, e, Enumerable.Range(1, 4).Select(i => (object)b.Make<CCard>("PlayerCard" + i, c.transform)).ToList()));
                        else if (e == typeof(CTournamentParticipantUI))
                            f.SetValue(c, ListOf(f.FieldType, e, Enumerable.Range(1, 6).Select(i => (object)b.Make<CTournamentParticipantUI>("Participant" + i, c.transform)).ToList()));
                    }
                    if (c is CPayLineConfig lines) SetPayLines(lines);
                    if (c is CPayTableInfo table && table.m_PayInfoObjects.Count == 0)
                        table.m_PayInfoObjects = symbols.Select(s => new CPayTableInfo.CPayTableInfoObgect { m_Symbol = (CSymbolBase)s, m_PayDataTexts = Enumerable.Range(3, 3).Select(n => b.NewObject(s.name + n, table.transform).AddComponent<UnityEngine.UI.Text>()).ToList() }).ToList();
                }
        }

        static bool IsSpecial(string name) { return name == "ST_WILD" || name == "ST_SCATTER" || name == "ST_RINGOFF"; }

        /// <summary>One symbol prefab of the given enum value, with its pay data; its own objects
        /// (LastCadr ...) are children of it, as in a prefab.</summary>
        static Component MakeSymbol(SceneBuild b, Type symbolType, FieldInfo typeField, object value, Transform parent)
        {
            GameObject go = b.NewObject(value.ToString(), parent);
            Component symbol = go.AddComponent(symbolType);
            b.Fill(symbol);
            typeField.SetValue(symbol, value);
            int v = Convert.ToInt32(value);
            foreach (FieldInfo f in SceneBuild.SceneFields(symbolType))
            {
                object x = f.GetValue(symbol);
                if (x is GameObject child) child.transform.SetParent(go.transform, false);
                else if (f.FieldType == typeof(CPayData[]))
                    f.SetValue(symbol, new[] { 1, 5, 20 }.Select((m, i) => new CPayData { Count = 3 + i, Cost = (v + 1) * m }).ToArray());
                else if (f.FieldType == typeof(string) && f.Name == "Prefix") f.SetValue(symbol, value.ToString());
                else if (f.FieldType == typeof(bool) && f.Name == "IsRingType" && value.ToString() == "ST_RINGOFF")
                {
                    // The ring: a wild while the extra bet is on, which it is when the machine starts.
                    f.SetValue(symbol, true);
                    typeField.SetValue(symbol, Enum.Parse(typeField.FieldType, "ST_WILD"));
                }
            }
            go.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = value + "Controller" };
            return symbol;
        }

        /// <summary>Lines of the 5 × 3 grid whose row changes by at most one from reel to reel,
        /// straight lines first.</summary>
        static void SetPayLines(CPayLineConfig config)
        {
            int reels = CSlotMachineBase.ReelsCount, rows = CSlotMachineBase.SymbolsCount;
            var shapes = Enumerable.Range(0, (int)Math.Pow(rows, reels))
                .Select(n => Enumerable.Range(0, reels).Select(r => n / (int)Math.Pow(rows, r) % rows).ToArray())
                .Where(s => s.Zip(s.Skip(1), (a, c) => Math.Abs(a - c)).All(d => d <= 1))
                .OrderBy(s => s.Zip(s.Skip(1), (a, c) => a != c ? 1 : 0).Sum()).ThenBy(s => Math.Abs(s[0] - 1))
                .Take(config.CurrentMaxLinesCount).ToList();
            config.LinesCount = shapes.Count;
            for (int line = 0; line < shapes.Count; line++)
            {
                config.m_Colors[line] = new Color(1f, line / (float)shapes.Count, 0f, 1f);
                for (int r = 0; r < reels; r++) config.m_Cells[line * reels * rows + r + shapes[line][r] * reels] = true;
            }
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static FieldInfo SymbolTypeField(Type symbolType)
        {
            return symbolType == null || !typeof(Component).IsAssignableFrom(symbolType) ? null
                : SceneBuild.SceneFields(symbolType).FirstOrDefault(f => f.FieldType.IsEnum && f.FieldType.Name.StartsWith("ESymbolType"));
        }

        /// <summary>The reel's array or list of symbols (BaseSymbols), if the type is a reel.</summary>
        static FieldInfo ReelStripField(Type reelType)
        {
            if (reelType == null || !typeof(Component).IsAssignableFrom(reelType)) return null;
            return SceneBuild.SceneFields(reelType).FirstOrDefault(f => SymbolTypeField(ElementType(f.FieldType)) != null);
        }

        static bool IsEmpty(object v) { return v == null || v is ICollection c && c.Count == 0; }

        static object ListOf(Type fieldType, Type element, IList items)
        {
            if (fieldType.IsArray)
            {
                Array a = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(fieldType);
            foreach (object o in items) list.Add(o);
            return list;
        }
    }
}
