using System.Linq;
using Xunit;

public class BootAndMenuTests {
	// A click leaves the splash at once, and the session start is posted.
	[Fact]
	public void ClickLeavesSplashAndSessionStartIsPosted() {
		using (RecordingServer server = new RecordingServer()) {
			string output = HostRun.Run("0.5 click; 0.6 show", server: server.Url);
			Assert.True(output.IndexOf("Loaded scene MainMenu") < output.IndexOf("-- show at 0.60"));
			Assert.Contains(server.Requests, r => r.StartsWith("/services/startSession.php?") && r.Contains("name=J. Doe"));
		}
	}

	// With no input the splash gives way to the menu after 2 s.
	[Fact]
	public void SplashMovesOnAfterTwoSeconds() {
		string output = HostRun.Run("1.9 show; 2.1 show");
		int menu = output.IndexOf("Loaded scene MenuTemplate");
		Assert.True(output.IndexOf("-- show at 1.90") < menu && menu < output.IndexOf("-- show at 2.10"));
		Assert.Contains("Loaded scene MainMenu", output);
	}

	// Arrows, WASD and mouse hover move the highlight; Return opens a menu and Esc returns.
	[Fact]
	public void HighlightMovesAndMenusOpenAndReturn() {
		string output = HostRun.Run("0.5 key Return; 1 key DownArrow; 1.1 show; 1.2 key S; 1.3 show; 1.4 key W; 1.5 show; " +
			"1.6 mouse 640 288; 1.7 show; 1.8 mouse 640 504; 1.9 key Return; 3 show; 3.1 key Escape; 3.5 show");
		Assert.Equal(new[] { "MultiplayerItem", "OptionsItem", "MultiplayerItem", "LinkItem", "Level1", "SinglePlayerItem" }, HostRun.Selections(output));
		Assert.Contains("Loaded scene SinglePlayerMaps", output);
	}

	// The exit item quits the run, and the session end is posted.
	[Fact]
	public void ExitItemQuitsAndPostsSessionEnd() {
		using (RecordingServer server = new RecordingServer()) {
			string output = HostRun.Run("0.5 key Return; 1 mouse 640 144; 1.1 click; 5 show", server: server.Url);
			Assert.DoesNotContain("-- show at 5", output);
			Assert.Contains(server.Requests, r => r.StartsWith("/services/endSession.php?"));
		}
	}
}
