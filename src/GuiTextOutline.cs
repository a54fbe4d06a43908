/*
 * Outlines this object's GUIText with numberOfCopies child copies in outlineColor, spaced evenly
 * on a circle of borderOffsetWorldSpace pixels around its pixelOffset. Awake builds the copies
 * from the parent's settings, and Update keeps their enabled state in step with the parent.
 * updateOutline must be called after the parent's text changes to copy the new text, colour, size
 * and offsets.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class GuiTextOutline : MonoBehaviour {
	public Color outlineColor;
	public int numberOfCopies = 8;
    public float borderOffsetWorldSpace = 1.5f;
	
	private List< GUIText > texts =  new List< GUIText >();
	private string originalText;
	private GUIText parentGUIText;
        
    private bool outlineEnabled = true;
 
    void Awake()
	{
		parentGUIText = GetComponent< GUIText >();
		
		float xOffset = parentGUIText.pixelOffset.x;
        float yOffset = parentGUIText.pixelOffset.y;

        for (int i = 0; i < numberOfCopies; i++)
        {
            // Angles start straight above and step around the circle: with 8 copies and an offset
            // of 1.5, copy 2 has angle π/2 and sits 1.5 pixels right of the parent's offset.
            float angle = 2.0f * Mathf.PI * i / numberOfCopies;
            float x = xOffset + borderOffsetWorldSpace* Mathf.Sin(angle);
            float y = yOffset + borderOffsetWorldSpace * Mathf.Cos(angle);

            GameObject textGo = new GameObject();
            textGo.transform.parent = gameObject.transform;
            // Copies share the parent's position and differ only in z, so pixelOffset alone sets
            // their displacement.
            textGo.transform.localPosition = new Vector3(0,0, -.5f);
            GUIText newText = textGo.AddComponent< GUIText >();

            newText.color = outlineColor;
            newText.pixelOffset = new Vector2(x, y);
            newText.text = parentGUIText.text;
            newText.richText = parentGUIText.richText;

            newText.alignment = parentGUIText.alignment;
            newText.anchor = parentGUIText.anchor;
            newText.font = parentGUIText.font;
            newText.fontSize = parentGUIText.fontSize;
            newText.fontStyle = parentGUIText.fontStyle;
            newText.tabSize = parentGUIText.tabSize;

            texts.Add(newText);
        }
    }

    void Update()
	{
        // outlineEnabled records the last applied state, so the copies are switched only when the
        // parent's enabled flag changes.
        if(!parentGUIText.enabled && outlineEnabled)
            disableOutline();
        else if(parentGUIText.enabled && !outlineEnabled)
            enableOutline();
	}
	
	public void disableOutline()
	{
        outlineEnabled = false;
        foreach (GUIText text in texts)
		{
            text.enabled = false;
		}
	}

    public void enableOutline()
    {
        outlineEnabled = true;
        foreach (GUIText text in texts)
        {
            text.enabled = true;
        }
    }
	
	public void updateOutline()
	{
        if (parentGUIText == null)
            return;

		string currentText = parentGUIText.text;
		
		float xOffset = parentGUIText.pixelOffset.x;
        float yOffset = parentGUIText.pixelOffset.y;

		int count = 0;
		
		// Offsets are recomputed in list order from the current numberOfCopies and border offset;
		// the font, anchor and style copied in Awake are not refreshed here.
		foreach (GUIText text in texts)
        {
			
			float angle = 2.0f * Mathf.PI * count / numberOfCopies;
			float x = xOffset + borderOffsetWorldSpace* Mathf.Sin(angle);
			float y = yOffset + borderOffsetWorldSpace * Mathf.Cos(angle);
			
            text.text = currentText;
        	text.color = outlineColor;
			text.fontSize = parentGUIText.fontSize;
			text.pixelOffset = new Vector2(x, y);
			
			count++;
        }
	}
}
