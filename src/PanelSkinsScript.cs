/*
 * Drives the skin selection panel, where each button index equals a mission index in
 * MissionsScript.missionsFinish. Selecting an unlocked index highlights it, tells every
 * BallSkinScript to switch from the previous skin and saves the pick under "lastPick". Selecting a
 * locked index opens an info popup instead: indices 1–7 are bought for 100 stars, 8–27 show
 * threshold progress from MissionsScript, and the rest show a retention day. RefreshAvailable dims
 * locked buttons and shows unlocked ones at full colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSkinsScript : MonoBehaviour
{

    public GameObject allGO;
    public RectTransform selectRect;
    public RectTransform[] allBalls;
    public BallSkinScript[] allBallsSkin;
    public MissionsScript missionsScript;
    public Image[] allSkinImage;
    public GameObject[] allInfo;
    public Image notifImage;
    public GameObject panelMissions;
    public Animator animPop;
    public Image[] allBallons;
    public string[] allText;
    public Text explain;
    public Text valueProgress;
    public Slider sliderPop;
    public GameObject[] mystereGO;
    public int lastSelected = 0;
    public StarsScript starsScript;

    void Awake()
    {
        // Built from the child named "ballon" of each button, so allSkinImage keeps the order of
        // allBalls, and a button without that child throws here.
        allSkinImage = new Image[allBalls.Length];
        for (int i = 0; i < allBalls.Length; i++)
        {
            allSkinImage[i] = allBalls[i].transform.Find("ballon").GetComponent<Image>();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Selecting the saved index restores the chosen skins at startup; MissionsScript always
        // unlocks index 0 in Awake, so the default value does not open a popup.
        SelectSkins(PlayerPrefs.GetInt("lastPick",0));
        RefreshAvailable();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void HidePopMissions()
    {
        panelMissions.SetActive(false);
    }

    void HideBallonPopUp()
    {
        for (int i = 0; i < allBallons.Length; i++)
        {
            allBallons[i].enabled = false;
        }
    }

    void BuySkins(int skins)
    {
        // With fewer than 100 stars nothing is bought, and PopPanel only shows the balloon for
        // that index.
        if (starsScript.MyStars >= 100)
        {
            starsScript.MyStars -= 100;
            PlayerPrefs.SetInt("missions_" + skins, 1);
            missionsScript.missionsFinish[skins] = true;
            missionsScript.RefreshSlider();
            RefreshAvailable();
            // This call takes the selection path instead of reopening PopPanel, because
            // missionsFinish[skins] is already true.
            SelectSkins(skins);
        }
    }

    void PopPanel(int value)
    {
        int goal = 0;
        int progress = 0;
        string textToPrint = string.Empty;

        if (value >= 8)
        {
            panelMissions.SetActive(true);
            // Starting at normalized time 0 replays the pop animation even when it is already
            // showing.
            animPop.Play("popMissions", 0, 0.0f);
        }

        if (value >= 1 && value <= 7)
        {
            print("gold");
            BuySkins(value);
        }

        else if (value >= 8 && value <= 15)
        {
            print("score");
            // Score missions use the saved best score as progress; for example, value 10 compares
            // bestScore with valueScore[2].
            goal = missionsScript.valueScore[value - 8];
            progress = PlayerPrefs.GetInt("bestScore",0);
            textToPrint = allText[0];
        }

        else if (value >= 16 && value <= 19)
        {
            print("perfect");
            goal = missionsScript.valuePerfect[value - 16];
            progress = missionsScript.perfect;
            textToPrint = allText[1];
        }

        else if (value >= 20 && value <= 23)
        {
            print("max perfect");
            goal = missionsScript.valueMaxPerfect[value - 20];
            progress = missionsScript.maxPerfect;
            textToPrint = allText[2];
        }

        else if (value >= 24 && value <= 27)
        {
            print("launch game");
            goal = missionsScript.valueLaunch[value - 24];
            progress = missionsScript.launchGame;
            textToPrint = allText[3];
        }
            
        else
        {
            // Reached for index 0 and for every index above 27; for example, value 30 shows "Day
            // 3".
            print("retention");
            sliderPop.gameObject.SetActive(false);
            explain.text = allText[4];
            valueProgress.text = "Day " + (value - 27);
        } 

        if (value >= 8 && value <= 27)
        {
            explain.text = textToPrint + " " + goal;
            valueProgress.text = progress + " / " + goal;

            if(!sliderPop.gameObject.activeInHierarchy)
            {
                sliderPop.gameObject.SetActive(true);
            }

            sliderPop.maxValue = goal;
            sliderPop.value = progress;
        }

        HideBallonPopUp();
        // value has to be a valid index into allBallons; that balloon is the only one left enabled
        // after HideBallonPopUp.
        allBallons[value].enabled = true;
    }

    public void SelectSkins(int value)
    {
        if (!missionsScript.missionsFinish[value])
        {

            PopPanel(value);        

            return;
        }

        // Captured before lastSelected changes, so each BallSkinScript receives both the old and
        // the new index.
        int lastOne = lastSelected;
        selectRect.position = allBalls[value].position;

        for (int i = 0; i < allBallsSkin.Length; i++)
        {
            allBallsSkin[i].ChangeSkins(lastOne,value);
        }
        lastSelected = value;
        PlayerPrefs.SetInt("lastPick", value);
    }

    void RefreshAvailable()
    {
        for (int i = 0; i < allSkinImage.Length; i++)
        {
            if (missionsScript.missionsFinish[i])
            {
                // Only indices 0–7 have mystery overlays, so mystereGO needs at least 8 entries.
                if (i <= 7)
                {
                    mystereGO[i].SetActive(false);
                }

                allSkinImage[i].color = Color.white;
                allInfo[i].SetActive(false);
            }
            else
            {
                // Locked buttons are dimmed to 30% grey; this method hides allInfo for unlocked
                // buttons but never shows it again.
                allSkinImage[i].color = new Color(0.3f, 0.3f, 0.3f, 1);
            }
        }
    }

    public void ShowAll()
    {
        notifImage.enabled = false;
        RefreshAvailable();
        allGO.SetActive(true);
    }

    public void Hide()
    {
        
        allGO.SetActive(false);
    }
}
