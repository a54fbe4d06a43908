/*
 * When its collider is clicked, it seeds Random from the stored randomSeed, stores the menu item's
 * altValue or value as selectedLevel, destroys SinglePlayerMaps, saves and loads HighScore
 * additively.
 */
using UnityEngine;

public class GoToHighScores : MonoBehaviour
{
	private Calibration input;
	public Whale.MenuItem menuItem;
	
	// Use this for initialization
	void Start ()
	{
		input = Calibration.instances[0];
			
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Calibration.isMouseDownInCollider(collider))
		{
			Random.seed = PlayerPrefs.GetInt("randomSeed");
			
			// Range gives 0 to 99, halved to 0 to 49; for example, 37 gives 18, which is even, so
			// altValue is chosen.
			int random = Random.Range(0, 100) / 2;
			if (random % 2 == 0)
				PlayerPrefs.SetString("selectedLevel", menuItem.altValue);
			else
				PlayerPrefs.SetString("selectedLevel", menuItem.value);
			
			Destroy(GameObject.Find("SinglePlayerMaps"));
			PlayerPrefs.Save();
			
			Application.LoadLevelAdditive("HighScore");	
		}
	}
}
