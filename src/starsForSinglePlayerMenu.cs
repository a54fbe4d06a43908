/*
 * At Start, turns on one to three star objects from the best star count saved in PlayerPrefs for
 * the linked map; a count of 0 or no saved key shows none, and counts above 3 show three. Stars
 * are never turned off here.
 */
using UnityEngine;

public class starsForSinglePlayerMenu : MonoBehaviour
{
		public Whale.MenuItemSinglePlayerMap linkedMap;
		public GameObject star1;
		public GameObject star2;
		public GameObject star3;

		// Use this for initialization
		void Start ()
		{
				int starCount = PlayerPrefs.GetInt ("topNumStars_" + linkedMap.value, 0);
				Debug.Log ("topnumStars " + starCount);
				if (starCount > 0) {
						star1.SetActive (true);
				}
				if (starCount > 1) {
						star2.SetActive (true);
				}
				if (starCount > 2) {
						star3.SetActive (true);
				}
		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}
}
