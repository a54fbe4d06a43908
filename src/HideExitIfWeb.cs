using UnityEngine;

/// <summary>
/// In web builds this item is hidden and options links straight to the greenlight button.
/// </summary>
public class HideExitIfWeb : MonoBehaviour
{
	public Whale.MenuItem options;
	public Whale.MenuItem greenlightButton;
	// Use this for initialization
	void Start ()
	{
		if(Application.isWebPlayer)
		{
			options.down =  greenlightButton;
			greenlightButton.up = options;
			gameObject.SetActive(false);
		}
		
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
