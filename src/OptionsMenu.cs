/*
 * Loads and saves the player options: name, music and effects volumes, and a colour chosen in a
 * MenuSelect. Start fills the controls from PlayerPrefs and jumps colorSelector to the saved
 * index. savePrefs always writes the volumes, then writes the name and colour either to player 0's
 * keys or to the matching local player's suffixed keys, and pushes the colour to that player.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour
{
	public Slider slider1;
	public Slider slider2;
	public MenuSelect colorSelector;
	public TextField nameField;
	public MenuSelect menu;
	
	void Start()
	{
		menu = GetComponent<MenuSelect>();
	
		// If no name is saved, the field keeps its current text.
		nameField.value = PlayerPrefs.GetString("playerName", nameField.value);
		slider1.value = PlayerPrefs.GetFloat("musicVolume", 0.6f);
		slider2.value = PlayerPrefs.GetFloat("soundEffectsVolume", 0.6f);
		int colorIndex = PlayerPrefs.GetInt("colorIndex", 0);
		
		colorSelector.selectX( colorIndex );
		
		// Slot 0 is replaced by the last saved RGB and shown on the "Random" item. The array is
		// static, so the change lasts for the application's lifetime.
		colors[0] = new Color(PlayerPrefs.GetFloat("colorR", 0.3f), PlayerPrefs.GetFloat("colorG", 0.5f), PlayerPrefs.GetFloat("colorB", 0.5f));
		GameObject.Find("Random").renderer.material.color = colors[0];
	}
	
	static Color[] colors = {
		Color.white,
		Color.yellow,
		Color.green,
		Color.cyan,
		Color.blue,
		Color.magenta,
		Color.red,
		Color.black,
		Color.gray,
		Color.white
	};
	
	public void savePrefs()
	{
		PlayerPrefs.SetFloat("musicVolume", slider1.value);
		PlayerPrefs.SetFloat("soundEffectsVolume", slider2.value);
		
		// The name and colour apply to one local player: the one on the active device, or the only
		// one; player 0 uses unsuffixed keys. Outside a game there is no local player, and they go to
		// player 0's keys.
		if(!GameController.instance)
		{
			savePlayerPrefs("");
		}
		else
		{
			for(int i = 0; i < Player.localPlayers.Length; i++)
			{
				if(Player.localPlayers[i].controller.device == InControl.InputManager.ActiveDevice || Player.localPlayers.Length == 1)
				{
					// Player 2, for example, writes "playerName2" and "colorR2".
					savePlayerPrefs(i == 0 ? "" : "" + i);
					PlayerPrefs.Save();
					// Local-only games set the colour directly, while networked games send a
					// buffered RPC so peers that join later also receive it.
					if(GameController.instance && GameController.instance.isLocalOnly)
					{
						Player.localPlayers[i].setColor(colorSelector.currentItem.renderer.material.color.r, colorSelector.currentItem.renderer.material.color.g, colorSelector.currentItem.renderer.material.color.b);
					}
					else
					{
						Player.localPlayers[i].networkView.RPC("setColor", RPCMode.AllBuffered, colorSelector.currentItem.renderer.material.color.r, colorSelector.currentItem.renderer.material.color.g, colorSelector.currentItem.renderer.material.color.b);
					}
						
					break;
				}
			}
		}
	}

	/// <summary>
	/// The colour is read from the selected item's material, and its index is the one
	/// MenuSelect.Awake assigned.
	/// </summary>
	void savePlayerPrefs(string suffix)
	{
		PlayerPrefs.SetString("playerName" + suffix, nameField.value);
		PlayerPrefs.SetFloat("colorR" + suffix, colorSelector.currentItem.renderer.material.color.r);
		PlayerPrefs.SetFloat("colorG" + suffix, colorSelector.currentItem.renderer.material.color.g);
		PlayerPrefs.SetFloat("colorB" + suffix, colorSelector.currentItem.renderer.material.color.b);
		PlayerPrefs.SetInt("colorIndex" + suffix, colorSelector.currentItem.index);
	}
}
