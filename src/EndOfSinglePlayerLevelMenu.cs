/*
 * Runs the single-player level-complete screen. Start caches the star scales, fills the three
 * target-time labels, picks the first menu item and rewires navigation for the boss level. Update
 * opens the menu once when the shared GameController reports a finished single-player game: it
 * shows the final time, saves the star rank, best star count and completion in PlayerPrefs, and
 * starts startStars. startStars sets the start times that Update reads to scale the title, time
 * and stars along the AnimationCurves for two seconds each. cleanUp undoes the background and
 * high-score text that opening the menu created.
 */
using UnityEngine;
using System.Collections;

public class EndOfSinglePlayerLevelMenu : MonoBehaviour
{
	public Calibration buttons;
	public MenuSelect endOfSinglePlayerLevelMenu;
	public GameObject endOfSinglePlayerLevelMenuGameObject;
	public GameController gameController;
	
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	
	/// <summary>
	/// Captured in Start; the star animation adds curve values to these saved scales rather than to
	/// the current scale, so successive frames do not accumulate growth.
	/// </summary>
	private Vector3 star1OriginalScale;
	private Vector3 star2OriginalScale;
	private Vector3 star3OriginalScale;
	
	public GameObject star1Outline;
	public GameObject star2Outline;
	public GameObject star3Outline;
	
	private Vector3 star1OutlineOriginalScale;
	private Vector3 star2OutlineOriginalScale;
	private Vector3 star3OutlineOriginalScale;
	
	
	private Whale.MenuItem firstItem;
	
	private LevelProperties levelProperties;
	private MeshRenderer menuBackgroundRenderer;
	
	public GameObject localHighScores;
	public GameObject globalHighScores;
	private GameObject localHighScoreInstance;
	private GameObject globalHighScoreInstance;
	public TextMesh time1;
	public TextMesh time2;
	public TextMesh time3;
	public TextMesh levelComplete;
	public TextMesh finalTime;
	
	public AnimationCurve starCurve;
	public AnimationCurve timeCurve;
	public AnimationCurve titleCurve;
	
	/// <summary>
	/// Once set, it stays true, so Update calls slowTheFuckDown on every later frame, not just
	/// during the first second.
	/// </summary>
	private bool doThisOverAndOver;
	
	private GameObject raceTime;
	/// <summary>
	/// Start times far in the past keep every "Time.time - zero &lt;= 2" check false until the
	/// opening step or startStars sets them, so nothing animates before the menu opens.
	/// </summary>
	private float beginAnimationZeroTime = -666666;
	private float star1AnimationZeroTime = -666666;
	private float star2AnimationZeroTime = -666666;
	private float star3AnimationZeroTime = -666666;
	
	private float levelCompleteZeroTime = -666666;
	
	public Whale.MenuItemContinue continueItem;
	public Whale.MenuItemRetry retryItem;
	public Whale.MenuItemLevelSelect levelSelectItem;
	public Whale.MenuItemMainMenu mainMenuItem;
	public MenuSelect menuSelect;
	public Whale.MenuItemOpenURL kickstarterButton;
	public Whale.MenuItemOpenURL greenlightButton;
	
	public TextMesh titleText;
	
	void Awake()
	{}
	
	// Use this for initialization
	void Start ()
	{
		star1OriginalScale = star1.transform.localScale;
		star2OriginalScale = star2.transform.localScale;
		star3OriginalScale = star3.transform.localScale;
		
		star1OutlineOriginalScale = star1Outline.transform.localScale;
		star2OutlineOriginalScale = star2Outline.transform.localScale;
		star3OutlineOriginalScale = star3Outline.transform.localScale;
		
		// In the boss level the continue item is hidden and the links are rewired so navigation
		// skips it: retry goes up to kickstarterButton, both URL buttons go down to retry, and
		// main menu has nothing below.
		if(Application.loadedLevelName == "BossLevel")
		{
			continueItem.gameObject.SetActive(false);
			retryItem.up = kickstarterButton;
			greenlightButton.down = retryItem;
			kickstarterButton.down = retryItem;
			mainMenuItem.down = null;
		}
		
		raceTime = GameObject.Find("RaceTime");
		menuBackgroundRenderer = GameObject.Find("Menu Background").GetComponent<MeshRenderer>();
		
		// Without a LevelProperties object the labels keep their scene text and levelProperties
		// stays null.
		if(GameObject.Find("LevelProperties"))
		{
			levelProperties =  GameObject.Find("LevelProperties").GetComponent<LevelProperties>();
		
			// The labels are filled in reverse order: time3 shows stringTime1 and time1 shows
			// stringTime3.
			time3.text = levelProperties.stringTime1;
			time2.text = levelProperties.stringTime2;
			time1.text = levelProperties.stringTime3;
		}
		
		// The boss level starts selection on MenuItem1, other levels on MenuItem0; Update restores
		// this item each time the menu opens or closes.
		if(Application.loadedLevelName == "BossLevel")
		{
			firstItem = endOfSinglePlayerLevelMenu.transform.parent.FindChild("MenuItem1").GetComponent<Whale.MenuItem>();
			
			titleText.text = "You win!!!";
		}
		else
		{
			firstItem = endOfSinglePlayerLevelMenu.transform.parent.FindChild("MenuItem0").GetComponent<Whale.MenuItem>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// levelCompleteZeroTime is set when the menu opens. The first frame within one second of
		// that latches doThisOverAndOver, and from then on the first local player gets the time
		// since the finish on every frame.
		if((Time.time - levelCompleteZeroTime <= 1) || doThisOverAndOver)
		{
			Player.localPlayers[0].slowTheFuckDown(Time.time - levelCompleteZeroTime);
			doThisOverAndOver = true;
		}
		
		if(Time.time - beginAnimationZeroTime <= 2)
		{
			// Title and time scales are set directly from the curves for two seconds after
			// startStars begins; for example, at 0.5 s both axes of the title take
			// titleCurve.Evaluate(0.5).
			finalTime.transform.localScale = new Vector3(timeCurve.Evaluate(Time.time - beginAnimationZeroTime), timeCurve.Evaluate(Time.time - beginAnimationZeroTime), 1);
			levelComplete.transform.localScale = new Vector3(titleCurve.Evaluate(Time.time - beginAnimationZeroTime), titleCurve.Evaluate(Time.time - beginAnimationZeroTime), 1);
		}
		
		// Each star's start time drives one star and one outline. star1's time scales star1 with
		// star3Outline, star3's time scales star3 with star1Outline, and star2 pairs with
		// star2Outline. The curve value is added to the saved x and y scale.
		if(Time.time - star1AnimationZeroTime <= 2)
		{
			star1.transform.localScale = star1OriginalScale + new Vector3(starCurve.Evaluate(Time.time - star1AnimationZeroTime), starCurve.Evaluate(Time.time - star1AnimationZeroTime), 1);
			star3Outline.transform.localScale = star3OutlineOriginalScale + new Vector3(starCurve.Evaluate(Time.time - star1AnimationZeroTime), starCurve.Evaluate(Time.time - star1AnimationZeroTime), 1);
		}
		
		if(Time.time - star2AnimationZeroTime <= 2)
		{
			star2.transform.localScale = star2OriginalScale + new Vector3(starCurve.Evaluate(Time.time - star2AnimationZeroTime), starCurve.Evaluate(Time.time - star2AnimationZeroTime), 1);
			star2Outline.transform.localScale = star2OutlineOriginalScale + new Vector3(starCurve.Evaluate(Time.time - star2AnimationZeroTime), starCurve.Evaluate(Time.time - star2AnimationZeroTime), 1);
		}
		
		if(Time.time - star3AnimationZeroTime <= 2)
		{
			star3.transform.localScale = star3OriginalScale + new Vector3(starCurve.Evaluate(Time.time - star3AnimationZeroTime), starCurve.Evaluate(Time.time - star3AnimationZeroTime), 1);
			star1Outline.transform.localScale = star1OutlineOriginalScale + new Vector3(starCurve.Evaluate(Time.time - star3AnimationZeroTime), starCurve.Evaluate(Time.time - star3AnimationZeroTime), 1);
		}
		
		// The activeSelf check makes this block run once per finish: after SetActive(true), later
		// frames skip it while the menu object stays active.
		if(gameController.gameOver && gameController.isSinglePlayer && !endOfSinglePlayerLevelMenuGameObject.activeSelf)
		{
			endOfSinglePlayerLevelMenuGameObject.SetActive(true);
			levelCompleteZeroTime = Time.time;
			
			// A stored value of -1 means no best time is saved yet, so any finish counts as a new
			// fastest time; endGame has already stored a record run as the best time.
			float highScore = PlayerPrefs.GetFloat("highScore0" + Application.loadedLevelName, -1);
			
			if(highScore == -1 || gameController.finalGameTime <= highScore)
				levelComplete.text = "New Fastest Time!";
			
			// Reads the race clock's text before the next line hides it, so the menu shows the
			// same string the player saw.
			finalTime.text = GameObject.Find("RaceTime").GetComponent<GUIText>().text;
			
			raceTime.gameObject.SetActive(false);
			
			// The instance is kept so that cleanUp can destroy it.
			globalHighScoreInstance = (GameObject)Instantiate(globalHighScores);
			globalHighScoreInstance.GetComponent<TextMesh>().text = "Global High Scores";
			
			menuBackgroundRenderer.enabled = true;	
			
			endOfSinglePlayerLevelMenu.currentItem = firstItem;
			endOfSinglePlayerLevelMenu.updateTarget();
			
			// Here starRank holds a rank: 1 is the best band, 3 the worst, and 4 means none is
			// stored.
			int starRank = PlayerPrefs.GetInt("numStars_" + Application.loadedLevelName, 4);
			
			// Times above time3 store rank 4: no stars.
			if (gameController.finalGameTime <= levelProperties.time1)
			{
				PlayerPrefs.SetInt("numStars_" + Application.loadedLevelName, 1);
			}
			else if(gameController.finalGameTime > levelProperties.time1 && gameController.finalGameTime <= levelProperties.time2)
			{
				PlayerPrefs.SetInt("numStars_" + Application.loadedLevelName, 2);
			}
			else if(gameController.finalGameTime > levelProperties.time2 && gameController.finalGameTime <= levelProperties.time3)
			{
				PlayerPrefs.SetInt("numStars_" + Application.loadedLevelName, 3);
			}
			else
			{
				PlayerPrefs.SetInt("numStars_" + Application.loadedLevelName, 4);
			}
			
			// Reads back the rank just written. For example, with time1=30, time2=45, time3=60 and
			// a 50-second finish, the third branch stores rank 3, so 4-3=1 is offered as the best
			// star count, and startStars(1) shows one star.
			starRank = PlayerPrefs.GetInt("numStars_" + Application.loadedLevelName, 4);
			
			// topNumStars holds a star count (4 minus the rank) and is only ever raised, so a
			// slower later run never lowers the stored best.
			if(4 - starRank > PlayerPrefs.GetInt("topNumStars_" + Application.loadedLevelName, 0))
			{
				Debug.Log("SET");
				PlayerPrefs.SetInt("topNumStars_" + Application.loadedLevelName, 4 - starRank);
			}
			
			// Every finish marks the level completed, whatever its rank.
			PlayerPrefs.SetInt("levelCompleted_" + Application.loadedLevelName, 1);
			
			// Rank 1 shows three stars and also hides TimeToBeatStatic if it exists; rank 4 starts
			// no star animation.
			if(starRank == 1)
			{   
				StartCoroutine(startStars(3));
				
				if(GameObject.Find("TimeToBeatStatic"))
					GameObject.Find("TimeToBeatStatic").SetActive(false);
			}
			
			if(starRank == 2)
			{   
				StartCoroutine(startStars(2));
			}
			
			if(starRank == 3)
			{   
				StartCoroutine(startStars(1));
			}
			
			// Selection is enabled only after firstItem has been made current.
			endOfSinglePlayerLevelMenu.selectEnabled = true;
		}
		else if(!gameController.gameOver && endOfSinglePlayerLevelMenuGameObject.activeSelf)
		{
			// When gameOver clears while the menu is still up, selection is reset to firstItem and
			// the menu is hidden, so the next finish opens it fresh through the block above.
			endOfSinglePlayerLevelMenu.currentItem = firstItem;
			endOfSinglePlayerLevelMenu.updateTarget();
			
			endOfSinglePlayerLevelMenuGameObject.SetActive(false);
		}
		
		if(!GameController.instance || !endOfSinglePlayerLevelMenu.gameObject.activeInHierarchy) return;
	}
	
	/// <summary>
	/// Starts the title and time animation at once, then after 0.8 s reveals stars 0.5 s apart in
	/// the order star3, star2, star1; numberOfStars 2 shows only star3 and star2. Each reveal fires
	/// its sound event, shakes the main camera through CameraScrolling, and sets that star's start
	/// time so Update scales it for two seconds.
	/// </summary>
	private IEnumerator startStars(int numberOfStars)
	{
		beginAnimationZeroTime = Time.time;
		yield return new WaitForSeconds(0.8f);
				
		float minRadius = 0.2f;
		float maxRadius = 0.8f;
		float shakeInterval = .05f;
		float duration = 0.1f;
		float fallOff = 0.2f;
		
		if(numberOfStars > 0)	
		{
			MasterAudio.FireCustomEvent("GainStar1");
			star3AnimationZeroTime = Time.time;
			StartCoroutine(Camera.main.GetComponent<CameraScrolling>().shakeScreen(minRadius, maxRadius, shakeInterval, duration, fallOff));
			
			star3.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}
		
		if(numberOfStars > 1)	
		{
			MasterAudio.FireCustomEvent("GainStar2");
			star2AnimationZeroTime = Time.time;
			StartCoroutine(Camera.main.GetComponent<CameraScrolling>().shakeScreen(minRadius, maxRadius, shakeInterval, duration, fallOff));
			
			star2.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}
		
		if(numberOfStars > 2)	
		{
			MasterAudio.FireCustomEvent("GainStar3");
			star1AnimationZeroTime = Time.time;
			StartCoroutine(Camera.main.GetComponent<CameraScrolling>().shakeScreen(minRadius, maxRadius, shakeInterval, duration, fallOff));
			
			star1.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	private IEnumerator continuousStars(GameObject star, GameObject starOutline)
	{
		float number = 0.6f;
		float seconds = 0.05f;
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds / 4);
		star.transform.localScale = star.transform.localScale + new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale + new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds);
		star.transform.localScale = star.transform.localScale - new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale - new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds);
		star.transform.localScale = star.transform.localScale - new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale - new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds);
		star.transform.localScale = star.transform.localScale - new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale - new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds);
		star.transform.localScale = star.transform.localScale - new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale - new Vector3(number, number, number);
		
		
		yield return new WaitForSeconds(seconds);
		star.transform.localScale = star.transform.localScale - new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale - new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds);
		star.transform.localScale = star.transform.localScale - new Vector3(number, number, number); 
		starOutline.transform.localScale = starOutline.transform.localScale - new Vector3(number, number, number);
		
		yield return new WaitForSeconds(seconds);
	}
	
	/// <summary>
	/// Hides the background that opening the menu enabled and destroys the high-score text instance
	/// created there.
	/// </summary>
	public void cleanUp()
	{
		menuBackgroundRenderer.enabled = false;
		Destroy(globalHighScoreInstance);
	}
}
