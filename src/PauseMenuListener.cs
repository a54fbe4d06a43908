using UnityEngine;
using Whale;

/// <summary>
/// Trims the pause menu to the current mode on start, then rewires up/down links so navigation
/// skips the removed entries.
/// </summary>
public class PauseMenuListener : MonoBehaviour
{
    public Calibration buttons;
    public MenuSelect pauseMenu;
    public GameObject optionsMenu;
    public OptionsMenu optionsMenuScript;
 
    //hide some menu items if not single player
    void Start()
    {
        // Outside single player, MenuItem0 is removed and MenuItem1 becomes the first selected
        // entry.
        if (!GameController.instance.isSinglePlayer)
        {
            // Destroy takes effect at the end of the frame, so later FindChild calls in this
            // method can still find MenuItem0 and MenuItem1.
            Destroy(pauseMenu.transform.parent.FindChild("MenuItem0").gameObject);

            MenuItem menuItemRestart = pauseMenu.transform.parent.FindChild("MenuItem1").GetComponent<MenuItem>();
            MenuItem menuItemQuitMap = pauseMenu.transform.parent.FindChild("MenuItem3").GetComponent<MenuItem>();
            // The start item and current item must both move off the destroyed entry, or the
            // selection would point at a removed object.
            pauseMenu.startItem = pauseMenu.currentItem = menuItemRestart;
            pauseMenu.updateTarget();

            //just move after destroying previous item
            menuItemRestart.up = menuItemQuitMap;
            // MenuItem1 and MenuItem3 now link directly, so the removed entry is never reached.
            menuItemQuitMap.down = menuItemRestart;
        }

        //hide restart menu for certain gametypes
        if (GameController.instance.gameType != GameType.Race)
        {
            // Every game type except Race drops MenuItem1. This can run after the block above,
            // which relies on the deferred Destroy.
            Destroy(pauseMenu.transform.parent.FindChild("MenuItem1").gameObject);

            MenuItem menuItemOptions = pauseMenu.transform.parent.FindChild("MenuItem2").GetComponent<MenuItem>();
            MenuItem menuItemQuitMap = pauseMenu.transform.parent.FindChild("MenuItem3").GetComponent<MenuItem>();
            // MenuItem2 becomes the selection. With only two entries left, up and down on each
            // point to the other, so navigation wraps; in single player MenuItem0 is kept below.
            pauseMenu.startItem = pauseMenu.currentItem = menuItemOptions;
            pauseMenu.updateTarget();

            //just move after destroying previous item
            menuItemOptions.up = menuItemQuitMap;
            menuItemOptions.down = menuItemQuitMap;
            menuItemQuitMap.up = menuItemOptions;
            menuItemQuitMap.down = menuItemOptions;

            // In single player MenuItem0 stays, first and between MenuItem3 and MenuItem2.
            if (GameController.instance.isSinglePlayer)
            {
                MenuItem menuItemLastCheckpoint = pauseMenu.transform.parent.FindChild("MenuItem0").GetComponent<MenuItem>();
                pauseMenu.startItem = pauseMenu.currentItem = menuItemLastCheckpoint;
                pauseMenu.updateTarget();
                menuItemLastCheckpoint.up = menuItemQuitMap;
                menuItemLastCheckpoint.down = menuItemOptions;
                menuItemOptions.up = menuItemLastCheckpoint;
                menuItemQuitMap.down = menuItemLastCheckpoint;
            }
        }
    }
}
