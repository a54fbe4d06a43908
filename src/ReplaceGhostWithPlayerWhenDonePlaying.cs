/*
 * In single-player, points every local player's camera target at a ghost and stops its tracking,
 * gives the ghost the first local player's color, and waits for the ghost's playback to start and
 * then end. It then restores tracking and places each local player at the ghost's last pose.
 */
using UnityEngine;
using System.Collections;

public class ReplaceGhostWithPlayerWhenDonePlaying : MonoBehaviour {
    public GameObject singleplayerSpawnPoint;
    public Player ghostPlayer;
    void Start() {
        if (GameController.instance.isSinglePlayer) {
            StartCoroutine(movePlayerIntoPlaceEventually());
        }
    }

    IEnumerator startSingleplayer() {
        yield return new WaitForSeconds(0.5f);
        Player.localPlayers[0].transform.position = singleplayerSpawnPoint.transform.position;
    }
    IEnumerator movePlayerIntoPlaceEventually() {
        Vector3 lastPos = Vector3.zero;
        Quaternion lastRotation = Quaternion.identity;
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < Player.localPlayers.Length; i++) {
            Player.localPlayers[i].cameraTarget.transform.position = ghostPlayer.transform.position;
            Player.localPlayers[i].cameraTarget.GetComponent<TrackPlayerIfNotDead>().stopTracking = true;
        }
        ghostPlayer.setColor(Player.localPlayers[0].playerColor);
        // Waiting for playback to begin first keeps a ghost that has not yet started from being
        // taken as finished.
        while (ghostPlayer.isPlayerPlaybackActive == false) {
            yield return new WaitForEndOfFrame();
        }
        // The pose is saved every frame, so after the loop it holds the last frame in which
        // playback was still active.
        while (ghostPlayer.isPlayerPlaybackActive == true) {
            lastPos = ghostPlayer.transform.position;
            lastRotation = ghostPlayer.transform.rotation;
            yield return new WaitForEndOfFrame();
        }
        for (int i = 0; i < Player.localPlayers.Length; i++) {
            Player.localPlayers[i].cameraTarget.GetComponent<TrackPlayerIfNotDead>().stopTracking = false;
            Player.localPlayers[i].transform.position = lastPos;
            Player.localPlayers[i].transform.rotation = lastRotation;
        }
    }
}
