/*
 * Shows one ball skin at a time and swaps it for a stars object; OnDisable turns the current skin
 * back on, so it shows on reuse unless ShowStars hides it again.
 */
using UnityEngine;

public class BallSkinScript : MonoBehaviour {

	public GameObject[] AllSkins;
	public GameObject stars;
	private int currSkin;

	void Start () {
		
	}

	void OnDisable(){
		AllSkins [currSkin].SetActive (true);
	}

	public void ChangeSkins(int old, int newSkins){
		if (old != -1) {
			AllSkins [old].SetActive (false);
		}
		AllSkins [newSkins].SetActive (true);
		currSkin = newSkins;
	}

	public void ShowStars(){
		stars.SetActive (true);
		AllSkins [currSkin].SetActive (false);
	}

	public void HideStar(){
		stars.SetActive (false);
	}

}
