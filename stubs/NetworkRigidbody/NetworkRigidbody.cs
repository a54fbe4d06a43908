// Replacement for the networking example's NetworkRigidbody script: the owner sends its rigidbody's state through
// its NetworkView; a remote copy keeps the received states, newest first, and moves its body to the state of
// interpolationBackTime ago (interpolated between two buffered states, or extrapolated from the newest).
using UnityEngine;

public class NetworkRigidbody : MonoBehaviour {
	public double interpolationBackTime = 0.1;
	public double extrapolationLimit = 0.5;

	struct State {
		public double timestamp;
		public Vector3 pos;
		public Vector3 velocity;
		public Quaternion rot;
		public Vector3 angularVelocity;
	}

	State[] m_BufferedState = new State[20];
	// How many entries of m_BufferedState hold a received state; zero forgets them all.
	public int m_TimestampCount;

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		if (stream.isWriting) {
			Vector3 pos = transform.position;
			Quaternion rot = transform.rotation;
			Vector3 velocity = rigidbody.velocity;
			Vector3 angularVelocity = rigidbody.angularVelocity;
			stream.Serialize(ref pos);
			stream.Serialize(ref velocity);
			stream.Serialize(ref rot);
			stream.Serialize(ref angularVelocity);
		} else {
			State state = new State();
			stream.Serialize(ref state.pos);
			stream.Serialize(ref state.velocity);
			stream.Serialize(ref state.rot);
			stream.Serialize(ref state.angularVelocity);
			state.timestamp = info.timestamp;
			for (int i = m_BufferedState.Length - 1; i >= 1; i--) {
				m_BufferedState[i] = m_BufferedState[i - 1];
			}
			m_BufferedState[0] = state;
			m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
		}
	}

	void Update() {
		if (m_TimestampCount == 0 || networkView == null || networkView.isMine) {
			return;
		}
		double interpolationTime = Network.time - interpolationBackTime;
		if (m_BufferedState[0].timestamp > interpolationTime) {
			for (int i = 0; i < m_TimestampCount; i++) {
				if (m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1) {
					State newer = m_BufferedState[Mathf.Max(i - 1, 0)];
					State older = m_BufferedState[i];
					double length = newer.timestamp - older.timestamp;
					float t = length > 0.0001 ? (float)((interpolationTime - older.timestamp) / length) : 0f;
					transform.position = Vector3.Lerp(older.pos, newer.pos, t);
					transform.rotation = Quaternion.Slerp(older.rot, newer.rot, t);
					return;
				}
			}
		} else {
			State latest = m_BufferedState[0];
			float extrapolationLength = (float)(interpolationTime - latest.timestamp);
			if (extrapolationLength < extrapolationLimit) {
				transform.position = latest.pos + latest.velocity * extrapolationLength;
				transform.rotation = latest.rot;
				rigidbody.velocity = latest.velocity;
				rigidbody.angularVelocity = latest.angularVelocity;
			}
		}
	}
}
