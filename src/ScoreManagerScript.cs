/*
 * Tracks a round's score and its run of consecutive perfect shots, runs the end-of-round screen,
 * and stores best score, longest perfect streak and launch count in PlayerPrefs. Score is called
 * for each shot. While canReceiveScore is set, it plays a sound, adds points or stars, and updates
 * the fire effects and the streak counter countSerie. CallEnd closes the round once, saves
 * records, and then either offers a rewarded continue with a shrinking countdown circle or shows
 * retry. RewardPlayer resumes play after a rewarded ad, and Reset starts a fresh round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManagerScript : MonoBehaviour {

    /// <summary>
    /// Set once a perfect streak reaches ten shots; cleared by any non-perfect shot, by Reset and
    /// by a granted reward.
    /// </summary>
    public static bool bigPerfect = false;
    public Text textScore;
    public Animator animCanvas;
    public Animator animCanvasGame;
    public StarsScript starsScript;
    public Animator panelEnd;
    public BallManagerScript ballManager;
    public MissionsScript missionsScript;
    public Text scoreEnd;
    public Text bestScore;
    public GameObject bestGO;
    public Color[] colorBackground;
    public MoveBasketScript moveBasketScript;
    public Animator camAnim;
    public Text bestScoreMenu;
    public TraductionScript trad;
    public Text newRecordText;
    public GameObject[] allFireWorks;
    public Text perfectUI;
    public Text perfectUIYellow;
    public Text valuePerfect;
    public Text valuePerfectBig;
    public Text maxPerfectMenu;
    public Text maxPerfectEnd;
    public Image[] allBalls;
    public GameObject popUpSkin;
    public PanelSkinsScript panelSkins;
    public Image notifImage;
    public GameObject[] goContinue;
    public GameObject goRetry;
    public GameObject noAds;
    public GameObject noAdsCorner;
    public AudioSource soundFilet_a;
    public AudioSource soundFilet_b;
    public AudioSource soundFiletPerfect_a;
    public AudioSource soundFiletPerfect_b;
    public AudioSource soundFiletPerfect_c;
    public Image circleBlue;
    public AdsManagerScript adsManager;

    /// <summary>
    /// False when the "noads" preference is 1, which keeps both no-ads buttons hidden.
    /// </summary>
    public static bool canShowAds;


    private int score;
    private bool canReceiveScore;
    private int maxPerfect;
    private int countLaunch;
    /// <summary>
    /// One more than the current run of consecutive perfect shots: 1 after a non-perfect shot, 2
    /// after one perfect, 3 after two, and so on.
    /// </summary>
    private int countSerie = 1;
    private int lastNewSkin;
    /// <summary>
    /// Set by a granted reward so that a round can be continued only once; cleared by Reset.
    /// </summary>
    private bool rewardedOnce;

    public ParticleSystem[] ParticlesScores;

    void Awake() {
        maxPerfect = PlayerPrefs.GetInt("maxPerfect", 0);
        countLaunch = PlayerPrefs.GetInt("countLaunch", 0);
        canShowAds = true;
        if (PlayerPrefs.GetInt("noads", 0) == 1) {
            canShowAds = false;
        }
        RefreshPerfect();
    }

    /// <summary>
    /// Shows the in-memory maxPerfect, not the stored one, on both the menu and the end screen.
    /// </summary>
    void RefreshPerfect() {
        maxPerfectMenu.text = "MAX. PERFECT : " + maxPerfect;
        maxPerfectEnd.text = "MAX. PERFECT : " + maxPerfect;
    }

    // Use this for initialization
    void Start () {
        canReceiveScore = true;

        bestScoreMenu.text = trad.GetString(0) + " : " + PlayerPrefs.GetInt("bestScore", 0);
        newRecordText.text = trad.GetString(1);
        if (canShowAds) {
            noAdsCorner.SetActive(true);
        }
    }

    public void HideScoreStarsGame() {
        textScore.text = "";
    }

    /// <summary>
    /// Starts a new round: clears the streak and fire state, zeroes the score, reopens scoring and
    /// stops any running continue countdown.
    /// </summary>
    public void Reset() {
        bigPerfect = false;
        moveBasketScript.NormalBasket();
        BallScript.isFire = false;
        countSerie = 1;
        adsManager.ShowAds();
        rewardedOnce = false;
        score = 0;
        textScore.text = "" + score;
        canReceiveScore = true;
        panelEnd.Play("startRetro");
        if (canShowAds) {
            noAdsCorner.SetActive(true);
        }
        bestGO.SetActive(false);
        // Stopping by name matches the string-started ReduceSize, which restarts itself on every
        // tick.
        StopCoroutine("ReduceSize");
    }

    public void CheckInter(bool isTrue) {
    }
    

    public void AskRewarded() {
        adsManager.PlayRewarded("continue");
    }

    /// <summary>
    /// Receives the rewarded-ad result. On success the round resumes with its score kept but the
    /// streak reset; otherwise the continue option is withdrawn and only retry remains.
    /// </summary>
    public void RewardPlayer(bool rewarded) {
        if (rewarded) {
            bigPerfect = false;
            moveBasketScript.NormalBasket();
            rewardedOnce = true;
            BallScript.isFire = false;
            countSerie = 1;
            canReceiveScore = true;
            bestGO.SetActive(false);
            moveBasketScript.ContinueGame();
        } else {
            StopCoroutine("ReduceSize");
            goContinue[0].SetActive(false);
            goContinue[1].SetActive(false);
            goContinue[2].SetActive(false);
            goRetry.SetActive(true);
        }
    }

    public void CallEnd() {
        // This guard makes repeated calls within one round do nothing until Reset or a reward
        // reopens scoring.
        if (!canReceiveScore)
            return;
        moveBasketScript.StopGame();
        canReceiveScore = false;
        panelEnd.Play("popEnd");
        ballManager.StopBalls();
        
        countLaunch++;
        PlayerPrefs.SetInt("countLaunch", countLaunch);
        
        missionsScript.SetScore(score);
        scoreEnd.text = textScore.text;
        // The score is compared with the stored best before overwriting it, so the record
        // fireworks play only for a new record.
        if (score > PlayerPrefs.GetInt("bestScore", 0)) {
            PlayerPrefs.SetInt("bestScore", score);
            StartCoroutine("ShowBestLate");
        }
        // maxPerfect rises during play in Score; it is shown and saved here only when it beats the
        // stored value.
        if (maxPerfect > PlayerPrefs.GetInt("maxPerfect", 0)) {
            RefreshPerfect();
            PlayerPrefs.SetInt("maxPerfect", maxPerfect);
        }

        // A continue is offered only once per round, and only when ballManager.fullStars is false.
        if (!rewardedOnce && ballManager.fullStars == false) {
            goRetry.SetActive(false);
            noAds.SetActive(false);
            goContinue[0].SetActive(true);
            goContinue[1].SetActive(true);
            goContinue[2].SetActive(true);
            // A full circle starts the countdown that ReduceSize drains.
            circleBlue.fillAmount = 1;
            StartCoroutine("ReduceSize");
        } else {
            StopCoroutine("ReduceSize");
            goContinue[0].SetActive(false);
            goContinue[1].SetActive(false);
            goContinue[2].SetActive(false);
            goRetry.SetActive(true);
            if (canShowAds) {
                noAds.SetActive(true);
            }
        }

        bestScore.text = trad.GetString(0) + ": " + PlayerPrefs.GetInt("bestScore", 0);
    }

    /// <summary>
    /// Each pass waits 0.1 s, removes 0.02 of fill, then starts a fresh copy of itself. Starting
    /// from 1, it takes about 48 passes (roughly 4.8 s) to fall below 0.05, at which point the
    /// continue option closes and retry appears.
    /// </summary>
    IEnumerator ReduceSize() {
        yield return new WaitForSeconds(0.1f);
        circleBlue.fillAmount -= 0.02f;
        if (circleBlue.fillAmount < 0.05) {
            goRetry.SetActive(true);
            if (canShowAds) {
                noAds.SetActive(true);
            }    
            goContinue[0].SetActive(false);
            goContinue[1].SetActive(false);
            goContinue[2].SetActive(false);
            StopCoroutine("ReduceSize");
        } else {
            StartCoroutine("ReduceSize");
        }
    }

    /// <summary>
    /// Shows the record banner, then staggers five fireworks over about 0.8 s; allFireWorks needs
    /// at least five entries.
    /// </summary>
    IEnumerator ShowBestLate() {
        bestGO.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        allFireWorks[0].SetActive(true);
        yield return new WaitForSeconds(0.1f);
        allFireWorks[1].SetActive(true);
        yield return new WaitForSeconds(0.2f);
        allFireWorks[2].SetActive(true);
        yield return new WaitForSeconds(0.1f);
        allFireWorks[3].SetActive(true);
        allFireWorks[4].SetActive(true);
    }

    public void EquipSkin() {
        panelSkins.SelectSkins(lastNewSkin);
        CloseSkins();
    }

    /// <summary>
    /// Swaps the popup's ball image from the previously announced skin to this one and remembers
    /// it, so EquipSkin selects the skin last shown.
    /// </summary>
    public void PopSkin(int value) {
        notifImage.enabled = true;
        allBalls[lastNewSkin].enabled = false;
        allBalls[value].enabled = true;
        lastNewSkin = value;
        popUpSkin.SetActive(true);
    }

    
    public void CloseSkins() {
        popUpSkin.SetActive(false);
    }

    /// <summary>
    /// Adds points without checking canReceiveScore and without affecting the streak.
    /// </summary>
    public void AddBonusLevel(int value) {
        score += value;
        textScore.text = "" + score;
    }

    /// <summary>
    /// Handles one successful shot: perfect marks a perfect one, and stars pays stars instead of
    /// points.
    /// </summary>
    public void Score(bool perfect, bool stars) {
        if (!canReceiveScore)
            return;

        // rand in 0..99 picks a perfect sound with chances 33/33/34, or a normal sound at 50/50.
        int rand = Random.Range(0, 100);
        if (perfect) {
            if (rand < 33) {
                soundFiletPerfect_a.Play();
            } else if (rand < 66) {
                soundFiletPerfect_b.Play();
            } else {
                soundFiletPerfect_c.Play();
            }
        } else {
            if (rand < 50) {
                soundFilet_a.Play();
            } else {
                soundFilet_b.Play();
            }
        }
        
        //STARS
        if (stars) {
            // Star shots grow or reset the streak like scored shots but pay stars instead: 2 for a
            // perfect, 1 otherwise, and they return without adding score.
            if (perfect) {
                countSerie++;
                camAnim.Play("ShakeCam", 0, 0);
                // Fire starts exactly when countSerie goes from 2 to 3, that is, on the second
                // consecutive perfect.
                if (countSerie == 3) {
                    BallScript.isFire = true;
                    moveBasketScript.BurnBasket();
                }

                if (countSerie >= 3) {
                    if (VibrationScript.allowVibrate)
                        Handheld.Vibrate();
                    ParticlesScores[6].Emit(1);
                    ParticlesScores[7].Emit(42);
                }

                animCanvas.Play("perfectStars", 0, 0);
                starsScript.MyStars += 2;
            } else {
                // Fire is only active from countSerie 3 upward, so the basket is restored only in
                // that case.
                if (countSerie >= 3) {
                    BallScript.isFire = false;
                    moveBasketScript.NormalBasket();
                }
                bigPerfect = false;
                countSerie = 1;
                animCanvas.Play("popStars", 0, 0);
                starsScript.MyStars++;
            }
            return;
        }

        int addScore;

        // Points by streak: the first perfect scores 2, the second scores 3, then countSerie+1
        // capped at 10. For example, the fourth perfect in a row arrives with countSerie 4 and
        // adds 5.
        if (perfect) {
            camAnim.Play("ShakeCam", 0, 0);
            missionsScript.CountPerfect();

            if (countSerie <= 2) {
                animCanvas.Play("show_4", 0, 0);
            } else {
                animCanvas.Play("show_3", 0, 0);
            }

            // The shown bonus uses the same formula as addScore, applied before countSerie is
            // incremented below.
            if (countSerie <= 9) {
                valuePerfect.text = "+" + (countSerie + 1);
                valuePerfectBig.text = "+" + (countSerie + 1);
            } else {
                valuePerfect.text = "+10";
                valuePerfectBig.text = "+10";
            }

            if (countSerie == 1) {
                perfectUI.text = "PERFECT";
            } else {
                perfectUI.text = "PERFECT x" + countSerie;
                perfectUIYellow.text = "PERFECT x" + countSerie;
            }

            if (countSerie >= 3) {
                if (countSerie == 3) {
                    animCanvasGame.Play("4Perfect", 1, 0f);
                }
                if (countSerie <= 9) {
                    addScore = (countSerie + 1);
                } else {
                    addScore = 10;
                }
                countSerie++;
                // Reports the streak length, which is the incremented countSerie minus one.
                missionsScript.CountMaxPerfect(countSerie - 1);
                
                // countSerie 11 means ten perfects in a row.
                if (countSerie >= 11) {
                    bigPerfect = true;
                }
                BallScript.isFire = true;
                if (VibrationScript.allowVibrate)
                    Handheld.Vibrate();

                moveBasketScript.BurnBasket();

                //Par6
                ParticlesScores[6].Emit(1);
                //Par7
                ParticlesScores[7].Emit(42);
            } else if (countSerie == 2) {
                //3pts (Le premier )
                addScore = 3;
                countSerie++;
                //Par6
                ParticlesScores[6].Emit(1);
                //Par7
                ParticlesScores[7].Emit(30);
            } else {
                //2pts
                addScore = 2;
                countSerie++;
                //Par6
                ParticlesScores[6].Emit(1);
                //Par7
                ParticlesScores[7].Emit(20);
            }

        } else {
            // A non-perfect shot scores 1 and ends both the streak and the fire state.
            bigPerfect = false;
            countSerie = 1;
            animCanvas.Play("show_1", 0, 0);
            //Par0
            ParticlesScores[0].Emit(1);
            //Par1
            ParticlesScores[1].Emit(3);
            addScore = 1;
            BallScript.isFire = false;
            moveBasketScript.NormalBasket();
        }

        // countSerie - 1 equals the current streak, so maxPerfect follows the longest one. For
        // example, after three perfects countSerie is 4 and maxPerfect becomes 3.
        if (countSerie > maxPerfect) {
            maxPerfect = countSerie - 1;
        }

        score += addScore;
        textScore.text = "" + score;
    }
}
