/*
 * Drives banner, interstitial and rewarded ads through the ad SDK and decides when to show a
 * rating prompt. Start registers the SDK, shows a bottom banner when ScoreManagerScript.canShowAds
 * is set and fetches a rewarded ad. OnEnable and OnDisable hook the rewarded-completion event, and
 * OnAdCompleted grants whatever PlayRewarded last asked for. ShowAds throttles interstitials and
 * counts its calls in PlayerPrefs so the rate prompt appears once.
 */
using UnityEngine;

public class AdsManagerScript : MonoBehaviour {

	public ScoreManagerScript scoreManager;
	public StarsScript starsScript;
	public GameObject askRate;
	private float nextAds;
	private int count;
	private int timeBetweenAds = 30;
	/// <summary>
	/// Set by PlayRewarded and read by OnAdCompleted; only "continue" and "stars" grant anything.
	/// </summary>
	private string nextReward;
	/// <summary>
	/// Persisted under "rateAds" and stops growing once the rate prompt has been shown.
	/// </summary>
	private int countAdsForRate;
	private bool askRateOnce;

	void Start(){
		AdinCube.SetIOSAppKey ("YOUR_IOS_APP_KEY");
		AdinCube.SetAndroidAppKey ("YOUR_ANDROID_APP_KEY");
		AdinCube.Interstitial.Init();

		if (ScoreManagerScript.canShowAds) {
			AdinCube.Banner.Show (AdinCube.Banner.Size.W320H50, AdinCube.Banner.Position.BOTTOM);
		}

		if (PlayerPrefs.GetInt ("askRateOnce", 0) == 1) {
			askRateOnce = true;
		}
		// The first interstitial cannot play before 30 seconds of real time.
		nextAds = Time.realtimeSinceStartup + 30;

		countAdsForRate = PlayerPrefs.GetInt ("rateAds", 0);

		AdinCube.Rewarded.Fetch ();
	}


	private void OnEnable() {
		AdinCubeRewardedEventManager.OnAdCompleted += OnAdCompleted;
	}

	private void OnDisable() {
		AdinCubeRewardedEventManager.OnAdCompleted -= OnAdCompleted;
	}

	public void HideBanner(){
		AdinCube.Banner.Hide ();
	}

	private void OnAdCompleted()
	{
		if (nextReward == "continue") {
			scoreManager.RewardPlayer (true);
		}
		if (nextReward == "stars") {
			starsScript.MyStars += 25;
		}


		// Fetches the next rewarded ad so a later PlayRewarded can find one ready.
		AdinCube.Rewarded.Fetch ();
	}

	public void PlayRewarded(string next){

		nextReward = next;
		if (AdinCube.Rewarded.IsReady ()) {
			AdinCube.Rewarded.Show ();

		} else {
			
		}

	}

	public void HideRate(){
		askRate.SetActive (false);
		if (ScoreManagerScript.canShowAds) {
			AdinCube.Banner.Show (AdinCube.Banner.Size.W320H50, AdinCube.Banner.Position.BOTTOM);
		}
	}

	public void Rate(){
		Application.OpenURL ("market://details?id=com.zenvatragames.reversebasket");
	}


	public void ShowAds(){
		if (!ScoreManagerScript.canShowAds) {
			return;
		}

		if (!askRateOnce) {
			countAdsForRate++;
			PlayerPrefs.SetInt ("rateAds", countAdsForRate);
		}

		count++;
		if (AdinCube.Interstitial.IsReady ()) {
			// Shows on an expired cooldown or on the third counted call; with calls at 10s, 15s
			// and 20s and the cooldown until 30s, the third call shows because count reaches 3.
			if (nextAds < Time.realtimeSinceStartup || count >= 3) {
				AdinCube.Interstitial.Show();
				count = 0;
				nextAds = Time.realtimeSinceStartup + timeBetweenAds;
			} else {

				// The rate prompt is only considered on calls that show no interstitial, and it
				// hides the banner until HideRate restores it.
				if (countAdsForRate >= 15 && !askRateOnce) {
					PlayerPrefs.SetInt ("askRateOnce", 1);
					askRateOnce = true;
					askRate.SetActive (true);
					HideBanner ();
				}
			}
		} else {
			if (countAdsForRate >= 15 && !askRateOnce) {
				PlayerPrefs.SetInt ("askRateOnce", 1);
				askRateOnce = true;
				askRate.SetActive (true);
				HideBanner ();
			}

		}

	}





}
