/*
 * Three trigger zones score a ball in order: detector_1 arms it, detector_2 scores it if still
 * armed, and detector_3 disarms it.
 */
using UnityEngine;

public class DetectBallScript : MonoBehaviour {

	public enum detector{detector_1, detector_2, detector_3};
	public detector currDetector;
	public ScoreManagerScript scoreManager;

	void Start () {
		
	}




	void OnTriggerEnter(Collider other){
		if (other.tag == "ball") {
			BallScript myball = other.GetComponent<BallScript> ();
			if (currDetector == detector.detector_1) {
				myball.CanPointNow ();
			} else {
				if (myball.canPoint && currDetector == detector.detector_2) {
					myball.ValidPoint ();
					// ValidPoint sets pointOnce, so CanPointNow ignores that ball afterwards.
					scoreManager.Score (myball.canSwitch, myball.stars);
				} else if(currDetector == detector.detector_3){
					myball.RemovePoint();
				}
			}
		}
	}
}
