// Support for the service stand-ins (not a stand-in itself): runs their answers on the next frame,
// as a network reply would arrive, and drops answers still pending when the engine is reset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubSupport
{
    internal static class Later
    {
        static readonly List<Action> s_Pending = new List<Action>();
        static bool s_Hooked;

        /// <summary>Runs the action during the next frame; an exception in it is logged as the engine does.</summary>
        public static void Run(Action action)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.FrameHooks.Add(Deliver);
                EngineLoop.ResetHooks.Add(s_Pending.Clear);
            }
            s_Pending.Add(action);
        }

        static void Deliver()
        {
            Action[] due = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Action a in due)
            {
                try { a(); }
                catch (Exception e) { EngineLoop.LogException(e); }
            }
        }
    }
}
