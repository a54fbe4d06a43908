/*
 * Shared enums and small types: game modes, controller kinds, snake states, a log message with its
 * severity, and the interface for receivers of named custom events.
 */
using UnityEngine;

/// <summary>
/// ScoreBoard uses Points, Basketball, Kills and DynamicPoints to choose the shown score, and Race
/// to hide per-player and team figures.
/// </summary>
public enum GameType : int
{
    Points,
    Deaths,
    Kills,
    Race,
    Basketball,
    DynamicPoints
}

public interface ICustomEventReceiver {
	#region non-Inspector methods
	
	void CheckForIllegalCustomEvents();
	void ReceiveEvent(string customEventName);
	bool SubscribesToEvent(string customEventName);
	void RegisterReceiver();
	void UnregisterReceiver();

	#endregion
}

#region some enums
namespace Whale {
	public enum ControllerType  : int {
		NONE,
		XBOX_WINDOWS,
		XBOX_MAC,
		PS3_MAC,
		PS3_WINDOWS,
		LOGITECH_DUAL_ACTION,
		PRO_EX,
		OTHER
	}
}

public enum SnakeState : int {
	RESTING,
	ABOUT_TO_ATTACK,
	ATTACKING
}

namespace InControl {
	public enum LogMessageType
	{
		Info = 0,
		Warning = 1,
		Error = 2
	}
}

namespace InControl {
	public struct LogMessage
	{
		public string text;
		public LogMessageType type;
	}
}
#endregion
