using UnityEngine;

public class HitSound : MonoBehaviour {
		/// <summary>
		/// These hold per-event audio sources, with their starting volumes kept alongside.
		/// </summary>
		public AudioSource collisionMyPlayer;//private for the object to collide with
		public AudioSource triggerMyPlayer;//private for the object to trigger
		public AudioSource collisionOtherPlayers;//public for the object to collide with
		public AudioSource triggerOtherPlayers;//public for the object to trigger
		
		public AudioSource collisionMyHooks;
		public AudioSource triggerMyHooks;
		public AudioSource collisionOtherHooks;
		public AudioSource triggerOtherHooks;
		
		float startingVolumeCollisionMyPLayer;
		float startingVolumeTriggerMyPlayer;
		float startingVolumeCollisionOtherPlayers;
		float startingVolumeTriggerOtherPlayers;
		
		float startingVolumeCollisionMyHooks;
		float startingVolumeTriggerMyHooks;
		float startingVolumeCollisionOtherHooks;
		float startingVolumeTriggerOtherHooks;
}
