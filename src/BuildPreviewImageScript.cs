/*
 * Stores a menu controller reference and copies settings saved in the obscured prefs store into
 * the UserManager singleton and the ads singleton. The defaults given here apply to keys that were
 * never saved.
 */
using UnityEngine;

public class BuildPreviewImageScript : MonoBehaviour
{
    [HideInInspector]
    public MenuControllerScript MenuController;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void InitBuildPreviewImage(MenuControllerScript Delegate)
    {
        // Nothing in this class reads MenuController after it is set.
        MenuController = Delegate;
    }

    public void LoadLocalGameData()
    {

        // Both version strings default to "0".
        UserManager.Instance.RequiredMinVersion = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("RequiredMinVersion", "0");
        UserManager.Instance.RecommendedMinVersion = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("RecommendedMinVersion", "0");

        // The refresh setting is only applied when the ads singleton exists, and defaults to 30.
        if (ZalsaNia.Ads.Instance != null)
            ZalsaNia.Ads.Instance.BannerVerboseRefresh = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BannerVerboseRefresh", 30);
        UserManager.Instance.AdsBonusVideoRewardCredits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("AdsBonusVideoRewardCredits", 500);

        // No default is passed for the URL and text keys.
        UserManager.Instance.SlotUpdateUrl = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("SlotUpdateUrl");

        UserManager.Instance.ImageUpdateRecommendedUrl = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("ImageUpdateRecommendedUrl");
        UserManager.Instance.ImageUpdateRequiredUrl = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("ImageUpdateRequiredUrl");
        UserManager.Instance.UpdateRecommendedText = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UpdateRecommendedText");
        UserManager.Instance.UpdateRequiredText = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UpdateRequiredText");


        // The stored key names differ from the field names: "SpinRandMin", "SpinRandMax",
        // "ChanceScatterInBonus", "ShowReal". Min and max both default to 5, so the range
        // collapses to one value unless stored values differ.
        UserManager.Instance.SlotSpinRandMin = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SpinRandMin", 5);
        UserManager.Instance.SlotSpinRandMax = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SpinRandMax", 5);
        UserManager.Instance.SlotChanceGetScatterInBonusGame = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("ChanceScatterInBonus", 25);

        UserManager.Instance.ShowRealScene = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("ShowReal", false);

    }
}
