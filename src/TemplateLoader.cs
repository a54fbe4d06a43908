/*
 * Sets up shared objects as a scene wakes: creates GlobalPersistent and Calibrations when no
 * GlobalPersistent exists, creates MasterAudio and a PlaylistController when none is registered,
 * and switches the playlist to the one named after the current scene. It then loads the Template
 * scene additively and, one frame end later, initialises the NetworkManager found by name.
 */
using UnityEngine;
using System.Collections;

public class TemplateLoader : MonoBehaviour
{

		void Awake ()
		{
				StartCoroutine (init ());
		}

		IEnumerator init ()
		{
				//if no persistent object, load one
				if (FindObjectOfType<GlobalPersistent> () == null) {
						Instantiate (Resources.Load ("GlobalPersistent"));
						Instantiate (Resources.Load ("Calibrations"));
				}

				//update playlist
                #region Playlist stuff
                PlaylistController playlistController;
                if (PlaylistController.Instances.Count == 0)
                {
                    Instantiate(Resources.Load("MasterAudio"));
                    playlistController = (Instantiate(Resources.Load("PlaylistController")) as GameObject).GetComponent<PlaylistController>();
                }
                else
                {
                    playlistController = PlaylistController.Instances[0];
                }
                #endregion
                playlistController.ChangePlaylist(Application.loadedLevelName, true);

				//load additive scene
				Application.LoadLevelAdditive ("Template");
				// The wait gives the additive load a chance to finish before the lookup below,
				// which needs an object named NetworkManager to exist.
				yield return new WaitForEndOfFrame ();

				//initialize network manager
				GameObject.Find ("NetworkManager").GetComponent<NetworkManager> ().init ();
		}
}
