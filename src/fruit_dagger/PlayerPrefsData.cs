/*
 * Wraps PlayerPrefs in static helpers keyed by PrefsKey names. It also has readers that turn
 * stored JSON into PlayerPersonalDetails, PlayerProgressData and SettingsData. Each reader fills
 * in defaults first and overwrites only the fields found non-null in the JSON, so an empty or
 * absent entry gives an object of defaults. Both SaveData overloads flush to disk at once through
 * SaveAll.
 */
using UnityEngine;
using LitJson;
using System;

namespace fruit_dagger
{
    public class PlayerPrefsData : MonoBehaviour
    {
        /// <summary>
        /// The key is the enum member's name, so renaming a PrefsKey member leaves data saved under
        /// the old name unreachable.
        /// </summary>
        public static void SaveData(PrefsKey prefsKey, string data)
        {
            Debug.Log("pref savedata = " + prefsKey);
            PlayerPrefs.SetString(prefsKey.ToString(), data);

            // PlayerPrefs.Save writes to disk now rather than at application quit, and it runs on
            // every SaveData call.
            SaveAll();
        }

        public static void SaveData(PrefsKey prefsKey, int data)
        {
            Debug.Log("pref savedataint = " + data);
            PlayerPrefs.SetInt(prefsKey.ToString(), data);

            SaveAll();
        }

        /// <summary>
        /// Returns deraultValue when the key is absent.
        /// </summary>
        public static string GetString(PrefsKey prefsKey, string deraultValue = "")
        {
            return PlayerPrefs.GetString(prefsKey.ToString(), deraultValue);
        }

        public static int GetInt(PrefsKey prefsKey, int deraultValue = 0)
        {
            return PlayerPrefs.GetInt(prefsKey.ToString(), deraultValue);
        }

        public static bool HasKey(PrefsKey prefsKey)
        {
            return PlayerPrefs.HasKey(prefsKey.ToString());
        }

        public static void SaveAll()
        {
            PlayerPrefs.Save();
        }

        public static PlayerPersonalDetails GetPlayerPersonalDetails()
        {
            // The defaults describe a guest with empty ids, "000" in each money field and
            // mobile-number login; they are returned unchanged when nothing is stored.
            PlayerPersonalDetails playerData = new PlayerPersonalDetails();

            string jsonData = GetString(PrefsKey.PlayerPersonalDetails, "");
            Debug.Log("pref data length = " + jsonData.Length);
            playerData.userId = "";
            playerData.userName = "Guest";
            playerData.emailId = "";
            playerData.mobileNo = "";
            playerData.password = "";
            playerData.referralCode = "";
            playerData.socialId = "";
            playerData.coins = "000";
            playerData.bonus = "000";
            playerData.winWallet = "000";
            playerData.mainWallet = "000";
            playerData.isKycApproved = playerData.IsOtpVerified = false;
            playerData.loginType = LoginType.MobileNo;

            // An empty string skips parsing; malformed JSON makes JsonMapper.ToObject throw out of
            // this method.
            if (jsonData.Length > 0)
            {
               
                    JsonData playerDetailsJson = JsonMapper.ToObject(jsonData);

                    // Each field keeps its default when its stored value is null.
                    if (playerDetailsJson["userId"] != null)
                        playerData.userId = playerDetailsJson["userId"].ToString();

                    if (playerDetailsJson["userName"] != null)
                        playerData.userName = playerDetailsJson["userName"].ToString();

                    if (playerDetailsJson["emailId"] != null)
                        playerData.emailId = playerDetailsJson["emailId"].ToString();

                    if (playerDetailsJson["mobileNo"] != null)
                        playerData.mobileNo = playerDetailsJson["mobileNo"].ToString();

                    if (playerDetailsJson["password"] != null)
                        playerData.password = playerDetailsJson["password"].ToString();

                    if (playerDetailsJson["referralCode"] != null)
                        playerData.referralCode = playerDetailsJson["referralCode"].ToString();

                    if (playerDetailsJson["socialId"] != null)
                        playerData.socialId = playerDetailsJson["socialId"].ToString();

                    if (playerDetailsJson["coins"] != null)
                        playerData.coins = playerDetailsJson["coins"].ToString();

                    if (playerDetailsJson["bonus"] != null)
                        playerData.bonus = playerDetailsJson["bonus"].ToString();

                    if (playerDetailsJson["winWallet"] != null)
                        playerData.winWallet = playerDetailsJson["winWallet"].ToString();

                    if (playerDetailsJson["mainWallet"] != null)
                        playerData.mainWallet = playerDetailsJson["mainWallet"].ToString();

                    // A flag becomes true only when the stored value compares equal to true; any
                    // other non-null value gives false.
                    if (playerDetailsJson["isKycApproved"] != null)
                        playerData.isKycApproved = playerDetailsJson["isKycApproved"].Equals(true);

                    if (playerDetailsJson["IsOtpVerified"] != null)
                        playerData.IsOtpVerified = playerDetailsJson["IsOtpVerified"].Equals(true);

                    // loginType is stored as a number: "2" becomes (LoginType)2, an empty string
                    // keeps MobileNo, and non-numeric text makes int.Parse throw.
                    if (playerDetailsJson["loginType"] != null && playerDetailsJson["loginType"].ToString().Length > 0)
                        playerData.loginType = (LoginType)int.Parse(playerDetailsJson["loginType"].ToString());
                

            }
            return playerData;
        }

        /// <summary>
        /// Pass jsonData to parse a given string; if it is left empty, the saved PlayerProgressData
        /// entry is read instead.
        /// </summary>
        public static PlayerProgressData GetPlayerProgressData(string jsonData = "")
        {
            PlayerProgressData playerData = new PlayerProgressData();

            // winMatches has one row for each GameMode name and four columns, so 4 modes give a 4
            // by 4 table.
            int modes = Enum.GetNames(typeof(GameMode)).Length;
            playerData.winMatches = new int[modes, 4];
            playerData.socialId = "";

            playerData.profilePicture = "user";

            playerData.winMatches = new int[modes, 4];

            for (int i = 0; i < modes; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    playerData.winMatches[i, j] = 0;
                }
            }

            if (jsonData.Length <= 0)
            {
                jsonData = GetString(PrefsKey.PlayerProgressData, "");
            }

            // If nothing is found, the defaults stay: profilePicture "user", an empty socialId and
            // zero in every win slot.
            if (jsonData.Length > 0)
            {
                
                    JsonData playerDetailsJson = JsonMapper.ToObject(jsonData);

                    // A null field falls back to the same default set above.
                    if (playerDetailsJson["profilePicture"] != null)
                        playerData.profilePicture = playerDetailsJson["profilePicture"].ToString();
                    else
                        playerData.profilePicture = "user";

                    if (playerDetailsJson["socialId"] != null)
                        playerData.socialId = playerDetailsJson["socialId"].ToString();
                    else
                        playerData.socialId = "";


                    if (playerDetailsJson["winMatches"] != null)
                    {
                        // The stored winMatches is a flat array read row by row at index i * 4 +
                        // j, so element 5 lands at [1, 1]. The array must hold at least modes * 4
                        // entries.
                        int index = 0;
                        for (int i = 0; i < modes; i++)
                        {
                            for (int j = 0; j < 4; j++)
                            {
                                // Each entry is parsed from its string form, so numeric strings
                                // such as "3" work as well as plain numbers.
                                playerData.winMatches[i, j] = int.Parse(playerDetailsJson["winMatches"][index].ToString());
                                index++;
                            }
                        }
                    }

                
                
            }

            return playerData;
        }

        public static SettingsData GetSettingsData()
        {
            SettingsData settingsData = new SettingsData();

            string jsonData = GetString(PrefsKey.SettingsData, "");

            // Music and sound effects default to on; the other flags keep SettingsData's initial
            // values unless they are stored.
            settingsData.isMusicOn = settingsData.isSfxOn = true;

            if (jsonData.Length > 0)
            {
                
                    JsonData settingsDataJson = JsonMapper.ToObject(jsonData);

                    if (settingsDataJson["isMusicOn"] != null)
                        settingsData.isMusicOn = settingsDataJson["isMusicOn"].Equals(true);

                    if (settingsDataJson["isSfxOn"] != null)
                        settingsData.isSfxOn = settingsDataJson["isSfxOn"].Equals(true);

                    // Each remaining flag changes only when its stored value is non-null, and then
                    // becomes true only on a value equal to true.
                    if (settingsDataJson["notification"] != null)
                        settingsData.notification = settingsDataJson["notification"].Equals(true);

                    if (settingsDataJson["vibration"] != null)
                        settingsData.vibration = settingsDataJson["vibration"].Equals(true);

                    if (settingsDataJson["gameChat"] != null)
                        settingsData.gameChat = settingsDataJson["gameChat"].Equals(true);

                    if (settingsDataJson["FriendsNotification"] != null)
                        settingsData.FriendsNotification = settingsDataJson["FriendsNotification"].Equals(true);

                    if (settingsDataJson["BuddyRequest"] != null)
                        settingsData.BuddyRequest = settingsDataJson["BuddyRequest"].Equals(true);

                    if (settingsDataJson["OnlineStatus"] != null)
                        settingsData.OnlineStatus = settingsDataJson["OnlineStatus"].Equals(true);
                
               
            }

            return settingsData;
        }
    }
}
