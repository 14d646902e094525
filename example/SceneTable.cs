using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>One scene of the table: its name, build index within its part of the program, the
    /// component types it holds (one GameObject each), and the few values its jobs need.</summary>
    public sealed class SceneDef
    {
        public string Part;
        public string Name;
        public int BuildIndex = -1;
        public Type[] Components;
        /// <summary>Sets the scene's values after its fields are filled, before Awake and Start.</summary>
        public Action<SceneBuild> Setup;
    }

    /// <summary>The scene table: every scene name and build index that the code loads. Each part of the
    /// program adds its scenes from its own file.</summary>
    public static partial class SceneTable
    {
        public const string Casino = "casino", SecondApp = "second-app", FruitGame = "fruit-game";
        public static readonly List<SceneDef> All = new List<SceneDef>();

        static SceneTable()
        {
            AddCasinoScenes();
            AddSlotScenes();
            AddSecondAppScenes();
            AddFruitGameScenes();
        }

        static partial void AddCasinoScenes();
        static partial void AddSlotScenes();
        static partial void AddSecondAppScenes();
        static partial void AddFruitGameScenes();

        static void Add(string part, string name, int buildIndex, Type[] components, Action<SceneBuild> setup = null)
        {
            All.Add(new SceneDef { Part = part, Name = name, BuildIndex = buildIndex, Components = components, Setup = setup });
        }

        public static SceneDef Find(string name, string part = null)
        {
            return All.FirstOrDefault(s => s.Name == name && (part == null || s.Part == part)) ?? All.FirstOrDefault(s => s.Name == name);
        }

        public static SceneDef ByIndex(int index, string part)
        {
            return All.FirstOrDefault(s => s.BuildIndex == index && s.Part == part);
        }
    }
}
