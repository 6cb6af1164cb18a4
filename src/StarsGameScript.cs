/*
 * Runs a countdown to a free gift. The target time is kept in PlayerPrefs as a DateTime binary
 * string, and LastVisit compares it with UnbiasedTime's current time. If time remains, it shows
 * the remaining time and rechecks every second; otherwise it enables the gift button. ResetTimer
 * schedules the next gift 20 minutes ahead the first time and six hours ahead afterwards, while
 * the very first launch waits 90 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StarsGameScript : MonoBehaviour {
    private DateTime timeReward;

    private int valueReward;

    public Text timerGift;
    public Image imageGiftGrey;
    public Image imageGiftYellow;
    public Button buttonGift;

    public Color[] colors;
    // Use this for initialization
    void Awake() {
        // On first launch only, schedules the first gift 90 seconds away, before Start's LastVisit
        // reads it.
        if (PlayerPrefs.GetInt("firstTime", 0) == 0) {
            PlayerPrefs.SetInt("firstTime", 1);
            NewTimer();
        }
        imageGiftGrey.enabled = true;
        imageGiftYellow.enabled = false;
        buttonGift.enabled =  false;
    }

    void Start() {
        LastVisit();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume, reloads the stored target; a missing key counts as due now.
        if (!pauseStatus)
        {
            timeReward = ReadTimestamp("timeReward", UnbiasedTime.Instance.Now());
        }
    }

    public void ResetTimer() {
        
        imageGiftGrey.enabled = true;
        imageGiftYellow.enabled = false;
        buttonGift.enabled =  false;
        // Deleting the key first makes ReadTimestamp return its default, so the new offset is
        // always used.
        PlayerPrefs.DeleteKey("timeReward");
        if (PlayerPrefs.GetInt("secondStars", 0) == 0) {
            PlayerPrefs.SetInt("secondStars", 1);
            timeReward = ReadTimestamp("timeReward", UnbiasedTime.Instance.Now().AddMinutes(20));
        } else {
            timeReward = ReadTimestamp("timeReward", UnbiasedTime.Instance.Now().AddHours(6));
        }

        WriteTimestamp("timeReward", timeReward);
    }

    void OnApplicationQuit()
    {
        
    }

    public void StopInvokeTimer() {
        CancelInvoke("LastVisit");
    }

    void NewTimer() {
        PlayerPrefs.DeleteKey("timeReward");

        timeReward = ReadTimestamp("timeReward", UnbiasedTime.Instance.Now().AddSeconds(90));
        WriteTimestamp("timeReward", timeReward);
    }

    public void LastVisit()
    {
        
        timeReward = ReadTimestamp("timeReward", UnbiasedTime.Instance.Now());
        // The span is negative while the target is still ahead; for example, 90 s left gives
        // -00:01:30.
        TimeSpan unbiasedRemaining = UnbiasedTime.Instance.Now() - timeReward;

        if (unbiasedRemaining.TotalSeconds < 0)
        {
            FormatToTime(unbiasedRemaining);
            
        } else {
            timerGift.text = "";
            imageGiftGrey.enabled = false;
            imageGiftYellow.enabled = true;
            buttonGift.enabled =  true;
            
        }
    }

    private DateTime ReadTimestamp(string key, DateTime defaultValue)
    {
        long persisted = Convert.ToInt64(PlayerPrefs.GetString(key, "0"));

        // A missing key reads as "0" and yields defaultValue.
        if (persisted == 0)
            return defaultValue;

        return DateTime.FromBinary(persisted);
    }

    private void WriteTimestamp(string key, DateTime time)
    {
        PlayerPrefs.SetString(key, time.ToBinary().ToString());
    }

    private void FormatToTime(TimeSpan unbiasedRemaining)
    {
        
        // The components are negated because the span is negative. Hours holds only the hour part,
        // which covers the waits of up to six hours set here.
        double hours = unbiasedRemaining.Hours * -1;
        double minutes = unbiasedRemaining.Minutes * -1;
        double seconds = unbiasedRemaining.Seconds * -1;
        timerGift.text = "";
        
        if (hours < 10) {
            timerGift.text += "0" + hours + ":";
        } else {
            timerGift.text += hours + ":";
        }
        
        if (minutes < 10) {
            timerGift.text += "0" + minutes + ":";
        } else {
            timerGift.text += minutes + ":";
        }
        
        if (seconds < 10) {
            timerGift.text += "0" + seconds;
        } else {
            timerGift.text += seconds;
        }

        // Schedules the next check in one second; StopInvokeTimer cancels this loop.
        Invoke("LastVisit", 1);
    }
}
