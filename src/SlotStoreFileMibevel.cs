/*
 * Serializable record of a slot's name, scene, spin random range, bonus scatter chance and line
 * limit, with no logic.
 */
using System;

    [Serializable]
    public class SlotStoreFileMibevel
    {
        public string       Name                    = null;
        public string       SceneName               = null;
        public int          SpinRandMin             = 0;
        public int          SpinRandMax             = 0;
        public int          ChanceScatterInBonus    = 0;
        public int          MaxLines                = 0;
    }
