/*
 * Draws a horizontal GUI slider over this object's renderer and changes its float value from
 * joystick, d-pad, keyboard and mouse. Update acts only while the slider sits in the menu's
 * current item, or when there is no menu or current item. It builds a delta from held analog input
 * scaled by real elapsed time and from key presses; in the multiplayer game options menu, stick
 * flicks also move whole steps. It then clamps the value to minValue..maxValue. OnGUI rebuilds the
 * screen rectangle each frame, maps mouse presses inside it to a value, and draws the slider.
 */
using UnityEngine;
using System.Collections;

public class Slider : MonoBehaviour
{
    /// <summary>
    /// Found by tag in Start and used by every OnGUI, so an object tagged "GUICamera" with a camera
    /// must exist.
    /// </summary>
    private Camera guiCamera = null;
    /// <summary>
    /// Screen rectangle in GUI coordinates, with y growing downward, rebuilt in every OnGUI.
    /// </summary>
    private Rect bounds = new Rect();
    public GUISkin skin;
    /// <summary>
    /// Any Update that passes the selection check clamps this to minValue..maxValue, so with the
    /// defaults the initial 2 becomes 1.
    /// </summary>
    public float value = 2;
    public float minValue = 0;
    public float maxValue = 1;

    public bool snap = false;

    private float sliderMovingRightStartTime;
    private float sliderMovingLeftStartTime;

    private float lastUpdateTime;
    public float keyboardRepeatDelay = 0.2f;
    public float keyboardIncrement = 1;
    /// <summary>
    /// Units per real second for held input. At 60 frames per second deltaTime is about 0.0167, so
    /// each frame adds about 0.167.
    /// </summary>
    public float movementSpeed = 1 * 10;
    /// <summary>
    /// Time.time of the last whole-step flick. Held analog movement waits movedTimeMin seconds
    /// after it, so a flick that is kept pressed does not also drift.
    /// </summary>
    public float movedZeroTime = 0;
    /// <summary>
    /// Time.time at which continuous movement last crossed an integer; flicks are ignored for 0.1 s
    /// after it.
    /// </summary>
    public float otherMovedZeroTime = 0;

    /// <summary>
    /// Cleared by a flick and set again once the stick returns inside -0.2..0.2, so each push gives
    /// only one step.
    /// </summary>
    public bool hasResetJoyStickRight = true;
    public bool hasResetJoyStickLeft = true;

    private float lastMoveTime;
    public float movedTimeMin = 0.4f;
    private float keypressStartTime;

    public MenuSelect menu;

    /// <summary>
    /// Set in Start when any object named MultiplayerGameOptionsMenu exists in the scene; it
    /// enables the flick handling in Update.
    /// </summary>
    private bool isMultiplayerGameOptions = false;

    void Start()
    {
        guiCamera = GameObject.FindGameObjectWithTag("GUICamera").camera;
        StartCoroutine(init());

        if(GameObject.Find("MultiplayerGameOptionsMenu"))
        {
            isMultiplayerGameOptions = true;
        }
    }

    /// <summary>
    /// Checks once per fixed-update step until a GameObject named Selection exists, then ends.
    /// </summary>
    IEnumerator init()
    {
        GameObject buttonObj = GameObject.Find("Selection");

        while (buttonObj == null)
        {
            yield return new WaitForFixedUpdate();
            buttonObj = GameObject.Find("Selection");
        }
    }

    void Update()
    {
        if(isMultiplayerGameOptions)
        {
            // Runs before the selection check, so the sticks are re-armed even while another menu
            // item is selected.
            if (Calibration.getValueAny("leftJoystickHorizontal") < 0.2f && Calibration.getValueAny("leftJoystickHorizontal") > -0.2f)
            {
                hasResetJoyStickLeft = true;
            }
            if (Calibration.getValueAny("rightJoystickHorizontal") < 0.2f && Calibration.getValueAny("rightJoystickHorizontal") > -0.2f)
            {
                hasResetJoyStickRight = true;
            }
        }

        // Uses real time rather than Time.time, so the step size does not depend on
        // Time.timeScale.
        float deltaTime = Time.realtimeSinceStartup - lastUpdateTime;

        // only update the slider when it is the selected item
        if (menu && menu.currentItem && menu.currentItem.GetComponentInChildren<Slider>() != this)
        {
            // The timestamp is refreshed while skipped; otherwise the first frame after
            // reselection would get a deltaTime covering the whole skipped time and jump.
            lastUpdateTime = Time.realtimeSinceStartup;
            return;
        }

        float delta = 0f;

        if (isMultiplayerGameOptions)
        {
            // A push past 0.9 on a re-armed stick moves one whole step from the truncated value.
            // For example, 3.7 becomes 4 when pushed right and 2 when pushed left.
            if (Calibration.getValueAny("rightJoystickHorizontal") > 0.9f || Calibration.getValueAny("rightJoystickHorizontal") < -0.9f)
            {
                if (hasResetJoyStickRight && Time.time - otherMovedZeroTime > 0.1f)
                {
                    hasResetJoyStickRight = false;
                    movedZeroTime = Time.time;
                    if (Calibration.getValueAny("rightJoystickHorizontal") > 0.9f)
                    {
                        value = (int)value + 1;
                    }
                    else
                    {
                        value = (int)value - 1;
                    }
                    // Skips the remaining analog checks so a frame applies only one step; keyboard
                    // input and clamping still run.
                    goto skip;
                }
            }

            if (Calibration.getValueAny("leftJoystickHorizontal") > 0.9f || Calibration.getValueAny("leftJoystickHorizontal") < -0.9f)
            {
                if (hasResetJoyStickLeft && Time.time - otherMovedZeroTime > 0.1f)
                {
                    movedZeroTime = Time.time;
                    hasResetJoyStickLeft = false;
                    if (Calibration.getValueAny("leftJoystickHorizontal") > 0.9f)
                    {
                        value = (int)value + 1;
                    }
                    else
                    {
                        value = (int)value - 1;
                    }
                    goto skip;
                }
            }

             // A push past 0.5 on any stick or the d-pad moves the value continuously, but only
             // once movedTimeMin (0.4 s by default) has passed since the last flick.
             if (Calibration.getValueAny("leftJoystickHorizontal") >= 0.5f || Calibration.getValueAny("rightJoystickHorizontal") >= 0.5f || Calibration.getValueAny("dPadHorizontal") >= 0.5f)
             {
                 if (Time.time - movedZeroTime > movedTimeMin)
                 {
                    delta = deltaTime * movementSpeed;

                    // When this frame's movement crosses an integer, for example from 2.95 with
                    // delta 0.17, the time is recorded. A flick within the next 0.1 s is then
                    // ignored, so one push does not move two steps.
                    if ((int)value < (int)(value + delta)) // if delta causes int to go up
                    {
                        otherMovedZeroTime = Time.time;
                    }
                     goto skip;
                }
            }

            if (Calibration.getValueAny("leftJoystickHorizontal") <= -0.5f || Calibration.getValueAny("rightJoystickHorizontal") <= -0.5f || Calibration.getValueAny("dPadHorizontal") <= -0.5f)
            {
                if (Time.time - movedZeroTime > movedTimeMin)
                {
                    delta = -deltaTime * movementSpeed;

                    if ((int)value > (int)(value + delta)) // if delta causes int to go down
                    {
                        otherMovedZeroTime = Time.time;
                    }
                }
            }

            skip:;

        } else
        {

            // Outside the multiplayer options menu there are no flicks, only the same held
            // movement.
            if (Calibration.getValueAny("leftJoystickHorizontal") >= 0.5f || Calibration.getValueAny("rightJoystickHorizontal") >= 0.5f || Calibration.getValueAny("dPadHorizontal") >= 0.5f)
            {
                if (Time.time - movedZeroTime > movedTimeMin)
                {
                    delta = deltaTime * movementSpeed;

                    if ((int)value < (int)(value + delta)) // if delta causes int to go up
                    {
                        otherMovedZeroTime = Time.time;
                    }
                    goto skip;
                }
            }

            if (Calibration.getValueAny("leftJoystickHorizontal") <= -0.5f || Calibration.getValueAny("rightJoystickHorizontal") <= -0.5f || Calibration.getValueAny("dPadHorizontal") <= -0.5f)
            {
                if (Time.time - movedZeroTime > movedTimeMin)
                {
                    delta = -deltaTime * movementSpeed;

                    if ((int)value > (int)(value + delta)) // if delta causes int to go down
                    {
                        otherMovedZeroTime = Time.time;
                    }
                }
            }

            skip:;

        }

        // A key delta replaces this frame's joystick delta rather than adding to it, and left is
        // checked after right, so left wins when both are held. The first press moves exactly
        // keyboardIncrement. Holding the key past keyboardRepeatDelay switches to continuous
        // movement, e.g. +1 at once, then about 10 per second after 0.2 s.
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            keypressStartTime = Time.realtimeSinceStartup;
            delta = keyboardIncrement;
        }
        else
            if (Time.realtimeSinceStartup - keypressStartTime > keyboardRepeatDelay)
            {
            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
                delta = deltaTime * movementSpeed;
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            keypressStartTime = Time.realtimeSinceStartup;
            delta = -keyboardIncrement;
        }
        else
            if (Time.realtimeSinceStartup - keypressStartTime > keyboardRepeatDelay)
            {
            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                delta = deltaTime * -movementSpeed;
		}

        value = Mathf.Clamp(value + delta, minValue, maxValue);
        lastUpdateTime = Time.realtimeSinceStartup;
    }
    void OnGUI()
    {
        // Projects the world-space top-left corner of the renderer bounds to the screen. The y
        // flip turns bottom-up screen coordinates into GUI's top-down ones.
        Vector3 topLeft =
            guiCamera.WorldToScreenPoint(transform.position + Vector3.up * renderer.bounds.size.y / 2f -
                                            Vector3.right * renderer.bounds.size.x / 2f);
        topLeft.y = Screen.height - topLeft.y;
        // Projects the bounds size as if it were a point and subtracts the projected world origin
        // to get a width and height in pixels.
        Vector3 boundsSize = guiCamera.WorldToScreenPoint(renderer.bounds.size) - guiCamera.WorldToScreenPoint(Vector3.zero);
        bounds.Set(topLeft.x, topLeft.y, boundsSize.x, boundsSize.y);

        //only detect button click when not in use by a subslider
        if (!menu || !menu.currentItem || menu.currentItem.GetComponentInChildren<Slider>() == this)
        {
            if (Input.GetMouseButton(0))
            {
                // Presses up to 10 pixels outside the rectangle still count, and the value is
                // linear in x. With min 0, max 10, width 200 and the mouse 50 px right of xMin, it
                // becomes 2.5; the margin clamps to the ends.
                if (
                    Input.mousePosition.x >= bounds.xMin - 10 && Input.mousePosition.x <= bounds.xMax + 10 &&
                    Screen.height - Input.mousePosition.y >= bounds.yMin - 10 &&
                    Screen.height - Input.mousePosition.y <= bounds.yMax + 10)
                {
                    value = Mathf.Clamp(minValue + (maxValue - minValue)*(Input.mousePosition.x - bounds.xMin)/bounds.width,
                                        minValue, maxValue);
                }
            }
        }

        // Snap only changes what is drawn: the thumb shows the integer part while value stays
        // fractional. The value returned by HorizontalSlider is not stored, so only the mouse code
        // above changes value on a click.
        if (snap)
        {
            GUI.HorizontalSlider(bounds, (int)value, minValue, maxValue, skin.horizontalSlider, skin.horizontalSliderThumb);
        }
        else
        {
            GUI.HorizontalSlider(bounds, value, minValue, maxValue, skin.horizontalSlider, skin.horizontalSliderThumb);
        }
    }
}
