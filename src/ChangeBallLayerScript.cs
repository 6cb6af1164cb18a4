/*
 * Moves every collider entering this trigger to layer 10.
 */
using UnityEngine;

public class ChangeBallLayerScript : MonoBehaviour {

	void Start () {
		
	}

	void Update () {
		
	}

	void OnTriggerEnter(Collider other){
		other.gameObject.layer = 10;
	}
}
