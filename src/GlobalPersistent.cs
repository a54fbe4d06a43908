using UnityEngine;
using System.Collections;

/// <summary>
/// Lives across scene loads, sets up input on the first scene, and reports session start and end to
/// the web service unless on mobile.
/// </summary>
public class GlobalPersistent : MonoBehaviour
{
	public const int VERSION = 3;
	const string BASE_PATH = "../grabblesHostIP.txt";
	
	public static GlobalPersistent instance;
	
	public Recording highScoreRecording;


	//This is so we can track if this is the first scene, so we know if the InputManager needs to be updated.
	[System.NonSerialized]
	public bool inputInitialized;
	
	
	//This keeps track of if there are any joysticks, so the credits can make use of the axis input to scroll.
	[System.NonSerialized]
	public bool hasJoysticks;
	
	public string lastLoadedScene = "MainMenu";
	public string previousScene = "MainMenu";
	
	
	[System.NonSerialized]
	public bool analyticsEnabled = true;
	
	IEnumerator Start ()
	{

		// The key is cleared on every start, so the mode never carries over between launches.
		PlayerPrefs.DeleteKey ("CampaignMode");
		PlayerPrefs.Save ();
		//Initialize the InputManager if this is the first level
		if (FindObjectOfType<GameController> () == null) {
			if (Application.platform != RuntimePlatform.IPhonePlayer 
				&& Application.platform != RuntimePlatform.Android) {
				InControl.InputManager.EnableXInput = true;
				InControl.InputManager.Setup ();
			}
		
			inputInitialized = true;
			
			hasJoysticks = Input.GetJoystickNames ().Length != 0;

		}
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android) {
		
			// Mobile builds never report sessions or download recordings.
			analyticsEnabled = false;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
		if (analyticsEnabled) {

			print ("Analytics enabled!");
			WWWForm form = new WWWForm ();
			form.AddField ("ip", 
			               Network.player.ipAddress);
			form.AddField ("name", PlayerPrefs.GetString ("playerName", "J. Doe"));
			WWW w = new WWW (@"http://games.example/services/startSession.php", form);
			yield return w;
			if (!string.IsNullOrEmpty (w.error)) {
				
				print (w.error);
			}
		}
	}
	void Update ()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer
			&& Application.platform != RuntimePlatform.Android) {
			InControl.InputManager.Update ();
		}
	}

	private void OnApplicationQuit ()
	{

		if (analyticsEnabled) {
			WWWForm form = new WWWForm ();
			form.AddField ("ip", Network.player.ipAddress);
			form.AddField ("name", PlayerPrefs.GetString ("playerName", "J. Doe"));
			WWW w = new	 WWW (@"http://games.example/services/endSession.php", form);

		
			//This isn't neccecary in the editor, as playmaker doesn't let you exit play
			//	Unless you did so accidentally.
			//		So we do it a little jankily here
			for (int i = 0; i < 10000 && !w.isDone; i++) {
				
			}
			if (!string.IsNullOrEmpty (w.error)) {
				print (w.error);
			} else {
		
			}
		}

	}

}
