/*
 * Pre-builds a fixed ring of splat objects per type so splats are reused rather than created
 * during play. Awake loads Resources prefabs Splat1 up to SplatN and makes splatPoolSize inactive
 * copies of each under this object; getSplat hands out the next copy of a type, activates it and
 * advances a wrapping index, so the oldest splat is recycled once all are used.
 */
using UnityEngine;

class SplatPool : MonoBehaviour
{
		public static SplatPool instance;
		public static Vector3 sixsixsix = new Vector3 (-666, -666, -666);

		public int splatPoolSize = 10;
		public int numSplatTypes = 3;
		private GameObject[,] splatPool;
		private int[] currentSplatIndex;

		void Awake ()
		{
				instance = this;

				splatPool = new GameObject[numSplatTypes, splatPoolSize];
				currentSplatIndex = new int[numSplatTypes];

				for (int i = 0; i < numSplatTypes; i++) {
						Object splatResource = Resources.Load ("Splat" + (i + 1));

						for (int j = 0; j < splatPoolSize; j++) {
								GameObject splatObject = (GameObject)Instantiate (splatResource, sixsixsix, Quaternion.identity);
								splatObject.transform.parent = this.transform;
								splatObject.SetActive (false);
								splatPool [i, j] = splatObject;
						}
				}
		}

		public static GameObject getSplat (int type)
		{
				// Returns null when the slot is empty; with pool size 10 the eleventh request for
				// a type returns the first object again.
				GameObject splat = instance.splatPool [type, instance.currentSplatIndex [type]];

				
				if (!splat) { //not loaded yet
						return null;
				}
		
				splat.SetActive (true);
				instance.currentSplatIndex [type]++;
				if (instance.currentSplatIndex [type] == instance.splatPoolSize) {//at end
						instance.currentSplatIndex [type] = 0;
				}
				return splat;
		}
}
