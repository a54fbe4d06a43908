/*
 * Draws an editable GUI text field over this object's renderer and stores the typed text in value.
 * The screen rectangle is rebuilt from the GUI camera in every OnGUI, as for the slider.
 */
using UnityEngine;

public class TextField : MonoBehaviour
{
    private Rect bounds;
    public GUISkin skin;
    public string value = string.Empty;
    Camera guiCamera;
    GUIStyle textFieldStyle;

    void Start()
    {
        guiCamera = GameObject.FindGameObjectWithTag("GUICamera").camera;
    }

    void OnGUI()
    {
        if (textFieldStyle == null)
        {
            // Copied from the skin once, so the font size change below does not alter the shared
            // skin.
            textFieldStyle = new GUIStyle(skin.textField);
        }

        Vector3 topLeft =
            guiCamera.WorldToScreenPoint(transform.position + Vector3.up*renderer.bounds.size.y/2f -
                                            Vector3.right*renderer.bounds.size.x/2f);
        topLeft.y = Screen.height - topLeft.y;
        Vector3 boundsSize = guiCamera.WorldToScreenPoint(renderer.bounds.size) - guiCamera.WorldToScreenPoint(Vector3.zero);
        bounds = new Rect(topLeft.x, topLeft.y, boundsSize.x, boundsSize.y);

        // Font size follows screen height: 720 pixels gives 24, 1080 gives 36.
        textFieldStyle.fontSize = (int)(Screen.height/30f);
        value = GUI.TextField(bounds, value, textFieldStyle);

    }
}
