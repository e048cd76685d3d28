/*
 * Manages interstitial ads from one object that persists across scenes. Start keeps the first
 * instance, initializes the ads SDK and requests an ad. RequestInterstitial replaces any previous
 * ad, attaches the handlers and loads with a non-personalized flag taken from Settings. ShowAd
 * shows a loaded ad or requests a new one. Closing an ad, leaving the app or failing to load
 * reports to Game.instance.RewardAdCallback, and a failed load waits for network reachability
 * before requesting again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class Ads : MonoBehaviour 
{
	public static Ads instance;
	private InterstitialAd interstitial;

	private string appIDiOS = "YOUR_IOS_APP_ID";
	private string appIDAndroid = "YOUR_ANDROID_APP_ID";

	private string adIDiOSLive = "YOUR_IOS_AD_UNIT_ID";
	private string adIDAndroidLive = "YOUR_ANDROID_AD_UNIT_ID";

	private string adIDAndroidTest = "YOUR_ANDROID_TEST_AD_UNIT_ID";

    public bool adOpen { get; private set; }

	private void Start () {
		// A later copy destroys its whole GameObject and returns before initializing, so only the
		// first instance requests ads.
		if(instance != null) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		instance = this;
        adOpen = false;
        Debug.Log("Ad object created. " + instance);
		MobileAds.Initialize(appIDAndroid);

        RequestInterstitial();
	}

	public void RequestInterstitial() {
		Debug.Log("Request interstitial.");
        if (Settings.GetUnlocked())
        {
            return;
        }

		// Debug builds load the test ad unit.
		string adID = Debug.isDebugBuild ? adIDAndroidTest : adIDAndroidLive;
		// The previous ad is destroyed first, and the handlers below are attached only to the new
		// ad.
		if (interstitial != null) interstitial.Destroy();
		interstitial = new InterstitialAd(adID);
        adOpen = false;
        
        interstitial.OnAdLoaded += OnAdLoaded;
        interstitial.OnAdFailedToLoad += OnAdFailedToLoad;
        interstitial.OnAdOpening += OnAdOpening;
        interstitial.OnAdClosed += OnAdClosed;
        interstitial.OnAdLeavingApplication += OnAdLeavingApplication;

        // Any setting other than NPA_ALLOW sends npa "1", which requests non-personalized ads.
        string npa = Settings.GetNPA() == Settings.NPA_ALLOW ? "0" : "1";
        
        AdRequest request = new AdRequest.Builder()
            .AddExtra("npa", npa)
            .Build();

        interstitial.LoadAd(request);
        Debug.Log("Loading live ad request. NPA settings " + npa);
    }

	public void ShowAd() {
        if (Settings.GetUnlocked())
        {
            Debug.Log("Skipping ad. Purchased and not debug.");
            return;
        }

        // An ad that has not loaded is not shown; a new request starts, and no callback is made
        // this time.
        if (!interstitial.IsLoaded()) {
			RequestInterstitial();
			return;
		}

        Debug.Log("Try to show ad. Loaded: " + interstitial.IsLoaded());

		interstitial.Show();
    }

	public void OnAdLoaded(object sender, System.EventArgs args) {
		print("HandleAdLoaded event received");
	}

	public void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Game.instance.RewardAdCallback();
		print("HandleFailedToReceiveAd event received with message: " + args.Message);
		// Stopping coroutines first keeps a single wait loop running after repeated failures.
		StopAllCoroutines();
		StartCoroutine(WaitForNetworkConnection());
	}

	public void OnAdOpening(object sender, System.EventArgs args) {
        adOpen = true;
        print("Ad opened.");
	}

	public void OnAdClosed(object sender, System.EventArgs args) {
        adOpen = false;
        print("HandleAdClosed event received");
		// The next ad is requested as soon as one closes, so it can be ready for the following
		// ShowAd.
		RequestInterstitial();
		Game.instance.RewardAdCallback();

	}

	public void OnAdLeavingApplication(object sender, System.EventArgs args) {
		print("HandleAdLeavingApplication event received");
		Game.instance.RewardAdCallback();
	}

	public void OnAdStarted(object sender, System.EventArgs args) {
		print("HandleRewardBasedVideoStarted event received");
	}

	public void OnAdRewarded(object sender, Reward args) {
		string type = args.Type;
		double amount = args.Amount;
		print(
			"HandleRewardBasedVideoRewarded event received for "
			+ amount.ToString() + " " + type);
		Game.instance.RewardAdCallback();
	}

	/// <summary>
	/// Polls every five seconds while unreachable; if the network is already reachable, the request
	/// is made on the first step.
	/// </summary>
	private IEnumerator WaitForNetworkConnection() {
		while (Application.internetReachability == NetworkReachability.NotReachable) {
			yield return new WaitForSeconds(5);
		}
		RequestInterstitial();
	}
}
