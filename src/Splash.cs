/*
 * Runs the splash screen. Start logs whether the "Blob" shader is supported, seeds Unity's random
 * generator and starts a two-second timer. The timer, a mouse click or the positive button calls
 * transition. On the first call it loads a mobile demo level with single-player prefs on Android
 * or iPhone, otherwise MenuTemplate. alreadyCalled makes every later call return at once.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Splash : MonoBehaviour
{

    public Calibration buttons;

    float lastUpdateTime;

	public float fakeFixedUpdate;

	bool isOne;

    GlobalPersistent globalPersistent;

    bool alreadyCalled;

	void Start () {
        globalPersistent = GlobalPersistent.instance;

        bool shaderSupported = (Resources.Load ("Blob") as Shader).isSupported;
        Debug.Log ("Is shader supported?: " + shaderSupported);

        // The seed is the current second, 0 to 59. It is stored under "randomSeed" and Random.seed
        // is read back from that key.
        PlayerPrefs.SetInt ("randomSeed", DateTime.Now.Second);
        Random.seed = PlayerPrefs.GetInt ("randomSeed");
		StartCoroutine (transitionInABit ());
    }
	


    void Update() {

        if (Input.GetMouseButtonDown(0) || buttons.positiveButtonPressed) {
            transition();
        }
    }

    void transition()
    {
        if(alreadyCalled)
        {
            return;
        }

        alreadyCalled = true;

        // on an iPhone or Android, skip the menu and go right into the mobile demo level
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PlayerPrefs.SetInt("isSinglePlayer", 1);
            PlayerPrefs.SetInt("isTeam", 0);
            PlayerPrefs.SetInt("isTeamOnly", 0);
            PlayerPrefs.DeleteKey("hostMultiplayer");
            PlayerPrefs.DeleteKey("joinMultiplayer");
            PlayerPrefs.Save();
            Application.LoadLevel("DemoLevel1Mobile");
        }
        else
        {
            Application.LoadLevel("MenuTemplate");
        }
    }

    IEnumerator transitionInABit()
    {
        yield return new WaitForSeconds(2f);

        transition();
    }
}
