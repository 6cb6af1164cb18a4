/*
 * Runs a seven-step daily reward calendar. The next due time is stored in PlayerPrefs under
 * "timeCalendar" as DateTime.ToBinary text, and LastVisit checks it at start and whenever the app
 * resumes. Once the unbiased current time passes that time, RewardsCalendar grants the first
 * unclaimed day (flags "day1" to "day7") and schedules the next due time at the coming local
 * midnight. After day 7 it only hides the panel.
 */
using UnityEngine;

public class CalendarScript : MonoBehaviour {

	public GameObject calendarGO;
	public GameObject[] yellowBackground;
	public MissionsScript missionsScript;
	public StarsScript starsScript;

	private System.DateTime timeReward;

	void Awake(){
		// On the very first launch, the first reward is due 90 seconds later.
		if (PlayerPrefs.GetInt ("firstTimeCalendar", 0) == 0) {
			PlayerPrefs.SetInt ("firstTimeCalendar", 1);
			FirstTimer ();
		} 
	}


	void Start(){
		
		LastVisit ();

	}

	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			LastVisit ();
		} else {
		}
	}

	void OnApplicationQuit()
	{
	}

	private void FirstTimer(){
		// Deleting the key first makes ReadTimestamp return its default, which then gets stored.
		PlayerPrefs.DeleteKey ("timeCalendar");
		timeReward = ReadTimestamp("timeCalendar", UnbiasedTime.Instance.Now().AddSeconds(90f));
		WriteTimestamp("timeCalendar", timeReward);
	}

	private void NextTimer(){
		PlayerPrefs.DeleteKey ("timeCalendar");
		// At 14:20:15 this gives 9 h, 39 min and 45 s, which adds up to the next midnight.
		int hours = 24 - System.DateTime.Now.Hour - 1;
		int minutes = 60 - System.DateTime.Now.Minute - 1;
		int seconds = 60 - System.DateTime.Now.Second;
		timeReward = ReadTimestamp("timeCalendar", UnbiasedTime.Instance.Now().AddHours(hours).AddMinutes(minutes).AddSeconds(seconds));
		WriteTimestamp("timeCalendar", timeReward);
	}

	public void LastVisit(){
		timeReward = ReadTimestamp("timeCalendar", UnbiasedTime.Instance.Now());
		System.TimeSpan unbiasedRemaining = UnbiasedTime.Instance.Now() - timeReward;

		print ("unbiasedRemaining.TotalSeconds " + unbiasedRemaining.TotalSeconds);
		// A due time still in the future gives a negative span, and nothing happens.
		if (unbiasedRemaining.TotalSeconds > 0) {
			RewardsCalendar ();
		}
	}

	private void HideAllYellow(){
		for (int i = 0; i < yellowBackground.Length; i++) {
			yellowBackground [i].SetActive (false);
		}
	}

	private void RewardsCalendar(){
		calendarGO.SetActive (true);
		HideAllYellow ();
		if (PlayerPrefs.GetInt ("day1", 0) == 0) {
			missionsScript.RetentionReward (28);
			yellowBackground [0].SetActive (true);
			PlayerPrefs.SetInt ("day1", 1);
			print ("rewards 1");
		} else if (PlayerPrefs.GetInt ("day2", 0) == 0) {
			missionsScript.RetentionReward (29);
			yellowBackground [1].SetActive (true);
			PlayerPrefs.SetInt ("day2", 1);
			print ("rewards 2");
		} else if (PlayerPrefs.GetInt ("day3", 0) == 0) {
			missionsScript.RetentionReward (30);
			yellowBackground [2].SetActive (true);
			PlayerPrefs.SetInt ("day3", 1);
			print ("rewards 3");
		} else if (PlayerPrefs.GetInt ("day4", 0) == 0) {
			missionsScript.RetentionReward (31);
			yellowBackground [3].SetActive (true);
			PlayerPrefs.SetInt ("day4", 1);
			print ("rewards 4");
		} else if (PlayerPrefs.GetInt ("day5", 0) == 0) {
			missionsScript.RetentionReward (32);
			yellowBackground [4].SetActive (true);
			PlayerPrefs.SetInt ("day5", 1);
			print ("rewards 5");
		} else if (PlayerPrefs.GetInt ("day6", 0) == 0) {
			missionsScript.RetentionReward (33);
			yellowBackground [5].SetActive (true);
			PlayerPrefs.SetInt ("day6", 1);
			print ("rewards 6");
		} else if (PlayerPrefs.GetInt ("day7", 0) == 0) {
			missionsScript.RetentionReward (34);
			yellowBackground [6].SetActive (true);
			PlayerPrefs.SetInt ("day7", 1);
			starsScript.MyStars += 300;
			print ("rewards 7");

		} else {
			calendarGO.SetActive (false);	
		}
		// Reschedules even when every day has been claimed.
		NextTimer ();
	}

	public void CloseCalendar(){
		calendarGO.SetActive (false);
	}

	private System.DateTime ReadTimestamp(string key, System.DateTime defaultValue)
	{   
		long persisted = System.Convert.ToInt64(PlayerPrefs.GetString (key,"0"));
		// A missing key reads as "0" and yields the default value.
		if (persisted == 0) return defaultValue;
		return System.DateTime.FromBinary(persisted);
	}

	private void WriteTimestamp(string key, System.DateTime time)
	{
		PlayerPrefs.SetString(key, time.ToBinary().ToString());
	}
}
