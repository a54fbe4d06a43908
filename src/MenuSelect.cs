/*
 * Moves a highlight quad onto the current item of a menu whose items are linked by up, down, left
 * and right references, and changes that item from mouse, sticks, d-pad and keys. updateTarget
 * turns the item's position and box collider, plus offsets and borders, into targetPos and
 * targetDimensions. Update eases the quad toward these values each frame and then reads input,
 * calling updateTarget after every move. selectItem and selectX jump straight to an item without
 * easing. Awake numbers the items along the right chain from startItem, and that index is read
 * elsewhere to store a choice.
 */
using UnityEngine;
using Whale;

public class MenuSelect : MonoBehaviour {
	
	Calibration buttons;
	public MenuItem startItem;
	public bool selectEnabled = true;
	public Vector2 borders;
	public Vector2 offsets;
	public MenuItem currentItem;
	
	public Vector2 targetPos;
	public bool isSubMenuSelect = false;
	
	private Quad quad;
	private Color originalQuadColor;
	public Vector2 targetDimensions = Vector3.zero;
	/// <summary>
	/// Divided by 10 in Awake and multiplied by 10 again in Update, so the inspector value is the
	/// effective rate per second. For example, 12 at 60 fps gives 0.0167 * 12 = 0.2, so the quad
	/// covers a fifth of the remaining distance each frame.
	/// </summary>
	public float lerpSpeed = 12.0f;
	private float debugMenuLerpSpeed = 0.01f;
	float lastMoveTime = 0;
	
	private GlobalPersistent globalPersistent;
	
	private Camera camera;
	
	/// <summary>
	/// These flags make each stick push move only once. A push past 0.6 moves and clears
	/// wasJustAtDefault, which is set again only when every axis is back within ±0.3.
	/// </summary>
	private bool wasJustAtDefault = true;
	private bool wasJustAtDefaultHorizontal = true;
	private bool wasJustNotDefault = false;
	
	public bool menuPlayerAlreadyShotHook = false;
	
	public MenuItemRetry retryItem;
	
	// Use this for initialization
	void Awake () {
		buttons = Calibration.instances[0];
		camera = GameObject.Find("GUICamera").GetComponent<Camera>();
		lerpSpeed /= 10.0f;
		
		// updateTarget does not touch quad, so it is safe to call here before quad is fetched.
		if(currentItem == null)
		{
			currentItem = startItem;
			updateTarget();
		}
		
		
		quad = GetComponent<Quad>();
		originalQuadColor = quad.renderer.material.color;
		
		// Gives startItem index 0, then 1, 2 and so on along the right links. It stops at a null
		// link or when the chain loops back to startItem, so A→B→C→A gives 0, 1, 2.
		if(startItem != null)
		{
			currentItem = startItem;
			currentItem.index = 0;
			currentItem = currentItem.right;
			int i = 1;
			while(currentItem != null && currentItem != startItem)
			{
				currentItem.index = i;
				i++;
				currentItem = currentItem.right;
			}
			// Whenever startItem is set, it becomes the current item, even if currentItem was set
			// in the inspector.
			currentItem = startItem;
		}
	}
	
	/// <summary>
	/// Target position is the item's world position plus offsets, shifted by the collider centre
	/// scaled by the item's local scale. Size is the collider size times the scale, plus borders: a
	/// size of (2,1), scale (3,1) and borders (0.2,0.2) give (6.2,1.2).
	/// </summary>
	public void updateTarget()
	{
		if(currentItem == null)
			return;
		
		targetPos = currentItem.transform.position;
		targetPos += offsets;
		
		if(currentItem.collider){
			BoxCollider boxCollider = currentItem.collider as BoxCollider;
			targetDimensions.x = boxCollider.size.x * currentItem.transform.localScale.x;
			targetDimensions.y = boxCollider.size.y * currentItem.transform.localScale.y;
			
			targetPos.x += boxCollider.center.x * currentItem.transform.localScale.x;
			targetPos.y += boxCollider.center.y * currentItem.transform.localScale.y;
			
			// Added only to fresh dimensions, so an item without a collider keeps the last box.
			targetDimensions += borders;
		}
	}
	
	float realDeltaTime, lastRealTime;
	
	Vector3 oldMousePosition;
	
	void Update () {
		if(currentItem == null)
			return;
		
		// Real time is used instead of Time.deltaTime, so the highlight keeps easing even while
		// Time.timeScale is zero.
		realDeltaTime = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		
		if(currentItem != null){
			// The clamp caps the step at 1 on long frames, so the quad lands on the target instead
			// of overshooting.
			transform.position = Vector2.Lerp(transform.position, targetPos, Mathf.Clamp01(realDeltaTime * lerpSpeed * 10));
			// Keeps the quad two units further along z than its item.
			transform.position = new Vector3(transform.position.x, transform.position.y, currentItem.transform.position.z + 2);
			quad.width = Mathf.Lerp(quad.width, targetDimensions.x, Mathf.Clamp01(realDeltaTime * lerpSpeed * 10));
			quad.height = Mathf.Lerp(quad.height, targetDimensions.y, Mathf.Clamp01(realDeltaTime * lerpSpeed * 10));
			quad.updateMesh();
		}
		
		// Doubles the colour while any positive or negative button is held, to flash the
		// highlight.
		if(Calibration.isPositiveButtonDownAny() || Calibration.isNegativeButtonDownAny())
			quad.renderer.material.color = originalQuadColor*2.0f;
		else
			quad.renderer.material.color = originalQuadColor;
		
		if(!selectEnabled){
			// The mouse position is still tracked while disabled, so when selection is re-enabled
			// an old mouse move is not taken as a new hover.
			oldMousePosition = Input.mousePosition;
			return;
		}
		
		
		bool somePlayerSelect = false;
		
		// Main menus follow mouse movement, while submenu selectors react only while the left
		// button is held. Each selector takes only items whose isSubMenuItem matches its own flag,
		// and the last matching hit in the array wins.
		if((!isSubMenuSelect && Input.mousePosition != oldMousePosition) || (isSubMenuSelect && Input.GetMouseButton(0)))
		{
			RaycastHit[] hits = Physics.RaycastAll(camera.ScreenPointToRay(Input.mousePosition), 100, 1 << LayerMask.NameToLayer("MenuItem"));
			
			if(hits.Length > 0)
			{
				foreach(RaycastHit hit in hits)
				{
					MenuItem possibleItem = hit.collider.gameObject.GetComponent<MenuItem>();
					if(possibleItem)
					{
						if(currentItem != possibleItem && isSubMenuSelect == possibleItem.isSubMenuItem)
						{
							currentItem = possibleItem;
							updateTarget();
							somePlayerSelect = true;
						}
					}
					
				}
			}
		}
		
		// Held input repeats a move only when 0.25 s have passed since the last one.
		bool moveDelayPassed = Time.realtimeSinceStartup - lastMoveTime > 0.25f;
		
		if(wasJustNotDefault && Calibration.getValueAny("leftJoystickVertical") >= -0.3f 
			&& Calibration.getValueAny("leftJoystickVertical") <= 0.3f
			&& Calibration.getValueAny("rightJoystickVertical") >= -0.3f
			&& Calibration.getValueAny("rightJoystickVertical") <= 0.3f
			&& Calibration.getValueAny("dPadVertical") >= -0.3f
			&& Calibration.getValueAny("dPadVertical") <= 0.3f
			&& Calibration.getValueAny("leftJoystickHorizontal") >= -0.3f
			&& Calibration.getValueAny("leftJoystickHorizontal") <= 0.3f
			&& Calibration.getValueAny("rightJoystickHorizontal") >= -0.3f
			&& Calibration.getValueAny("rightJoystickHorizontal") <= 0.3f
			&& Calibration.getValueAny("dPadHorizontal") >= -0.3f 
			&& Calibration.getValueAny("dPadHorizontal") <= 0.3f)
		{
			wasJustAtDefault = true;
		}
		
		// These four first-push checks run in the order down, up, left, right. Each one clears
		// wasJustAtDefault, so at most one of them fires per frame.
		if(wasJustAtDefault && currentItem.down != null)
		{
			if( Calibration.getValueAny("leftJoystickVertical") <= -0.6f ||
				Calibration.getValueAny("rightJoystickVertical") <= -0.6f ||
				Calibration.getValueAny("dPadVertical") <= -0.6f) 
			{
				currentItem = currentItem.down;
				updateTarget();
				somePlayerSelect = true;
				wasJustNotDefault = true;
				wasJustAtDefault = false;
			}
		}
		
		if(wasJustAtDefault && currentItem.up != null)
		{
			if(Calibration.getValueAny("leftJoystickVertical") >= 0.6f || 
				Calibration.getValueAny("rightJoystickVertical") >= 0.6f ||
				Calibration.getValueAny("dPadVertical") >= 0.6f) 
			{
				currentItem = currentItem.up;
				updateTarget();
				somePlayerSelect = true;
				wasJustNotDefault = true;
				wasJustAtDefault = false;
			}
		}
		
		if(wasJustAtDefault && currentItem.left != null)
		{
			if(Calibration.getValueAny("leftJoystickHorizontal") <=	 -0.6f ||
				Calibration.getValueAny("rightJoystickHorizontal") <= -0.6f ||
				Calibration.getValueAny("dPadHorizontal") <= -0.6f) 
			{
				currentItem = currentItem.left;
				updateTarget();
				somePlayerSelect = true;
				wasJustNotDefault = true;
				wasJustAtDefault = false;
			}
		}
		
		if(wasJustAtDefault && currentItem.right != null)
		{
			if(Calibration.getValueAny("leftJoystickHorizontal") >= 0.6f ||
				Calibration.getValueAny("rightJoystickHorizontal") >= 0.6f ||
				Calibration.getValueAny("dPadHorizontal") >= 0.6f) 
			{
				currentItem = currentItem.right;
				updateTarget();
				somePlayerSelect = true;
				wasJustNotDefault = true;
				wasJustAtDefault = false;
			}
		}
		
		// The held-repeat branch needs the delay and no earlier move this frame, but a fresh key
		// press moves at once. Because of else-if, at most one direction moves here, in the order
		// down, up, right, left.
		if(currentItem.down != null &&
			(
				(moveDelayPassed && !somePlayerSelect &&
					(Calibration.getValueAny("leftJoystickVertical") <= -0.6f ||
						Calibration.getValueAny("rightJoystickVertical") <= -0.6f ||
						Calibration.getValueAny("dPadVertical") <= -0.6f ||
						Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
				) ||
				(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
			)
		)
		{
			currentItem = currentItem.down;
			updateTarget();
			somePlayerSelect = true;
		}
		else if(currentItem.up != null &&
			((moveDelayPassed && !somePlayerSelect &&
				(Calibration.getValueAny("leftJoystickVertical") >= 0.6f || 
					Calibration.getValueAny("rightJoystickVertical") >= 0.6f ||
					Calibration.getValueAny("dPadVertical") >= 0.6f ||
					Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))) ||
				(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
			)
		)
		{
			currentItem = currentItem.up;
			updateTarget();
			somePlayerSelect = true;
		}
		else if(currentItem.right != null &&
			((moveDelayPassed && !somePlayerSelect &&
				(Calibration.getValueAny("leftJoystickHorizontal") >= 0.6f ||
					Calibration.getValueAny("rightJoystickHorizontal") >= 0.6f ||
					Calibration.getValueAny("dPadHorizontal") >= 0.6f ||
					Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))) ||
				(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
			)
		)
		{
			currentItem = currentItem.right;
			updateTarget();
			somePlayerSelect = true;
		}
		else if(currentItem.left != null &&
			((moveDelayPassed && !somePlayerSelect && 
				(Calibration.getValueAny("leftJoystickHorizontal") <= -0.6f ||
					Calibration.getValueAny("rightJoystickHorizontal") <= -0.6f ||
					Calibration.getValueAny("dPadHorizontal") <= -0.6f ||
					Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))) ||
				(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
			)
		)
		{
			currentItem = currentItem.left;
			updateTarget();
			somePlayerSelect = true;
		}
		
		// Any move plays the sound event and restarts the repeat timer.
		if(somePlayerSelect){
			MasterAudio.FireCustomEvent("Horizontal submenu selected");
			lastMoveTime = Time.realtimeSinceStartup;
		}
		
		oldMousePosition = Input.mousePosition;
	}
	
	public void selectItem(MenuItem target)
	{
		currentItem = target;
		updateTarget();
		transform.position = new Vector3(targetPos.x, targetPos.y, currentItem.transform.position.z + 2);
		quad.width = targetDimensions.x;
		quad.height = targetDimensions.y;
		quad.updateMesh();
	}
	
	/// <summary>
	/// Walks index steps right from startItem and stops at the last item if the chain ends. On a
	/// looping A→B→C chain, index 4 gives B. Only the position jumps here, so the size still eases
	/// in through Update.
	/// </summary>
	public void selectX(int index)
	{
		currentItem = startItem;
		
		for(int i = 0; i < index; i++)
		{
			if(currentItem.right == null)
				break;
			
			currentItem = currentItem.right	;
		}
		
		updateTarget();
		transform.position = targetPos;
		transform.position = new Vector3(transform.position.x, transform.position.y, currentItem.transform.position.z + 2);
		
	}
}
