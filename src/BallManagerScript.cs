/*
 * Spawns and launches pooled balls from a self-restarting coroutine and raises difficulty level by
 * level. CycleBall picks a side (left, right or top), waits ballRate seconds, places the next
 * pooled ball and calls FireBall to push it. On a level-up ball it instead shortens ballRate,
 * strengthens gravity and pauses through PauseBetweenLevel. A burst mode (procLine) repeats one
 * saved spawn point and force for several small balls at a fast rate. StartBall begins the cycle,
 * StopBalls ends it, and Reset restores level-1 values while keeping the reached level for
 * AdaptLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BallManagerScript : MonoBehaviour {

	/// <summary>
	/// Parallel pool arrays indexed by pos; all three need the same length and order.
	/// </summary>
	public Transform[] newTransform;
	public Rigidbody[] myBall;
	public BallScript[] ballScript;
	public Animator canvasLevel;
	public Camera mainCamera;
	public StarsGameScript starsGame;

	private float x;
	private float y;
	public float ballRate = 1.5f;
	private int pos;
	private int countBall;
	public float force;
	public Vector3 torkMe;
	public Vector3 torkFront;
	public bool direction;
	public Text smallLevel;
	public Text bigLevel;
	public Text bonusValue;

	public Color[] colorLevel;
	public Texture[] allTextures;
	public Color[] colorLevelbeta;

	public Material ballonMaterial;
	public ScoreManagerScript scoreManager;

	/// <summary>
	/// Balls left in the current burst; while it still equals randomSmallBall, the next ball is the
	/// burst's first.
	/// </summary>
	public int countProc = 5;
	public float savBallRate;
	/// <summary>
	/// Decremented per fired ball; a burst may start only once it is below zero.
	/// </summary>
	private int allowProc = 4;
	public bool procLine;
	private float saveForce;
	private float saveX;
	private float saveY;
	private int spawnSide;

	public GameObject canvasWarning;
	public Transform warningTransform;
	private int savSpawn;

	private bool fromTop;

	/// <summary>
	/// Burst length, 3 to 5, because the int overload of Random.Range excludes its maximum.
	/// </summary>
	private int randomSmallBall = 3;

	private int currLevel = 1;
	private float yHighSpeed = -1;

	private int lastColor;
	private int lastGameLevel;

	private bool firstBall = true;
	public bool fullStars;

	void Start(){
		randomSmallBall = UnityEngine.Random.Range (3, 6);
		countProc = randomSmallBall;
	}

	public void Reset(){
		firstBall = true;
		for (int i = 0; i < newTransform.Length; i++) {
			newTransform [i].gameObject.SetActive (false);
		}


		// Levels 1 to 4 use this gravity; AdaptLevel and CycleBall set stronger values from level
		// 5.
		Physics.gravity = new Vector3 (0, -15, 0);
		// Keeps the reached level so AdaptLevel can restore it on a continue.
		lastGameLevel = currLevel;
		currLevel = 1;
		smallLevel.text = "level " + currLevel;
		bigLevel.text = "level " + currLevel;
		ballRate = 1.4f;
		countBall = 0;
		savBallRate = ballRate;
		allowProc = 4;
		procLine = false;
		countProc = randomSmallBall;
		saveForce = 0;

		starsGame.StopInvokeTimer ();
	}
		

	public void StartBall(bool stars){
		fullStars = stars;
		currLevel = 1;
		smallLevel.text = "level " + currLevel;
		bigLevel.text = "level " + currLevel;
		if (stars) {
			ballRate = 1.1f;
			savBallRate = ballRate;
			currLevel = 3;
			smallLevel.text = string.Empty;
			bigLevel.text = string.Empty;
			scoreManager.HideScoreStarsGame ();
		}
		StartCoroutine ("CycleBall");
	}

	public void AdaptLevel(){
		currLevel = lastGameLevel;
		smallLevel.text = "level " + currLevel;
		bigLevel.text = "level " + currLevel;
		// From the reset rate of 1.4, level 6 gives 1.4 - 0.75 = 0.65, while level 7 would give
		// 0.5 and is clamped to 0.55.
		ballRate -= (currLevel - 1) * 0.15f;
		if (ballRate < 0.55f) {
			ballRate =  0.55f;
		}

		if (currLevel == 5) {
			Physics.gravity = new Vector3(0,-17,0);
		}else if (currLevel == 6) {
			Physics.gravity = new Vector3 (0, -19, 0);
		} else if (currLevel == 7) {
			Physics.gravity = new Vector3 (0, -21, 0);
		} else if (currLevel >= 8) {
			Physics.gravity = new Vector3 (0, -23, 0); 
		}
	}

	public void StopBalls(){
		starsGame.LastVisit ();
		smallLevel.text = string.Empty;
		CancelInvoke ("PauseBetweenLevel");
		StopCoroutine ("CycleBall");
	}

	/// <summary>
	/// Steps by 2 and wraps past 7, returning 1, 3, 5, 7, -1, 1 and so on.
	/// </summary>
	private float GetYHighSpeed(){	
		yHighSpeed += 2;
		if (yHighSpeed > 7) {
			yHighSpeed = -1f;
		}
		return yHighSpeed;
	}

	private void HideCanvasWarning(){
		canvasWarning.SetActive (false);
	}

	private bool CheckCountBall(){
		// True on every 10th ball during level 1 and on every 20th ball after it.
		return (countBall % 10 == 0 && currLevel == 1) || countBall % 20 == 0;
	}

	private IEnumerator CycleBall(){
		// spawnSide 0-34 is left, 35-69 is right and 70-99 is top, so top spawns only begin at
		// level 3.
		if (currLevel >= 3) {
			spawnSide = Random.Range (0, 100);
		} else {
			spawnSide = Random.Range (0, 70);
		}
		x = 0;
		y = 0;
		y = Random.Range (-1f, 7f);
		countBall++;
		if (spawnSide < 35) {
			x = -5.49f;
			direction = true;
		} else if(spawnSide < 70) {
			direction = false;
			x = 5.49f;
		} else {
			x = Random.Range (-3f, 3f);
			y = 9;
			fromTop = true;

			// Top spawns show a warning marker for 1.6 seconds, except for later balls of a burst
			// and for a level-up ball.
			if (!procLine || (procLine && countProc == randomSmallBall)) {
				if (!CheckCountBall ()) {
					CancelInvoke ("HideCanvasWarning");
					canvasWarning.SetActive (true);
					warningTransform.position = new Vector3 (x, 7.53f, 0);
					Invoke ("HideCanvasWarning", 1.6f);
				}
			}
		}
		yield return new WaitForSeconds (ballRate);
		// On a burst's first ball, the normal rate is stored, the rate drops to 0.42 seconds, and
		// the spawn point is saved for the rest of the burst.
		if (procLine && countProc == randomSmallBall) {
			savBallRate = ballRate;
			ballRate = 0.42f;
			saveX = x;
			saveY = y;
			savSpawn = spawnSide;
		}

		if (procLine) {
			spawnSide = savSpawn;
			direction = spawnSide < 35;
			if (spawnSide < 70) {
				fromTop = true;
			}
		}


		// The ball is inactive while stars is assigned, so BallScript.OnEnable, run by
		// SetActive(true) below, applies the new value and resets rotation and scale.
		newTransform[pos].gameObject.SetActive (false);
		if (!procLine) {
			newTransform [pos].position = new Vector3 (x, y, 0);
		} else {
			newTransform [pos].position = new Vector3 (saveX, saveY, 0);
		}
		myBall [pos].velocity = Vector3.zero;
		// Kinematic holds the ball in place until FireBall releases it.
		myBall [pos].isKinematic = true;
		if (firstBall) {
			firstBall = false;
		}
		if (countBall > 3 && !fullStars) {
			// Range(30, 100) yields 30-99, and 15 of those 70 values exceed 84, so from the fourth
			// ball about 21% carry stars.
			if (Random.Range (30, 100) > 84) {
				ballScript [pos].stars = true;
			} else {
				ballScript [pos].stars = false;
			}
		} else {
			ballScript [pos].stars = false;
		}

		if (fullStars) {
			ballScript [pos].stars = true;
		}

		newTransform[pos].gameObject.SetActive (true);
		if (procLine) {
			ballScript [pos].Small ();
		} else {
			ballScript [pos].BigBall ();
		}

		// A level-up ball is shown but not fired; this coroutine ends, and the cycle resumes
		// through PauseBetweenLevel or at once in full-stars mode.
		if (CheckCountBall ()) {
			if (currLevel == 1) {
				// Moves countBall from 10 to 20, so the next level-up falls 20 balls later at 40.
				countBall += 10;
			}
			// A level-up ends any running burst and restores the saved rate before the level
			// speed-up applies.
			if (procLine) {
				procLine = false;
				countProc = randomSmallBall;
				allowProc = 4;
				ballRate = savBallRate;
				saveForce = 0f;
			}

			// For example, 1.4 becomes 1.25 at level 2, and the rate never goes below 0.55.
			ballRate -= 0.15f;
			if (ballRate < 0.55f) {
				ballRate = 0.55f;
			}

			currLevel++;
			if (currLevel == 5) {
				Physics.gravity = new Vector3(0,-17,0);
			}else if (currLevel == 6) {
				Physics.gravity = new Vector3 (0, -19, 0);
			} else if (currLevel == 7) {
				Physics.gravity = new Vector3 (0, -21, 0);
			} else if (currLevel == 8) {
				Physics.gravity = new Vector3 (0, -23, 0);
			}


			if (!fullStars) {
				smallLevel.text = "level " + currLevel;
				bigLevel.text = "LEVEL " + currLevel;
				// Matches the bonus that PauseBetweenLevel adds to the score.
				bonusValue.text = "+" + (currLevel * 10);
				canvasLevel.Play ("popLevel", 2, 0f);
				StopCoroutine ("CycleBall");
				// PauseBetweenLevel restarts CycleBall after 0.1 seconds.
				Invoke ("PauseBetweenLevel", 0.1f);
			} else {
				StartCoroutine ("CycleBall");
			}
			yield break;
		}
		FireBall ();

		if (procLine) {
			// After the last burst ball, the normal rate is restored and the saved force is
			// cleared.
			countProc--;
			if (countProc == 0) {
				procLine = false;
				countProc = randomSmallBall;
				allowProc = 4;
				ballRate = savBallRate;
				saveForce = 0f;
			}
		}

		// allowProc starts at 4, so it first goes negative on the fifth fired ball; from then on,
		// at level 2 or higher, each ball has a 1 in 4 chance to start a burst.
		allowProc--;
		if (currLevel >= 2 && !procLine && allowProc < 0 && Random.Range (0, 4) == 2) {
			randomSmallBall = UnityEngine.Random.Range (3, 6);
			countProc = randomSmallBall;
			procLine = true;
			// Adds a 0.6-second pause before a burst's first ball.
			yield return new WaitForSeconds (0.6f);
			StartCoroutine ("CycleBall");
		} else {
			// Each cycle starts a new CycleBall instead of looping, so StopCoroutine("CycleBall")
			// by name ends the chain.
			StartCoroutine ("CycleBall");
		}
	}

	private void PauseBetweenLevel(){
		scoreManager.AddBonusLevel (currLevel * 10);
		StartCoroutine ("CycleBall");
	}

	private void ChangeColor(){
		// Level n from 1 to 10 uses colorLevel[2(n-1)] and allTextures[n-1]; higher levels pick at
		// random.
		if (currLevel == 1) {
			mainCamera.backgroundColor = colorLevel [0];
			ballonMaterial.mainTexture = allTextures [0];
		} else if (currLevel == 2) {
			mainCamera.backgroundColor = colorLevel [2];
			ballonMaterial.mainTexture = allTextures [1];
		} else if (currLevel == 3) {
			mainCamera.backgroundColor = colorLevel [4];
			ballonMaterial.mainTexture = allTextures [2];
		} else if (currLevel == 4) {
			mainCamera.backgroundColor = colorLevel [6];
			ballonMaterial.mainTexture = allTextures [3];
		} else if (currLevel == 5) {
			mainCamera.backgroundColor = colorLevel [8];
			ballonMaterial.mainTexture = allTextures [4];
		} else if (currLevel == 6) {
			mainCamera.backgroundColor = colorLevel [10];
			ballonMaterial.mainTexture = allTextures [5];
		} else if (currLevel == 7) {
			mainCamera.backgroundColor = colorLevel [12];
			ballonMaterial.mainTexture = allTextures [6];
		} else if (currLevel == 8) {
			mainCamera.backgroundColor = colorLevel [14];
			ballonMaterial.mainTexture = allTextures [7];
		} else if (currLevel == 9) {
			mainCamera.backgroundColor = colorLevel [16];
			ballonMaterial.mainTexture = allTextures [8];
		} else if (currLevel == 10) {
			mainCamera.backgroundColor = colorLevel [18];
			ballonMaterial.mainTexture = allTextures [9];
		} else {
			RandomColor ();
		}



	}

	public void RandomColor(){
		// Draws from 1-10 and rerolls while the draw equals lastColor, then applies the same
		// mapping as ChangeColor.
		int rand = UnityEngine.Random.Range (1, 11);
		while (rand == lastColor) {
			rand = UnityEngine.Random.Range (1, 11);
		}
		if (rand == 1) {
			mainCamera.backgroundColor = colorLevel [0];
			ballonMaterial.mainTexture = allTextures [0];
		} else if (rand == 2) {
			mainCamera.backgroundColor = colorLevel [2];
			ballonMaterial.mainTexture = allTextures [1];
		} else if (rand == 3) {
			mainCamera.backgroundColor = colorLevel [4];
			ballonMaterial.mainTexture = allTextures [2];
		} else if (rand == 4) {
			mainCamera.backgroundColor = colorLevel [6];
			ballonMaterial.mainTexture = allTextures [3];
		} else if (rand == 5) {
			mainCamera.backgroundColor = colorLevel [8];
			ballonMaterial.mainTexture = allTextures [4];
		} else if (rand == 6) {
			mainCamera.backgroundColor = colorLevel [10];
			ballonMaterial.mainTexture = allTextures [5];
		} else if (rand == 7) {
			mainCamera.backgroundColor = colorLevel [12];
			ballonMaterial.mainTexture = allTextures [6];
		} else if (rand == 8) {
			mainCamera.backgroundColor = colorLevel [14];
			ballonMaterial.mainTexture = allTextures [7];
		} else if (rand == 9) {
			mainCamera.backgroundColor = colorLevel [16];
			ballonMaterial.mainTexture = allTextures [8];
		} else {
			mainCamera.backgroundColor = colorLevel [18];
			ballonMaterial.mainTexture = allTextures [9];
		}
	}

	public void FireBall(){
		myBall[pos].isKinematic = false;
		myBall[pos].velocity = Vector3.zero;
		float forceMe;
		float rand = 0;
		// Higher spawns draw a larger divisor; with force 10 and a draw of 2, the horizontal push
		// is 5.
		if (y > 5) {
			rand = Random.Range (1.8f, 3);
		}else if(y < 2){
			rand = Random.Range (1.4f, 2.5f);
		}else{
			rand = Random.Range (1.6f, 3);
		}
		forceMe = force / rand;
		if (spawnSide < 70) {
			if(!direction){
				forceMe = -1f * forceMe;
			}
			// In a burst, the first ball's horizontal force is saved and reused, so every ball
			// follows the same path; a saveForce of 0 means nothing is saved yet.
			if (!procLine || (procLine && saveForce == 0)) {
				myBall [pos].AddForce (forceMe, force, 0f);
			} else {
				myBall [pos].AddForce (saveForce, force, 0f);
			}
			if(direction){
				myBall [pos].AddTorque (torkMe);
			}else{
				myBall [pos].AddTorque (-1f * torkMe);
			}

		} else {
			// Top spawns get only torque and fall under gravity.
			myBall [pos].AddTorque (torkFront);
		}

		if (procLine && countProc == randomSmallBall) {
			saveForce = forceMe;
		}

		// Advances round-robin through the pool, wrapping to 0.
		pos++;
		if (pos >= newTransform.Length) {
			pos = 0;
		}
	}
}
