/*
 * Shows the integer part of a Slider's value in a TextMesh and fires a MasterAudio custom event
 * whenever that integer changes between frames. It moves the text to a fixed position at 10 or
 * more.
 */
using UnityEngine;

public class SliderValue : MonoBehaviour
{
    private TextMesh text;
    public Slider slider;

    private int lastFrameValue;

    Vector3 tenPosition = new Vector3(-6.67f, -0.00999f, 0f);
    Vector3 otherPosition = new Vector3(-5.941135f, -0.00999f, 0f);

    public void Start()
    {
        text = GetComponent<TextMesh>();
    }
    void Update()
    {
        if(text != null && slider != null)
        {
            // lastFrameValue starts at 0, so a slider that starts at a nonzero integer fires the
            // event on the first frame.
            if (lastFrameValue != (int)slider.value)
            {
                MasterAudio.FireCustomEvent("Horizontal slider value change");
            }
            lastFrameValue = (int)slider.value;

            text.text = ((int)slider.value).ToString();

            //Move text over if in double digits
            if (slider.value >= 10f)
            {
                transform.localPosition = tenPosition;
            }
            else
            {
                transform.localPosition = otherPosition;
            }
        }
    }
}
