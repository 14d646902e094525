using UnityEngine;

public class CAdsSystem : MonoBehaviour
{
    public void ShowBanners()
    {
        ZalsaNia.Ads.Instance.Banner.Show();
    }

    public void Shutdown()
    {
        ZalsaNia.Ads.Instance.Banner.Hide();
    }

    public void ShowInterstitial()
    {
        ZalsaNia.Ads.Instance.Interstitial.Show();
    }

    public void ShowVideo()
    {
        ZalsaNia.Ads.Instance.Interstitial.Show();
    }
#if UNITY_EDITOR || UNITY_ANDROID
    private void Update()
    {
        if(ZalsaNia.Ads.Instance.NeedShowInterstition)
        {
            if (ZalsaNia.Ads.Instance.Interstitial.IsReady())
            {
                ZalsaNia.Ads.Instance.NeedShowInterstition = false;
                ZalsaNia.Ads.Instance.Interstitial.Show();
            }
            
        }

    }
#endif

}
