/*
 * Holds the star balance, loaded from and saved to the "device_left" preference and mirrored on
 * two labels.
 */
using UnityEngine.UI;
using UnityEngine;

public class StarsScript : MonoBehaviour {

    public Text starsMoneyCustom;
    public Text starsMoneyGame;

    int currStars;

    // Use this for initialization
    void Awake() {
        currStars = PlayerPrefs.GetInt("device_left", 0);
    }

    void Start() {
        RefreshValueStars();
    }

    void RefreshValueStars() {
        starsMoneyCustom.text = currStars + "";
        starsMoneyGame.text = currStars + "";
    }

    public int MyStars {
        get {
            return currStars;
        }
        // Every assignment saves the value and refreshes both labels at once.
        set {
            currStars = value;
            PlayerPrefs.SetInt("device_left", currStars);
            RefreshValueStars();
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
