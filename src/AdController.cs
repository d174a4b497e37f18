/*
 * Keeps one banner-ad owner alive across scene loads and offers static calls that request, show
 * and hide a top banner, gated by a saved flag. The first ShowBanner call requests the banner, and
 * later calls show the existing view. DisableAds stores the flag and hides the banner.
 */
using UnityEngine;

public class AdController : MonoBehaviour {

    public static AdController instance;
    public GoogleMobileAds.Api.BannerView bannerView;
    public bool adLoaded;

    void Awake() {
        DontDestroyOnLoad(this);

        // DontDestroyOnLoad keeps this object through scene loads, so a copy arriving with a later
        // scene finds two and destroys itself, leaving the first as instance.
        if (FindObjectsOfType(GetType()).Length > 1) {
            Destroy(gameObject);
        } else {
            instance = this;
        }
    }

    public void RequestBanner() {
        string id = "YOUR_AD_UNIT_ID";

        bannerView = new GoogleMobileAds.Api.BannerView(id, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Top);

        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder()
            .AddTestDevice("SIMULATOR")
            .AddTestDevice("YOUR_TEST_DEVICE_ID")
            .Build();

        bannerView.LoadAd(request);
        adLoaded = true;
    }

    public static void HideBanner() {
        if (instance != null && instance.bannerView != null) {
            instance.bannerView.Hide();
        }
    }

    public static void ShowBanner() {
        if (AdsDisabled())
            return;

        if (instance != null) {
            if (!instance.adLoaded) {
                instance.RequestBanner();
            } else {
                instance.bannerView.Show();
            }
        }
    }

    public static void DisableAds() {
        PlayerPrefs.SetInt("adsDisabled", 1);
        HideBanner();
    }

    /// <summary>
    /// Only the key's presence is checked, so any stored value counts as disabled.
    /// </summary>
    public static bool AdsDisabled() {
        return PlayerPrefs.HasKey("adsDisabled");
    }
}
