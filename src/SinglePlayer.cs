/*
 * Sets up the single-player level-select screen. Start first writes PlayerPrefs keys for a
 * single-player race with no team play and no multiplayer host or join. It then reads the
 * per-level "levelCompleted_" and "topNumStars_" keys to show level items, hide veils and relink
 * the MenuItems' up, down, left and right neighbours, so navigation only reaches visible entries.
 * Normal maps unlock a bonus entry from a star total. Hard maps hide level1 and start on level2
 * when several input devices are connected or campaign mode is on.
 */
using UnityEngine;
using InControl;
using Whale;

public class SinglePlayer : MonoBehaviour {
	
	//Map that we go to
	public Whale.MenuItemSinglePlayerMap level1;
	public Whale.MenuItemSinglePlayerMap level2;
	public Whale.MenuItemSinglePlayerMap level3;
    public Whale.MenuItemSinglePlayerMap level4;
    public Whale.MenuItemSceneChange level5;

    public Whale.MenuItemGoBack back;

	//veil to hide selection
	public GameObject level2veil;
	public GameObject level3veil;
    public GameObject level4veil;
    public GameObject level5veil;
    public GameObject level5veil2;

    public TextMesh getStarsUnlock;
    public TextMesh getStarsUnlock2;
	
    int maxAttainedMapNumber;
	
	public bool isHardMaps;
	public GameObject multiplePeopleCannotPlayThisMap;

    /// <summary>
    /// Sum of the best star counts saved for level1, level2 and level4; level3 is not counted.
    /// </summary>
    int totalStars;

    public MenuSelect select;

    void Start() {
		// Written before any unlock logic, so later reads of these keys see a single-player race
		// with no team and no pending multiplayer host or join; Save writes them to disk at once.
		PlayerPrefs.SetInt("isSinglePlayer", 1);
		PlayerPrefs.SetInt("gameType", (int)GameType.Race);
		PlayerPrefs.SetInt("isTeam", 0);
        PlayerPrefs.SetInt("isTeamOnly", 0);
		PlayerPrefs.DeleteKey("joinMultiplayer");	
		PlayerPrefs.DeleteKey("hostMultiplayer");
		PlayerPrefs.Save();

        if (!isHardMaps)
        {
            // A level counts as completed only when its key holds exactly 1, and missing keys read
            // as 0. Unlocking level2 makes it the target of right and up from level1 and points
            // its left and down back. Its up and right are cleared, so navigation stops there
            // until a later block links it onward.
            if (PlayerPrefs.GetInt("levelCompleted_" + level1.value, 0) == 1)
            {
                level2veil.SetActive (false);
                level2.gameObject.SetActive( true );
                level1.right = level2;
                level1.up = level2;
                level2.up = null;
                level2.right = null;
                level2.left = level1;
                level2.down = level1;
            }
            // Completing level2 reveals level4, not level3, and links right from level2 to it;
            // down and right from level4 lead to the back item.
            if (PlayerPrefs.GetInt("levelCompleted_" + level2.value, 0) == 1)
            {
                level4veil.SetActive(false);
                level4.gameObject.SetActive(true);
                level2.right = level4;
                level4.down = back;
                level4.right = back;
            }
            if (PlayerPrefs.GetInt("levelCompleted_" + level4.value, 0) == 1)
            {
                //do nothing
            }


            // Example: 3 + 2 + 2 stars gives 7, so the labels read "Get 1" and "more star". With 6
            // the first reads "Get 2" and the second keeps the text it already had.
            totalStars = PlayerPrefs.GetInt("topNumStars_" + level1.value, 0) + PlayerPrefs.GetInt("topNumStars_" + level2.value, 0) + PlayerPrefs.GetInt("topNumStars_" + level4.value, 0);
            getStarsUnlock.text = "Get " + (8 - totalStars).ToString();
            if (totalStars == 7)
            {
                getStarsUnlock2.text = "more star";
            }
            // At 8 or more both labels are replaced, and the bonus item level5 is shown and
            // inserted between level4 and back, overriding the level4 links set above.
            if (totalStars >= 8)
            {
                getStarsUnlock.text = "Bonus";
                getStarsUnlock2.text = "Levels";
                level5.gameObject.SetActive(true);
                level5veil2.SetActive(false);
                level4.right = level5;
                level4.down = level5;
                level5.right = back;
                level5.down = back;
                back.left = level5;
            }

        } else
        {
            // Hard maps start with nothing right of or above level1 and nothing left of back, so
            // only the blocks below reopen those links.
            level1.up = null;
            level1.right = null;
            back.left = null;
            // With more than one input device, or CampaignMode set to 1, level1 is hidden, a
            // message is shown, and level2 and back link straight to each other.
            if (InControl.InputManager.Devices.Count > 1 || PlayerPrefs.GetInt("CampaignMode") == 1)
            {
                multiplePeopleCannotPlayThisMap.SetActive(true);
                level1.gameObject.SetActive(false);
                level2.left = back;
                level2.down = back;
                back.up = level2;
                back.right = level2;
            }
            // The same device and campaign conditions also unlock level2, so those players are not
            // left on the hidden level1.
            if (PlayerPrefs.GetInt("levelCompleted_" + level1.value, 0) == 1 || InControl.InputManager.Devices.Count > 1 || PlayerPrefs.GetInt("CampaignMode") == 1)
            {
                level2veil.SetActive(false);
                level2.gameObject.SetActive(true);
                level1.right = level2;
                level1.up = level2;
                level2.up = null;
                level2.right = null;
                level2.left = level1;
                level2.down = level1;

                if (InControl.InputManager.Devices.Count > 1)
                {
                    multiplePeopleCannotPlayThisMap.SetActive(true);
                    level1.gameObject.SetActive(false);
                    level2.left = back;
                    level2.down = back;
                }

                // isSelected is cleared on the old item before the menu moves its selection to
                // level2, so the old item does not stay marked.
                select.currentItem.isSelected = false;
                select.currentItem = level2;
                select.updateTarget();
            }
            if (PlayerPrefs.GetInt("levelCompleted_" + level2.value, 0) == 1)
            {
                level4veil.SetActive(false);
                level4.gameObject.SetActive(true);
                level2.right = level4;
                level4.down = back;
                level4.right = back;
            }
            // Runs last, so in these modes its links override those set by the level1 and level2
            // blocks above; right from level4 is also cleared.
            if (InControl.InputManager.Devices.Count > 1 || PlayerPrefs.GetInt("CampaignMode") == 1)
            {
                multiplePeopleCannotPlayThisMap.SetActive(true);
                level1.gameObject.SetActive(false);
                level2.left = back;
                level2.down = back;
                back.up = level2;
                back.right = level2;
                level4.right = null;
            }
        }
			
	}


    void Update()
    {
        //If player holds down r, b, and a at this menu, all levels unlock/are beat with 3 stars!
        if (Input.GetKey(KeyCode.B) && Input.GetKey(KeyCode.R) && Input.GetKey(KeyCode.A))
        {
            // Start reads these keys only once, so the unlocks show the next time this screen
            // starts; the level3 and level5 keys are not written.
            PlayerPrefs.SetInt("topNumStars_" + level1.value, 3);
            PlayerPrefs.SetInt("topNumStars_" + level2.value, 3);
            PlayerPrefs.SetInt("topNumStars_" + level4.value, 3);
            PlayerPrefs.SetInt("levelCompleted_" + level1.value, 1);
            PlayerPrefs.SetInt("levelCompleted_" + level2.value, 1);
            PlayerPrefs.SetInt("levelCompleted_" + level4.value, 1);
        }
    }

}
