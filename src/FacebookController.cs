/*
 * Starts the Facebook SDK only while ads are enabled, shows the remove-ads button once it is
 * ready, and stops game time while the SDK hides the game. A share that returns a post id disables
 * ads through AdController and hides the button. Cancelled shares, failed shares, and shares
 * without a post id leave ads on.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FacebookController : MonoBehaviour {

    public Button removeAdsButton;

    bool adsDisabled = true;

    void Start() {
        adsDisabled = AdController.AdsDisabled();

        // If the SDK is already initialized, Init is skipped and the app is activated directly. If
        // ads are disabled, neither branch runs.
        if (!adsDisabled && !FB.IsInitialized) {
            FB.Init(InitCallback, OnHideUnity);
        } else if (!adsDisabled) {
            FB.ActivateApp();
            removeAdsButton.gameObject.SetActive(true);
        }
    }

    private void InitCallback() {
        if (FB.IsInitialized) {
            FB.ActivateApp();
            removeAdsButton.gameObject.SetActive(true);
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// A timeScale of 0 freezes time-scaled updates while the Facebook UI covers the game.
    /// </summary>
    private void OnHideUnity(bool isGameShown) {
        if (!isGameShown) {
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
    }

    public void Share() {
        string description = "An exciting new puzzle game that bribes it's users with ad removal for Facebook shares!";

        FB.ShareLink(
            new System.Uri("http://studio.example/putthole"),
            "Putthole",
            description,
            null,
            ShareCallback
        );
    }

    private void ShareCallback(IShareResult result) {
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) {
            Debug.Log("ShareLink Error: " + result.Error);
        } else if (!string.IsNullOrEmpty(result.PostId)) {
            Debug.Log(result.PostId);
            DisableAds();
        } else {
            Debug.Log("ShareLink success!");
        }
    }

    private void DisableAds() {
        AdController.DisableAds();
        removeAdsButton.gameObject.SetActive(false);
    }
}
