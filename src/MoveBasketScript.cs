/*
 * Moves a basket with touch input and switches its look between a normal and a burning state.
 * Update ignores all input while protectRestart is false, which StopGame sets for half a second
 * until LateRepos puts the basket back at the position saved in Awake. A first touch that is not
 * over UI calls StartGame; after that, touches are raycast against layer 8 and the basket is
 * placed at the hit point plus offset. StartGame and ContinueGame share the firstTime flag, so
 * only the first of them after a stop plays its panel animation and starts a ball.
 */
using UnityEngine;


public class MoveBasketScript : MonoBehaviour
{

    public Transform basketTrans;
    public Vector3 offset;
    public float speed = 1;
    public Material basketMaterial;
    public Material netMaterial;
    public Material backgroundMaterial;
    public Material torusMaterial;
    public Material torusGOLD;
    public MeshRenderer torusMesh;
    public Texture normalBall;
    public Texture burningBall;
    public Texture normalNet;
    public Texture burningNet;
    public ParticleSystem particlesShiny;
    public Texture normalBasket;
    public Texture burningBasket;
    public Animator canvasAnim;
    public Color newColor;
    bool protectRestart = true;
    public BallScript[] allBalls;
    public GameObject noAds;
    public ParticleSystem particlesSystem;
    public BallManagerScript ballManager;
    int followedTouch;
    Vector3 newPos;
    bool newClick = false;
    bool gameStarted = false;
    Vector3 savPos;
    bool firstTime = false;
    bool bannerShow = false;

    void Awake()
    {
        Application.targetFrameRate = 60;
        // Stored once here; LateRepos always returns the basket to this start position.
        savPos = basketTrans.position;
        NormalBasket();
    }

    // Use this for initialization
    void Start()
    {

    }

    public void StopGame()
    {
        // Clearing protectRestart makes Update return early, so taps during the 0.5 s delay cannot
        // restart the game before the basket is moved back.
        protectRestart = false;
        gameStarted = false;
        firstTime = false;
        ballManager.Reset();
        Invoke("LateRepos", 0.5f);
    }

    void LateRepos()
    {
        basketTrans.position = savPos;
        protectRestart = true;
    }

    /// <summary>
    /// Differs from StartGame in the animation it plays, in always passing false to StartBall and
    /// in calling AdaptLevel; both set gameStarted, so dragging works even when firstTime skips the
    /// setup block.
    /// </summary>
    public void ContinueGame()
    {
        gameStarted = true;
        newClick = true;
        speed = 8;
        if (!firstTime)
        {
            firstTime = true;
            canvasAnim.Play("idlePanel");
            noAds.SetActive(false);
            ballManager.StartBall(false);
            ballManager.AdaptLevel();
        }
    }

    public void StartGame(bool stars)
    {
        gameStarted = true;
        newClick = true;
        speed = 8;
        if (!firstTime)
        {
            firstTime = true;
            canvasAnim.Play("tweenIdle");
            noAds.SetActive(false);
            ballManager.StartBall(stars);

            if (!bannerShow)
            {
                bannerShow = true;
            }
        }
    }

    public void StartGameStars()
    {
        StartGame(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (!protectRestart)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Touches that begin over a UI element are skipped, so button taps do not also
                // start the game.
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    StartGame(false);
                }
            }
        }

        if (!gameStarted)
        {
            return;
        }

        if (Input.GetButton("Fire1"))
        {
            for (int i = 0; i < Input.touchCount; i++)
            {


                // Each new touch moves the basket to where it lands; when several begin in one
                // frame, followedTouch ends as the highest index among them.
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    followedTouch = i;
                    
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
                    // Mask 256 selects only layer 8, and hits farther than 200 units are ignored,
                    // which leaves the basket where it was.
                    if (Physics.Raycast(ray, out hit,200f, 256))
                    {
                        newPos = hit.point + offset;
                        basketTrans.position = newPos;
                    }
                }
            }


            if (Input.touchCount > 0)
            {
                // When fingers lift, followedTouch falls back to the last finger still down.
                if (followedTouch >= Input.touchCount)
                {
                    followedTouch = Input.touchCount - 1;
                }
                // Only the followed touch drags the basket; moves by other fingers are ignored.
                if (Input.GetTouch(followedTouch).phase == TouchPhase.Moved)
                {

                    RaycastHit hit2;
                    Ray ray2 = Camera.main.ScreenPointToRay(Input.GetTouch(followedTouch).position);
                    if (Physics.Raycast(ray2, out hit2,200f,256))
                    {
                        newPos = hit2.point + offset;
                        basketTrans.position = newPos;


                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores the default look; Stop is guarded so a system that has already stopped is left
    /// alone, and the fire effect of every ball is stopped.
    /// </summary>
    public void NormalBasket()
    {
        netMaterial.mainTexture = normalNet;
        backgroundMaterial.color = Color.white;
        torusMesh.material = torusMaterial;
        if (particlesShiny.isPlaying)
        {
            particlesShiny.Stop();
        }

        for (int i = 0; i < allBalls.Length; i++)
        {
            allBalls[i].StopFire();
        }


    }

    public void BurnBasket()
    {
        netMaterial.mainTexture = burningNet;
        backgroundMaterial.color = newColor;
        torusMesh.material = torusGOLD;
        if (!particlesShiny.isPlaying)
        {
            particlesShiny.Play();

        }

        // particlesSystem is played on each call, unlike particlesShiny, which starts only when it
        // is not already playing.
        particlesSystem.Play();

        for (int i = 0; i < allBalls.Length; i++)
        {
            allBalls[i].PlayFire();
        }
    }
}
