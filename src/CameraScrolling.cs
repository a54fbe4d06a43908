/*
 * Keeps an orthographic camera following the average position of active local players and extra
 * targets, zooming to fit them and holding the view inside rectangular limits. Camera triggers
 * push LerpThing entries onto a list used as a stack: the last entry supplies an offset and limits
 * that ease in over time, and the first, built in Awake from the inspector bounds, is a base that
 * removeAllTriggers keeps. Update calls GetGoalPosition each frame and moves toward it with
 * SuperSmoothLerp, which needs the previous frame's goal. moveTo snaps the camera at once, while
 * the coroutines doStartZoom and shakeScreen take over size or position for a while.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraScrolling : MonoBehaviour {
  public Transform target;
  public Transform[] targets;

  public float thresholdLeft = -10;
  public float thresholdRight = 10;
  public float thresholdTop = 5;
  public float thresholdBottom = 0;

  /// <summary>
  /// Stiffness of the follow in SuperSmoothLerp; it also scales how fast the zoom closes its error.
  /// </summary>
  public float springiness = 4;
  public float limitsLerpSpeed = 0.01f;

  /// <summary>
  /// Inspector bounds, used as the base entry's limits and as moveTo's fallback when no trigger
  /// sets limits.
  /// </summary>
  public float top = 10;
  public float bottom = -10;
  public float left = -10;
  public float right = 10;
  /// <summary>
  /// Limits currently applied by clamping, eased from the active entry in GetGoalPosition.
  /// </summary>
  private float realTop;
  private float realBottom;
  private float realLeft;
  private float realRight;

  public bool followX = true;
  public bool followY = true;

  private Rigidbody playerTarget;
  private Transform trans;
  /// <summary>
  /// Last goal returned; GetGoalPosition hands it back unchanged when there is nothing to follow.
  /// </summary>
  public Vector2 targetPos;
  /// <summary>
  /// Current eased trigger offset, added to the averaged centre.
  /// </summary>
  private float curX;
  private float curY;
  /// <summary>
  /// Previous frame's goal, the start point of the goal's assumed motion in SuperSmoothLerp.
  /// </summary>
  private Vector3 oldGoalPosition;

  /// <summary>
  /// Only the last entry drives the camera; earlier ones wait until the ones above them are
  /// removed.
  /// </summary>
  public List<LerpThing> cameraTriggerLerpThings = new List<LerpThing>();

  public bool dontUpdate = false;

  private int[] teamScores = new int[10];

  /// <summary>
  /// Lower clamp for the zoom and lower bound of the maximum size taken from the limits.
  /// </summary>
  private float smallestCameraOrthoGraphicSize = 20;
  /// <summary>
  /// Added to the furthest distance, so the outermost entity sits this far inside the screen edge.
  /// </summary>
  private float bufferAroundPlayersAtEdgeOfScreen = 12;

  /// <summary>
  /// Orthographic size over seconds since doStartZoom began.
  /// </summary>
  public AnimationCurve startZoom;
  public bool shouldDoStartZoom = false;
  private bool doingStartZoom = false;

  /// <summary>
  /// Seeds the list with a base entry that has zero offset and the inspector bounds as limits, so
  /// GetGoalPosition always finds a last element.
  /// </summary>
  public void Awake() {
    camera.transparencySortMode = TransparencySortMode.Orthographic;

    trans = transform;
    realLeft = left;
    realRight = right;
    realTop = top;
    realBottom = bottom;

    CameraTrigger camTrigger = new CameraTrigger();
    camTrigger.top = top;
    camTrigger.bottom = bottom;
    camTrigger.left = left;
    camTrigger.right = right;
    camTrigger.influenceDirection = Vector3.zero;
    camTrigger.lerpSpeed = limitsLerpSpeed;
    camTrigger.limitsLerpSpeed = limitsLerpSpeed;

    LerpThing lt = new LerpThing(camTrigger, Time.time, 0, 0, realTop, realBottom, realLeft, realRight);
    
    cameraTriggerLerpThings.Add(lt);

    // Starting from the current position keeps the first smoothing step from jumping.
    oldGoalPosition = trans.position;
  }

  /// <summary>
  /// Ends at once unless enabled and the curve has keys; otherwise sets the size from the curve
  /// until the last key's time, and doingStartZoom stops GetGoalPosition's zoom from fighting it
  /// meanwhile.
  /// </summary>
  public IEnumerator doStartZoom() {
    if (shouldDoStartZoom == false || startZoom.keys.Length == 0) {
      yield break;
    } else {
      doingStartZoom = true;
      float start = Time.time;
      float end = startZoom.keys[startZoom.length - 1].time;
      while (Time.time - start < end) {
        camera.orthographicSize = startZoom.Evaluate(Time.time - start);
        yield return new WaitForEndOfFrame();
      }
      doingStartZoom = false;
    }
  }

  /// <summary>
  /// Passing null clears the stored rigidbody too.
  /// </summary>
  public void SetTarget(Transform newTarget) {
    target = newTarget;

    if (target) {
      playerTarget = target.rigidbody;
    } else {
      playerTarget = null;
    }
  }

  public void Update() {
    // Nothing moves before the first tenth of a second of play time.
    if (Time.time < 0.1f) {
      return;
    }

    if(!dontUpdate) {
    
      Vector2 goal = GetGoalPosition();
      // a workaround, since the camera doesn't like being moved weirdly in ortho mode.
      trans.position = SuperSmoothLerp(trans.position, oldGoalPosition, goal, Time.deltaTime, springiness);
        // The goal is a Vector2, so the smoothed result drifts toward z 0; pinning z keeps the
        // camera at a fixed depth.
        trans.position = new Vector3(trans.position.x, trans.position.y, -10);

      // Saved for the next frame's SuperSmoothLerp.
      oldGoalPosition = goal;

    }

  }

  public Vector2 GetGoalPosition() {
    LerpThing lt = cameraTriggerLerpThings[cameraTriggerLerpThings.Count - 1];
    if (lt != null) {
      // Progress runs from the entry's startTime: with lerpSpeed 0.01, 0.5 s gives 0.5 and 1 s
      // gives 1, after which Smooth holds the end value.
      float percent = lt.trigger.lerpSpeed * (Time.time - lt.startTime)*100;
      lt.current = Smooth(lt.start, lt.target, percent);

      curX = lt.current.x;
      curY = lt.current.y;

      // An entry whose limits are all zero leaves the current limits as they were and only moves
      // the offset.
      if (lt.trigger.left != 0 || lt.trigger.right != 0 || lt.trigger.top != 0 || lt.trigger.bottom != 0) {
        percent = lt.trigger.limitsLerpSpeed * (Time.time - lt.startTime)*100;
        lt.currentTop = Smooth(lt.startTop, lt.trigger.top, percent);
        lt.currentBottom = Smooth(lt.startBottom, lt.trigger.bottom, percent);
        lt.currentLeft = Smooth(lt.startLeft, lt.trigger.left, percent);
        lt.currentRight = Smooth(lt.startRight, lt.trigger.right, percent);

        realTop = lt.currentTop;
        realBottom = lt.currentBottom;
        realLeft = lt.currentLeft;
        realRight = lt.currentRight;
      }
    }

    // Half the limit height, but at least the minimum size; it caps zooming out. With top 10 and
    // bottom -10 it is 10, raised to 20.
    float boundsHeight = Mathf.Max(Mathf.Abs(realTop - realBottom) / 2f, smallestCameraOrthoGraphicSize);

    if (Player.localPlayers == null) {
      return targetPos;
    }

    // Averages active players' camera targets together with every non-null extra target.
    Vector2 cameraCenter = Vector2.zero;
    int numberInConsideration = 0;
    for (int i = 0; i < Player.localPlayers.Length; i++) {
      if (Player.localPlayers[i] == null || Player.localPlayers[i].cameraTarget == null || !Player.localPlayers[i].activePlayer) {
        continue;
      }
      cameraCenter += (Vector2) Player.localPlayers[i].cameraTarget.transform.position;
      numberInConsideration++;
    }
    for (int i = 0; i < targets.Length; i++) {
      if (targets[i] == null) {
        continue;
      }
      cameraCenter += (Vector2) targets[i].transform.position;
      numberInConsideration++;
    }
    if (numberInConsideration == 0) {
      return targetPos;
    }
    cameraCenter /= numberInConsideration;

    // Finds the displacement of whichever entity lies furthest from the centre, players and
    // targets compared together.
    float prevDistance = 0;
    Vector2 furthestDisplacement = Vector2.zero;

    for (int i = 0; i < Player.localPlayers.Length; i++) {
      if (Player.localPlayers[i] == null || Player.localPlayers[i].cameraTarget == null || !Player.localPlayers[i].activePlayer)
        continue;

      float distance = Vector2.Distance(cameraCenter, (Vector2) Player.localPlayers[i].cameraTarget.transform.position);
      if (distance > prevDistance) {
        prevDistance = distance;
        furthestDisplacement = (Vector2) Player.localPlayers[i].cameraTarget.transform.position - cameraCenter;
      }
    }
    for (int i = 0; i < targets.Length; i++) {
      if (targets[i] == null) {
        continue;
      }

      float distance = Vector2.Distance(cameraCenter, (Vector2) targets[i].transform.position);
      if (distance > prevDistance) {
        prevDistance = distance;
        furthestDisplacement = (Vector2) targets[i].transform.position - cameraCenter;
      }
    }

    // Dividing x by the aspect puts it in the vertical units orthographicSize uses: with aspect
    // 16/9, a horizontal 16 counts as 9.
    furthestDisplacement.x /= camera.aspect;
    prevDistance = furthestDisplacement.magnitude;

    // zoom code
    if (numberInConsideration > 1 && !doingStartZoom) {
      // The size moves by a share of its error each frame: with springiness 4, error 8 and
      // deltaTime 0.02 it grows by 0.16, then is clamped.
      float currentError = prevDistance + bufferAroundPlayersAtEdgeOfScreen - camera.orthographicSize;
      if (Mathf.Abs(currentError) > 0.01f) {
        float newSize = camera.orthographicSize + currentError * Time.deltaTime * springiness / 4f;
        camera.orthographicSize = Mathf.Clamp(newSize, smallestCameraOrthoGraphicSize, boundsHeight);
      }
    }

    // The trigger offset is added after averaging, so it shifts the framing without affecting the
    // zoom.
    cameraCenter.x += curX;
    cameraCenter.y += curY;

    // An axis that is not followed keeps its previous goal value.
    if (followX) {
      targetPos.x = cameraCenter.x;
    }
    if (followY) {
      targetPos.y = cameraCenter.y;
    }

    // Clamping to bounds
    float camLeft = targetPos.x - camera.aspect * camera.orthographicSize;
    float camRight = targetPos.x + camera.aspect * camera.orthographicSize;
    float camBottom = targetPos.y - camera.orthographicSize;
    float camTop = targetPos.y + camera.orthographicSize;
    // Horizontal clamping applies only when the view width fits inside the limits; with size 20
    // and aspect 1.5 the width is 60, so limits 20 wide leave x unclamped.
    if (followX) {
      if(camera.orthographicSize * camera.aspect * 2f <= realRight - realLeft)
      {
        if (camLeft < realLeft) {
          targetPos.x += realLeft - camLeft;
        } else if (camRight > realRight) {
          targetPos.x += realRight - camRight;
        }
      }
    }
    if (followY) {
      // A view taller than the limits is centred between them; otherwise whichever edge pokes out
      // is pushed back inside.
      if (camera.orthographicSize * 2f > (realTop - realBottom))
      {
        targetPos.y = (realBottom + realTop) / 2;
      } else if (camBottom < realBottom) {
        targetPos.y += realBottom - camBottom;
      } else if (camTop > realTop) {
        targetPos.y += realTop - camTop;
      }
    }

    return targetPos;
  }

  /// <summary>
  /// Solves x' = k(goal - x) exactly over the frame, with the goal moving linearly from y0 to yt
  /// over t, so a steadily moving goal is trailed by (yt - y0)/(k t) no matter the frame rate. k
  /// and t must be above zero, as both divide.
  /// </summary>
  private Vector3 SuperSmoothLerp(Vector3 x0, Vector3 y0, Vector3 yt, float t, float k) {
    Vector3 f0 = x0 - y0 + (yt - y0) / (k * t);
    return yt - (yt - y0) / (k*t) + f0 * Mathf.Exp(-k*t);        
  }

  // cubic smooth step
  public float Smooth(float start, float end, float amount) {
    amount = amount > 1 ? 1 : amount;
    amount = amount < 0 ? 0 : amount;

    amount = amount * amount * (3 - 2 * amount);

    return start + (end - start) * amount;
  }

  /// <summary>
  /// Same curve, applied to the whole vector.
  /// </summary>
  public Vector3 Smooth(Vector3 start, Vector3 end, float amount) {
    amount = amount > 1 ? 1 : amount;
    amount = amount < 0 ? 0 : amount;

    amount = amount * amount * (3 - 2 * amount);

    return start + (end - start) * amount;
  }

  /// <summary>
  /// One trigger's influence: offset and limits captured when pushed, eased from startTime toward
  /// the trigger's influenceDirection and limits, with the current values written back by
  /// GetGoalPosition.
  /// </summary>
  public class LerpThing {
    public float startTime;

    public CameraTrigger trigger;

    public float startLeft;
    public float startRight;
    public float startTop;
    public float startBottom;

    public float currentLeft;
    public float currentRight;
    public float currentTop;
    public float currentBottom;

    public Vector3 target;
    public Vector3 start;
    public Vector3 current;
    public bool shouldRemove;

    /// <summary>
    /// The current values start equal to the start values, so nothing jumps before the first
    /// easing.
    /// </summary>
    public LerpThing(CameraTrigger trigger, float startTime, float curX, float curY, float curTop, float curBottom, float curLeft, float curRight) {
      this.startTime = startTime;

      this.trigger = trigger;
      target = trigger.influenceDirection;
      currentTop = startTop = curTop;
      currentBottom = startBottom = curBottom;
      currentLeft = startLeft = curLeft;
      currentRight = startRight = curRight;

      start = new Vector3(curX, curY, 0);
      current = start;
    }
  }

  /// <summary>
  /// Starts from the current offset and limits, so the new trigger eases in from wherever the
  /// camera is.
  /// </summary>
  public void AddTriggerInfluence(CameraTrigger trigger) {
    LerpThing lt = new LerpThing(trigger, Time.time, curX, curY, realTop, realBottom, realLeft, realRight);
    cameraTriggerLerpThings.Add(lt);
  }

  /// <summary>
  /// Removes only the most recent entry for the trigger, and only while more than one entry exists.
  /// If it was the top, the new top restarts from the current offset and limits so the camera eases
  /// back rather than jumping; removing a lower entry leaves the active one alone.
  /// </summary>
  public void RemoveTriggerInfluence(CameraTrigger trigger) {
    if (cameraTriggerLerpThings.Count > 1) {
      for (int i = cameraTriggerLerpThings.Count - 1; i >= 0; i--) {
        if (cameraTriggerLerpThings[i].trigger == trigger) {
          cameraTriggerLerpThings.RemoveAt(i);
          if (i == cameraTriggerLerpThings.Count) {
            LerpThing lt = cameraTriggerLerpThings[i - 1];
            lt.start = lt.current = new Vector3(curX, curY, 0);
            lt.currentBottom = lt.startBottom = realBottom;
            lt.currentTop = lt.startTop = realTop;
            lt.currentLeft = lt.startLeft = realLeft;
            lt.currentRight = lt.startRight = realRight;
            lt.startTime = Time.time;
          }
          break;
        }
      }
    }
  }

  /// <summary>
  /// Casts from 200 units along +z back to the point against the CameraTrigger layer; a hit
  /// trigger's offset is applied immediately and its limits too if any is nonzero, otherwise the
  /// inspector bounds are used. The list is left as it is.
  /// </summary>
  public void moveTo(Vector3 target) {
    RaycastHit hit;
    bool hasTriggerLimits = false;

    if(Physics.Linecast(target + Vector3.forward*200, target, out hit, 1 << LayerMask.NameToLayer("CameraTrigger"))) {
      CameraTrigger camTrigger = hit.collider.GetComponent<CameraTrigger>();
      if (camTrigger.left != 0 || camTrigger.right != 0 || camTrigger.top != 0 || camTrigger.bottom != 0) {
        realLeft = camTrigger.left;
        realRight = camTrigger.right;
        realTop = camTrigger.top;
        realBottom = camTrigger.bottom;
        hasTriggerLimits = true;
      }
      curX = camTrigger.influenceDirection.x;
      curY = camTrigger.influenceDirection.y;
      target += camTrigger.influenceDirection;
    }

    if (!hasTriggerLimits) {
      realLeft = left;
      realRight = right;
      realTop = top;
      realBottom = bottom;
    }

    Vector3 position = new Vector3(target.x, target.y, Camera.main.transform.position.z);

    // Unlike GetGoalPosition, this clamps the camera centre to the limits rather than the view
    // edges.
    if (followX) {
      if (realLeft <= realRight) {
        position.x = Mathf.Clamp(position.x, realLeft, realRight);
      }
    } else {
      position.x = trans.position.x;
    }
    if (followY) {
      position.y = Mathf.Clamp(position.y, realBottom, realTop);
    } else {
      position.y = trans.position.y;
    }

    // Updating targetPos keeps an unfollowed axis from drifting back to an older goal.
    targetPos = position;
    transform.position = position;
  }

  /// <summary>
  /// Keeps the base entry at index 0. It was started in Awake, so once enough time has passed its
  /// eased values are already at their ends and the camera goes straight back to the base offset
  /// and limits.
  /// </summary>
  public void removeAllTriggers() {
    if (cameraTriggerLerpThings.Count > 1) {
      cameraTriggerLerpThings.RemoveRange(1, cameraTriggerLerpThings.Count - 1);
    }
  }

  /// <summary>
  /// Nudges the position by random offsets each interval, first at fixed radii for the duration,
  /// then with both radii shrinking by decay each step until minRadius reaches zero. Update takes
  /// the current position as its start, so each nudge is smoothed back out.
  /// </summary>
  public IEnumerator shakeScreen(float minRadius, float maxRadius, float shakeInterval, float duration, float decay) {
    float startTime = Time.time;
    while (Time.time - startTime < duration) {
      Vector2 randomizedVector = randomVectorPositiveOrNegative(minRadius, maxRadius);
      transform.position = new Vector3(transform.position.x + randomizedVector.x, transform.position.y + randomizedVector.y, -10);
      yield return new WaitForSeconds(shakeInterval);
    }

    while (minRadius > 0) {
      Vector2 randomizedVector = randomVectorPositiveOrNegative(minRadius, maxRadius);
      transform.position = new Vector3(transform.position.x + randomizedVector.x, transform.position.y + randomizedVector.y, -10);
      minRadius -= decay;
      maxRadius -= decay;
      yield return new WaitForSeconds(shakeInterval);
    }
  }

  /// <summary>
  /// Picks one of four quadrants with equal chance; each component's size comes from the min-max
  /// range, with its sign set by the quadrant.
  /// </summary>
  private Vector2 randomVectorPositiveOrNegative(float min, float max) {
    Vector2 retVal;
    float probability = Random.value;

    if (probability > 0.75f) {
      retVal = new Vector2(Random.Range(min, max), Random.Range(min, max));
    } else if (probability > 0.5f) {
      retVal = new Vector2(Random.Range(-min, -max), Random.Range(-min, -max));
    } else if (probability > 0.25f) {
      retVal = new Vector2(Random.Range(min, max), Random.Range(-min, -max));
    } else {
      retVal = new Vector2(Random.Range(-min, -max), Random.Range(min, max));
    }

    return retVal;
  }
}
