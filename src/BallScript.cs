/*
 * Handles one pooled ball: resets its look and physics each time it is activated, plays fire or
 * rainbow particles, and tracks scoring state. DetectBallScript calls CanPointNow, ValidPoint and
 * RemovePoint, and once pointOnce is set, touching the ground or getting ForceDefeatDetected no
 * longer ends the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallScript : MonoBehaviour {

	public bool canPoint;
	public ScoreManagerScript scoreManager;
	public ParticleSystem particlesFire;
	public ParticleSystem particlesRainbow;
	public TrailRenderer myTrail;
	public BallSkinScript ballSkins;
	public bool pointOnce;

	public Vector3 smallVector;
	public Material normalBall;
	public Material smallBall;

	public bool stars;

	public AudioSource soundFire;

	public AudioSource soundLaunch_a;
	public AudioSource soundLaunch_b;

	public AudioSource soundHitBasket_a;
	public AudioSource soundHitBasket_b;
	public AudioSource soundHitBasket_c;

	public bool canSwitch = true;

	private Rigidbody myRigidbody;
	private Transform myTransform;

	private Vector3 fullSize;

	/// <summary>
	/// Static and shared by all balls; while set, each newly activated ball plays particles and
	/// hides its trail.
	/// </summary>
	public static bool isFire = false;

	void Awake(){
		myRigidbody = GetComponent <Rigidbody> ();
		myTransform = GetComponent <Transform> ();
		fullSize = new Vector3 (1, 1, 1);
	}


	void Start () {
		
	} 

	void OnEnable(){
		if (isFire) {
			PlayFire ();
			myTrail.enabled = false;
		}
		myTransform.rotation = Quaternion.identity;
		myTransform.localScale = fullSize;
		myTrail.startWidth = fullSize.x;
		// A star ball swaps its skin for the stars object and uses a narrower trail.
		if (stars) {
			ballSkins.ShowStars ();
			myTrail.startWidth = 0.5f;
		} else {
			ballSkins.HideStar ();
		}
		myRigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
		// Each activation puts the ball back on layer 9; ChangeBallLayerScript later moves it to
		// layer 10.
		gameObject.layer = 9;
		pointOnce = false;
		CancelInvoke ("StopPoint");
		canSwitch = true;
		canPoint = false;
	}

	public void StopFire(){
		myTrail.enabled = true;
		particlesRainbow.Stop ();
		particlesFire.Stop ();
	}

	public void Small(){
		myTransform.localScale = smallVector;
		myTrail.startWidth = smallVector.x;
		if (stars) {
			myTrail.startWidth = 0.3f;
		}
	}

	public void BigBall(){
	}

	public void ChangeColor(Color newColor){
		normalBall.color = newColor;
		smallBall.color = newColor;
	}

	private void PlayParticles(){
		// The static bigPerfect flag selects rainbow particles over fire.
		if (ScoreManagerScript.bigPerfect) {
			particlesFire.Stop ();
			particlesRainbow.Play ();
		} else {
			particlesFire.Play ();
			particlesRainbow.Stop ();
		}
	}

	public void PlayFire(){
		PlayParticles ();
		myTrail.enabled = false;

	}

	private void CallEnd(){
		print ("call end !!");
		scoreManager.CallEnd ();
	}

	void OnCollisionEnter(Collision collision){
		// Touching the ground ends the game unless the ball scored, a "hider" returns it to the
		// pool, and a basket hit clears canSwitch, which Score receives.
		if (collision.gameObject.tag == "ground" && !pointOnce) {
			CallEnd ();
		}else if(collision.gameObject.tag == "hider"){
			gameObject.SetActive (false);
		}else if(collision.gameObject.tag == "basket"){
			canSwitch = false;
		}
	}



	public void ForceDefeatDetected(){
		if (!pointOnce) {
			CallEnd ();
		}
	}


	public void CanPointNow(){
		if (pointOnce) {
			return;
		}

		canPoint = true;
	}

	public void RemovePoint(){
		canPoint = false;
	}

	public void ValidPoint(){
		pointOnce = true;
		canPoint = false;
		// Lifts the Z freeze set in OnEnable once the ball has scored.
		myRigidbody.constraints = RigidbodyConstraints.None;
	}

	private void StopPoint(){
		canPoint = false;
	}


}
