/*
 * Sends ForceDefeatDetected to each "ball"-tagged collider entering the trigger, ending the game
 * unless that ball has scored.
 */
using UnityEngine;

public class ForceDefeatScript : MonoBehaviour {

	void Start () {
		
	}

	void Update () {
		
	}

	void OnTriggerEnter(Collider other){
		if (other.tag == "ball") {
			other.SendMessage ("ForceDefeatDetected");
		}
	}
}
