// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): the obscured types hold
// their value plainly; ObscuredPrefs is a layer on PlayerPrefs under its own key prefix.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IFormattable
    {
        /// <summary>
        /// The value sits in memory as is in this stub, unlike the Anti-Cheat Toolkit, whose
        /// ObscuredInt keeps it encrypted; ObscuredBool is the same.
        /// </summary>
        [SerializeField] int m_Value;
        public ObscuredInt(int value) { m_Value = value; }
        public int GetDecrypted() { return m_Value; }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.m_Value; }
        public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v.m_Value + 1); }
        public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v.m_Value - 1); }
        public bool Equals(ObscuredInt o) { return m_Value == o.m_Value; }
        public override bool Equals(object o) { return o is ObscuredInt i ? Equals(i) : o is int n && n == m_Value; }
        public int CompareTo(ObscuredInt o) { return m_Value.CompareTo(o.m_Value); }
        public override int GetHashCode() { return m_Value.GetHashCode(); }
        public override string ToString() { return m_Value.ToString(); }
        public string ToString(string format) { return m_Value.ToString(format); }
        public string ToString(string format, IFormatProvider provider) { return m_Value.ToString(format, provider); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        [SerializeField] bool m_Value;
        public ObscuredBool(bool value) { m_Value = value; }
        public bool GetDecrypted() { return m_Value; }
        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.m_Value; }
        public bool Equals(ObscuredBool o) { return m_Value == o.m_Value; }
        public override bool Equals(object o) { return o is ObscuredBool b ? Equals(b) : o is bool x && x == m_Value; }
        public override int GetHashCode() { return m_Value.GetHashCode(); }
        public override string ToString() { return m_Value.ToString(); }
    }

    /// <summary>Saved prefs under their own key prefix in PlayerPrefs; the crypto key is kept, not applied.</summary>
    public static class ObscuredPrefs
    {
        const string Prefix = "ObscuredPrefs.";
        public static string CryptoKey { get; set; } = "e806f6";
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(Prefix + key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Prefix + key); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(Prefix + key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(Prefix + key, defaultValue); }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(Prefix + key, value ? 1 : 0); }
        public static bool GetBool(string key) { return GetBool(key, false); }
        public static bool GetBool(string key, bool defaultValue) { return HasKey(key) ? PlayerPrefs.GetInt(Prefix + key) == 1 : defaultValue; }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(Prefix + key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(Prefix + key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(Prefix + key, value); }
        public static float GetFloat(string key) { return PlayerPrefs.GetFloat(Prefix + key, 0f); }
        public static void Save() { PlayerPrefs.Save(); }
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
    }
}
