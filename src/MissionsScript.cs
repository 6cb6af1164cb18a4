/*
 * Tracks 35 unlockable missions as flags saved in PlayerPrefs under "missions_" plus the index,
 * and awards each one once when a counter reaches its threshold. Index ranges are fixed: 8–15
 * compare a score with valueScore, 16–19 the perfect count with valuePerfect, 20–23 the largest
 * value given to CountMaxPerfect with valueMaxPerfect, and 24–27 the stored launch count with
 * valueLaunch. Gameplay code feeds counters through CountPerfect and CountMaxPerfect, then calls
 * SetScore, which saves those counters, runs every threshold check and refreshes the progress
 * sliders. Each newly finished mission is saved at once and reported through scoreManager.PopSkin
 * with its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionsScript : MonoBehaviour
{

    /// <summary>
    /// One flag per mission index; Awake replaces whatever the Inspector held with a 35-entry array
    /// loaded from PlayerPrefs.
    /// </summary>
    public bool[] missionsFinish;
    /// <summary>
    /// Thresholds are read by fixed position, so valueScore needs at least 8 entries and
    /// valuePerfect, valueMaxPerfect and valueLaunch at least 4 each, or the checks throw
    /// IndexOutOfRangeException.
    /// </summary>
    public int[] valueScore;
    public int[] valuePerfect;
    public int[] valueMaxPerfect;
    public int[] valueLaunch;
    public ScoreManagerScript scoreManager;
    public Slider[] sliders;
    public Text[] textSlider;
    public int perfect;
    public int maxPerfect;
    public int launchGame;

    void Awake()
    { 
        missionsFinish = new bool[35];
        // Mission 0 is written as finished on every Awake, so index 0 is always unlocked before
        // the load loop runs.
        PlayerPrefs.SetInt("missions_" +0,1);

        for (int i = 0; i < missionsFinish.Length; i++)
        {
            missionsFinish[i] = false;

            if(PlayerPrefs.GetInt("missions_" + i, 0) == 1)
            {
                missionsFinish[i] = true;
            }
        }

        // perfect and maxPerfect are restored here and written back to PlayerPrefs only in
        // SetScore.
        perfect = PlayerPrefs.GetInt("perfect",0);
        maxPerfect = PlayerPrefs.GetInt("maxPerfectMissions",0);
        launchGame = PlayerPrefs.GetInt("countLaunch",0);
        // RefreshSlider counts missionsFinish, so it has to run after the load loop.
        RefreshSlider();
    }

	// Use this for initialization
	void Start ()
    {
        
	}

    public void CountPerfect()
    {
        // Kept in memory only; SetScore persists it and CheckPerfect compares it with
        // valuePerfect.
        perfect++;
    }

    public void CountMaxPerfect(int value)
    {
        // Keeps the largest value seen; for example, calls with 5, 3 and 7 leave maxPerfect at 7.
        if(value > maxPerfect)
        {
            maxPerfect = value;
        }
    }


    /// <summary>
    /// Runs after the score checks in SetScore; the slider refresh comes last so it counts missions
    /// finished by any of the three checks.
    /// </summary>
    void CheckAllMissions()
    {
        CheckPerfect();
        CheckMaxPerfect();
        CheckLaunch();
        RefreshSlider();
    }

    public void RefreshSlider()
    {
        // Counts finished flags and shows the same total on both slider and label pairs; for
        // example, with indices 0, 8 and 9 finished, both labels read "3 / 35". The sliders'
        // maxValue is not set here.
        int curValue = 0;

        for (int i = 0; i < missionsFinish.Length; i++)
        {
            if(missionsFinish[i])
            {
                curValue++;
            }
        }

        sliders[0].value = curValue;
        sliders[1].value = curValue;
        textSlider[0].text = curValue + " / " + missionsFinish.Length;
        textSlider[1].text = curValue + " / " + missionsFinish.Length;
    }

    /// <summary>
    /// Marks any index as finished directly, with no threshold and no PopSkin call; value has to be
    /// in 0–34.
    /// </summary>
    public void RetentionReward(int value)
    {
        PlayerPrefs.SetInt("missions_" + value, 1);
        missionsFinish[value] = true;
        RefreshSlider();
    }

    void CheckLaunch()
    {
        // Read again from PlayerPrefs instead of using the copy loaded in Awake, so launches
        // counted elsewhere after startup are seen.
        launchGame = PlayerPrefs.GetInt("countLaunch", 0);

        // The !missionsFinish test makes each award fire only once; a finished mission is skipped
        // even when the counter is far past its threshold.
        if (launchGame >= valueLaunch[0] && !missionsFinish[24])
        {
            missionsFinish[24] = true;
            PlayerPrefs.SetInt("missions_" + 24, 1);
            scoreManager.PopSkin(24);
        }

        if (launchGame >= valueLaunch[1] && !missionsFinish[25])
        {
            missionsFinish[25] = true;
            PlayerPrefs.SetInt("missions_" + 25, 1);
            scoreManager.PopSkin(25);
        }

        if (launchGame >= valueLaunch[2] && !missionsFinish[26])
        {
            missionsFinish[26] = true;
            PlayerPrefs.SetInt("missions_" + 26, 1);
            scoreManager.PopSkin(26);
        }

        if (launchGame >= valueLaunch[3] && !missionsFinish[27])
        {
            missionsFinish[27] = true;
            PlayerPrefs.SetInt("missions_" + 27, 1);
            scoreManager.PopSkin(27);
        }
    }

    void CheckPerfect()
    {
        // Thresholds are checked independently, so one call can finish several missions; perfect
        // 12 with valuePerfect {5,10,20,50} finishes 16 and then 17.
        if (perfect >= valuePerfect[0] && !missionsFinish[16])
        {
            missionsFinish[16] = true;
            PlayerPrefs.SetInt("missions_" + 16, 1);
            scoreManager.PopSkin(16);
        }

        if (perfect >= valuePerfect[1] && !missionsFinish[17])
        {
            missionsFinish[17] = true;
            PlayerPrefs.SetInt("missions_" + 17, 1);
            scoreManager.PopSkin(17);
        }

        if (perfect >= valuePerfect[2] && !missionsFinish[18])
        {
            missionsFinish[18] = true;
            PlayerPrefs.SetInt("missions_" + 18, 1);
            scoreManager.PopSkin(18);
        }

        if (perfect >= valuePerfect[3] && !missionsFinish[19])
        {
            missionsFinish[19] = true;
            PlayerPrefs.SetInt("missions_" + 19, 1);
            scoreManager.PopSkin(19);
        }
    }

    void CheckMaxPerfect()
    {
        if (maxPerfect >= valueMaxPerfect[0] && !missionsFinish[20])
        {
            missionsFinish[20] = true;
            PlayerPrefs.SetInt("missions_" + 20, 1);
            scoreManager.PopSkin(20);
        }

        if (maxPerfect >= valueMaxPerfect[1] && !missionsFinish[21])
        {
            missionsFinish[21] = true;
            PlayerPrefs.SetInt("missions_" + 21, 1);
            scoreManager.PopSkin(21);
        }

        if (maxPerfect >= valueMaxPerfect[2] && !missionsFinish[22])
        {
            missionsFinish[22] = true;
            PlayerPrefs.SetInt("missions_" + 22, 1);
            scoreManager.PopSkin(22);
        }

        if (maxPerfect >= valueMaxPerfect[3] && !missionsFinish[23])
        {
            missionsFinish[23] = true;
            PlayerPrefs.SetInt("missions_" + 23, 1);
            scoreManager.PopSkin(23);
        }
    }

    public void SetScore(int value)
    {
        // Counters are saved before any check, so the stored values match what the checks below
        // and CheckAllMissions see.
        PlayerPrefs.SetInt("perfect", perfect);
        PlayerPrefs.SetInt("maxPerfectMissions", maxPerfect);

        // value is the score passed in by the caller; only this method compares it, and it is not
        // stored here.
        if (value >= valueScore[0]  && !missionsFinish[8])
        {
            missionsFinish[8] = true;
            PlayerPrefs.SetInt("missions_" + 8, 1);
            scoreManager.PopSkin(8);
        }

        if (value >= valueScore[1] && !missionsFinish[9])
        {
            missionsFinish[9] = true;
            PlayerPrefs.SetInt("missions_" + 9, 1);
            scoreManager.PopSkin(9);
        }

        if (value >= valueScore[2] && !missionsFinish[10])
        {
            missionsFinish[10] = true;
            PlayerPrefs.SetInt("missions_" + 10, 1);
            scoreManager.PopSkin(10);
        }

        if (value >= valueScore[3] && !missionsFinish[11])
        {
            missionsFinish[11] = true;
            PlayerPrefs.SetInt("missions_" + 11, 1);
            scoreManager.PopSkin(11);
        }

        if (value >= valueScore[4] && !missionsFinish[12])
        {
            missionsFinish[12] = true;
            PlayerPrefs.SetInt("missions_" + 12, 1);
            scoreManager.PopSkin(12);
        }

        if (value >= valueScore[5] && !missionsFinish[13])
        {
            missionsFinish[13] = true;
            PlayerPrefs.SetInt("missions_" + 13, 1);
            scoreManager.PopSkin(13);
        }

        if (value >= valueScore[6] && !missionsFinish[14])
        {
            missionsFinish[14] = true;
            PlayerPrefs.SetInt("missions_" + 14, 1);
            scoreManager.PopSkin(14);
        }

        if (value >= valueScore[7] && !missionsFinish[15])
        {
            missionsFinish[15] = true;
            PlayerPrefs.SetInt("missions_" + 15, 1);
            scoreManager.PopSkin(15);
        }

        // The perfect, max perfect and launch checks and the slider refresh run on every score
        // submission.
        CheckAllMissions();
    }
}
