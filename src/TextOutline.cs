/*
 * Fakes an outline around a TextMesh with numberOfCopies child TextMeshes in outlineColor. The
 * copies are spaced evenly on a circle of radius borderOffsetWorldSpace and offset 0.2 along local
 * z. Awake creates them with the main text's font settings. Update hides or shows them with the
 * main renderer and rewrites their text, color, size and position when the main text changes. It
 * also runs in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TextOutline : MonoBehaviour
{
    public Color outlineColor = new Color(0f, 0f, 0f, 1f);
    public int numberOfCopies = 8;
	
	List<TextMesh> texts = new List<TextMesh> ();
	
    GameObject leftText;
    GameObject rightText;
    GameObject downText;
    GameObject upText;

    TextMesh leftTextMesh;
    TextMesh rightTextMesh;
    TextMesh downTextMesh;
    TextMesh upTextMesh;
	TextMesh thisTextMesh;

	bool alreadyOutlined = false;
	public float borderOffsetWorldSpace = 0.1f;

	bool outlineEnabled = true;

	// Use this for initialization
	void Awake ()
	{
        thisTextMesh = GetComponent<TextMesh>();

        if (thisTextMesh)
        {
            for (int copyIndex = 0; copyIndex < numberOfCopies; copyIndex++)
            {

                // Each copy is copyIndex/numberOfCopies of a full turn around the text. With 8
                // copies and offset 0.1, copy 0 sits at (0, 0.1), copy 2 at (0.1, 0) and copy 4 at
                // (0, -0.1).
                float coefficient = ((Mathf.PI * 2) * copyIndex) / (numberOfCopies);

                // adjust the text depending on the position
                float x = (borderOffsetWorldSpace) * Mathf.Sin(coefficient);
                float y = borderOffsetWorldSpace * Mathf.Cos(coefficient);

                GameObject instance = new GameObject();
                // Made anew at each Awake, also in the editor, so the copies are never saved with the scene.
                instance.hideFlags = HideFlags.DontSave;
                TextMesh instanceMesh = instance.AddComponent<TextMesh>();

                instance.transform.parent = gameObject.transform;
                instance.transform.localPosition = new Vector3(x, y, 0.2f);
                instance.layer = gameObject.layer;

                instanceMesh.text = thisTextMesh.text;
                instanceMesh.richText = thisTextMesh.richText;
                instanceMesh.font = thisTextMesh.font;
                instanceMesh.fontSize = thisTextMesh.fontSize;
                instanceMesh.fontStyle = thisTextMesh.fontStyle;
                instanceMesh.renderer.material = thisTextMesh.renderer.material;
                instanceMesh.alignment = thisTextMesh.alignment;
                instanceMesh.anchor = thisTextMesh.anchor;
                instanceMesh.characterSize = thisTextMesh.characterSize;
                instanceMesh.lineSpacing = thisTextMesh.lineSpacing;
                instanceMesh.offsetZ = thisTextMesh.offsetZ;
                instanceMesh.color = outlineColor;

                texts.Add(instanceMesh);
            }
        }
	}

	void Update(){

        if (thisTextMesh)
        {

            // outlineEnabled holds the last state applied, so the copies' renderers are switched
            // only when the main renderer's enabled state changes.
            if (!renderer.enabled && outlineEnabled)
            {
                disableOutline();
            }
            else if (renderer.enabled && !outlineEnabled)
            {
                enableOutline();
            }

            // Checking only the first copy is enough because updateOutline sets the text of every
            // copy together.
            if (thisTextMesh.text != texts[0].text)
            {
                updateOutline();
            }
        }

	}

	void disableOutline(){
		outlineEnabled = false;

		foreach(TextMesh instanceMesh in texts){
			instanceMesh.gameObject.renderer.enabled = false;
		}
	}

	void enableOutline()
	{
		outlineEnabled = true;

		foreach (TextMesh instanceMesh in texts)
		{
			instanceMesh.gameObject.renderer.enabled = true;
		}
	}

	void updateOutline(){
	
		// Only text, color, font size and position are refreshed; font, material and other
		// settings stay as copied in Awake.
		string text = thisTextMesh.text;
		int copyIndex = 0;
		foreach (TextMesh instanceMesh in texts){
			
			// Spacing uses the current numberOfCopies and borderOffsetWorldSpace, while the list
			// still holds the copies created in Awake.
			float coefficient = ((Mathf.PI * 2) * copyIndex) / (numberOfCopies);
			
			// adjust the text depending on the position
			float x = (borderOffsetWorldSpace)*Mathf.Sin(coefficient);
			float y = borderOffsetWorldSpace*Mathf.Cos(coefficient);

			instanceMesh.text = text;
			instanceMesh.color = outlineColor;
			instanceMesh.fontSize = thisTextMesh.fontSize;
			instanceMesh.gameObject.transform.localPosition = new Vector3(x, y, 0.2f);
			
			copyIndex++;
		}
	}

}
