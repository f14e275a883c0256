/*
 * Turns mouse buttons or touchscreen touches into per-finger TouchRecords and drives drag and
 * click messages on scene objects. Each Update clears the click flag and refreshes one record per
 * active touch through UpdateTouch. A touch that began goes to Triggered, a moving one to Pressed
 * and an ended one to Released, skipping touches that began over the GUI layer. Triggered raycasts
 * from the main camera to pick a focus object, which then receives DragStart, Drag and DragEnd. A
 * release close to its start point also sends Click. The input kind is fixed by the first touch or
 * mouse press seen.
 */
using UnityEngine;
using System.Collections.Generic;

/// This is a wrapper over the raw touch/mouse input class with some
/// helper functions to use it across multiple device platforms.
public class TouchInput : Singleton<TouchInput> {
	/// <summary>
	/// Squared in UpdateTouch to decide whether a held mouse button moved or stayed still.
	/// </summary>
	static private readonly float MINIMUM_MOUSE_MOVEMENT = .001f;

	private TouchMode m_touchMode;
	
	private float m_clickRadius;
	/// <summary>
	/// Square of the click radius, compared with squared move lengths so no square root is needed.
	/// </summary>
	private float m_clickRadius2;
	/// <summary>
	/// Half an inch: Awake multiplies it by the screen dpi, so 326 dpi gives a 163 pixel radius,
	/// and an unknown dpi falls back to 72, giving 36.
	/// </summary>
	static private readonly float CLICK_THRESHOLD = .5f;

	/// <summary>
	/// Set in Update when any touch is released within the click radius of its start point; cleared
	/// at the start of each Update and on a mode change.
	/// </summary>
	private bool m_clickTriggered;
	private Vector2 m_lastClickLocation;

	/// <summary>
	/// Per-finger state kept across frames: Update copies the raw Touch fields, while the start,
	/// focus and UI fields are set by TouchInput.
	/// </summary>
	public class TouchRecord {
		public int fingerId;
		public Vector2 position = Vector2.zero;
		public Vector2 deltaPosition = Vector2.zero;
		public float deltaTime;
		public int tapCount;
		/// <summary>
		/// A new record starts as Ended, so the press predicates treat it as released until it is
		/// updated.
		/// </summary>
		public TouchPhase phase = TouchPhase.Ended;

		public GameObject focusObject;
		public Collider focusCollider;
		public Vector2 startPosition = Vector2.zero;
		public float startTime;
		public Vector3 focusPosition = Vector3.zero;
		public bool startedInUIRegion;
		
		public TouchRecord() {
			
		}
		
		public TouchRecord( Touch touch ) {
			Update( touch );
		}
		
		public void Update( Touch touch ) {
			fingerId = touch.fingerId;
			position = touch.position;
			deltaPosition = touch.deltaPosition;
			deltaTime = touch.deltaTime;
			tapCount = touch.tapCount;
			phase = touch.phase;
		}
	}
	
	public enum TouchMode {
		SelectSceneObjects,
		NoAction
	}
	
	public TouchMode Mode {
		set {
			// Switching mode drops any click already flagged this frame.
			if ( m_touchMode != value ) {
				m_clickTriggered = false;
				m_touchMode = value;
			}
		}
		
		get {
			return m_touchMode;
		}
	}

	
	/// <summary>
	/// A null record, which GetTouch and GetFirstGameRegionTouch return when nothing matches,
	/// counts as not pressed; the two predicates below treat null the same way.
	/// </summary>
	static public bool TouchPressed( TouchRecord touch ) {
		if ( touch != null ) {
			return ( touch.phase == TouchPhase.Began ) || ( touch.phase == TouchPhase.Moved ) || ( touch.phase == TouchPhase.Stationary );
		} else {
			return false;
		}
	}
	
	static public bool TouchTriggered( TouchRecord touch ) {
		if ( touch != null ) {
			return touch.phase == TouchPhase.Began;
		} else {
			return false;
		}
	}
	
	static public bool TouchReleased( TouchRecord touch ) {
		if ( touch != null ) {
			return ( touch.phase == TouchPhase.Ended ) || ( touch.phase == TouchPhase.Canceled );
		} else {
			return false;
		}
	}
	
	public bool TouchingObject( TouchRecord touch, Collider obj ) {
		bool touchingObject = false;
		
		if ( CastRay( touch, obj ).collider == obj ) {
			touchingObject = true;
		}
		
		return touchingObject;
	}
	
	/// <summary>
	/// On a mouse device only button 0 counts, giving one touch while it is held and on its release
	/// frame.
	/// </summary>
	public int TouchCount() {
		int touchCount = 0;
		
		VerifyDeviceType();
		
		if ( m_isMouseDevice ) {
			if ( Input.GetMouseButton( 0 ) || Input.GetMouseButtonUp( 0 ) ) {
				touchCount = 1;
			}
		} else {
			touchCount = Input.touchCount;
		}
		
		return touchCount;
	}
	
	/// <summary>
	/// Mouse records are keyed by button index and touchscreen records by fingerId; null comes back
	/// if UpdateTouch has not made a record yet.
	/// </summary>
	public TouchRecord GetTouch( int index ) {
		TouchRecord theTouch = null;
		
		VerifyDeviceType();
		
		if ( m_isMouseDevice ) {
			if ( m_currentTouches.ContainsKey( index ) )
				theTouch = m_currentTouches[index];
		} else {
			Touch t = Input.GetTouch( index );
			if ( m_currentTouches.ContainsKey( t.fingerId ) )
				theTouch = m_currentTouches[t.fingerId];
		}
		
		return theTouch;
	}
	
	public bool ClickTriggered() {
		return m_clickTriggered;
	}
	
	public Vector2 LastClickLocation() {
		return m_lastClickLocation;
	}
	
	/// <summary>
	/// Returns the lowest-index touch that did not start over the GUI, or null if there is none.
	/// </summary>
	public TouchRecord GetFirstGameRegionTouch() {
		TouchRecord touchResult = null;
		
		int touchCount = TouchCount();
		int i;
		for ( i = 0; i < touchCount; i++ ) {
			TouchRecord theTouch = GetTouch( i );
			if ( theTouch != null && !theTouch.startedInUIRegion ) {
				touchResult = theTouch;
				break;
			}
		}
		
		return touchResult;
	}

	/// <summary>
	/// Records are added here but never removed in this class, so each finger id or button keeps
	/// its record for the component's lifetime.
	/// </summary>
	private Dictionary<int, TouchRecord> m_currentTouches = new Dictionary<int, TouchRecord>();
	
	void Awake() {
		m_clickRadius = CLICK_THRESHOLD * ( Screen.dpi > 0.0f ? Screen.dpi : 72.0f );
		m_clickRadius2 = m_clickRadius * m_clickRadius;
	}
	
	/// <summary>
	/// Casts from the UI camera against the GUI layer only; if there is no UI camera, the point
	/// counts as not over the UI.
	/// </summary>
	private bool CheckForUIClick( Vector3 pos ) {
		Camera uiCam = UICamera.mainCamera;
		bool hitUIOverlay = false;
		
		if ( uiCam != null ) {
			Ray ray = uiCam.ScreenPointToRay( pos );
			RaycastHit hitInfo;
			
			if ( Physics.Raycast( ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, Constants.MakeLayerMask( Constants.Layers.GUI ) ) ) {
				hitUIOverlay = true;
			}
		}
		
		return hitUIOverlay;
	}
	
	/// <summary>
	/// Brings the record for index up to date from raw input and creates it on first sight. On a
	/// Began phase it also resets the start point, start time and focus, and tests the point
	/// against the GUI.
	/// </summary>
	private TouchRecord UpdateTouch( int index ) {
		TouchRecord theRecord = null;
		
		VerifyDeviceType();
		
		if ( m_isMouseDevice ) {
			// mouse buttons 0 to 2 are simulated as touches
			if ( index < 3 ) {
				if ( Input.GetMouseButton( index ) || Input.GetMouseButtonUp( index ) ) {
					// find the associated touch record
					if ( m_currentTouches.ContainsKey( index ) ) {
						theRecord = m_currentTouches[index];
					} else {
						// this must be a new touch, so we need a new record for it
						// use the index for the finger Id of the touch.
						theRecord = new TouchRecord(); 
						m_currentTouches[index] = theRecord;
					}
					
					// update the touch
					if ( theRecord != null ) {
						// Release is checked before press, so a button that goes down and up in
						// the same frame ends that frame as Ended.
						if ( Input.GetMouseButtonUp( index ) ) {
							theRecord.phase = TouchPhase.Ended;
							theRecord.deltaPosition = (Vector2)Input.mousePosition - theRecord.position;
						} else if ( Input.GetMouseButtonDown( index ) ) {
							theRecord.phase = TouchPhase.Began;
							theRecord.deltaPosition = Vector2.zero;
							theRecord.startPosition = Input.mousePosition;
							theRecord.startTime = Time.realtimeSinceStartup;
							theRecord.position = Input.mousePosition;
						} else {
							// when the user is dragging around on the desktop section, they
							// can only do it with the mouse down.				
							theRecord.deltaPosition = (Vector2)Input.mousePosition - theRecord.position;
							// The delta is measured before position is overwritten below; more
							// than 0.001 pixels of movement counts as Moved.
							if ( theRecord.deltaPosition.sqrMagnitude > MINIMUM_MOUSE_MOVEMENT *MINIMUM_MOUSE_MOVEMENT ) {
								theRecord.phase = TouchPhase.Moved;
							} else {
								theRecord.phase = TouchPhase.Stationary;					
							}
						}
						theRecord.position = Input.mousePosition;
					}
				}
			}
		} else {
			Touch theTouch = Input.GetTouch( index );
			
			// Records are keyed by fingerId, not by the index used to read the touch this frame.
			if ( m_currentTouches.ContainsKey( theTouch.fingerId ) ) {
				theRecord = m_currentTouches[theTouch.fingerId];
				theRecord.Update( theTouch );
			} else {
				theRecord = new TouchRecord( theTouch );
				m_currentTouches[theTouch.fingerId] = theRecord;
			}
		}
		
		// This runs for both input kinds; for the mouse it repeats the start values that the Began
		// branch already set.
		if ( theRecord != null && theRecord.phase == TouchPhase.Began ) {
			theRecord.startPosition = theRecord.position;
			theRecord.startTime = Time.realtimeSinceStartup;
			theRecord.focusObject = null;
			theRecord.startedInUIRegion = CheckForUIClick( theRecord.position );
		}
		
		return theRecord;
	}

	/// <summary>
	/// With a specific collider, only that collider is tested. Otherwise the ray is cast against
	/// the Default and TriggerTouch layers, then retried one click radius right, left, up and down
	/// of the touch until one hits. An empty RaycastHit, with a null collider, means no hit or no
	/// main camera.
	/// </summary>
	private RaycastHit CastRay( TouchRecord touch, Collider specificCollider ) {
		RaycastHit rayHitInfo;
		rayHitInfo = new RaycastHit();
		
		if ( Camera.main != null ) {
			Ray screenRay = Camera.main.ScreenPointToRay( touch.position );
			
			if ( specificCollider != null ) {
				// The ray length is the camera's clip range; for example, near 0.3 and far 1000
				// give 999.7.
				specificCollider.Raycast( screenRay, out rayHitInfo, Camera.main.farClipPlane - Camera.main.nearClipPlane );
			} else {
				int layer = Constants.MakeLayerMask( Constants.Layers.Default |
					Constants.Layers.TriggerTouch );

				// First, fire a single ray from the touch point            
				float depth = Camera.main.farClipPlane - Camera.main.nearClipPlane;
				
				if ( !Physics.Raycast( screenRay.origin, screenRay.direction, out rayHitInfo, depth, layer ) ) {
					// if that touch didn't hit, then try a shot either side of the click
					Vector2 modifierPosition = new Vector2( m_clickRadius, 0.0f );
					
					screenRay = Camera.main.ScreenPointToRay( touch.position + modifierPosition );
					if ( !Physics.Raycast( screenRay.origin, screenRay.direction, out rayHitInfo, depth, layer ) ) {
						modifierPosition.x = -m_clickRadius;
						screenRay = Camera.main.ScreenPointToRay( touch.position + modifierPosition );
						if ( !Physics.Raycast( screenRay.origin, screenRay.direction, out rayHitInfo, depth, layer ) ) {
							// and finally try it above and below
							modifierPosition.x = 0.0f;
							modifierPosition.y = m_clickRadius;
							screenRay = Camera.main.ScreenPointToRay( touch.position + modifierPosition );
							if ( !Physics.Raycast( screenRay.origin, screenRay.direction, out rayHitInfo, depth, layer ) ) {
								modifierPosition.y = -m_clickRadius;
								screenRay = Camera.main.ScreenPointToRay( touch.position + modifierPosition );
								Physics.Raycast( screenRay.origin, screenRay.direction, out rayHitInfo, depth, layer );
							}
						}
					}
				}
			}
			
			// Debug lines last one second: green to the hit point, or red along a missed ray.
			if ( rayHitInfo.collider ) {
				Debug.DrawLine( screenRay.origin, rayHitInfo.point, Color.green, 1.0f );
			}else{
				Debug.DrawRay( screenRay.origin, screenRay.direction, Color.red, 1.0f );
			}
			
			// In the general cast, a hit is kept only if its layer bit equals the TriggerTouch
			// value; any other hit is logged and replaced with an empty result.
			if ( specificCollider == null && rayHitInfo.collider && ( 1 << rayHitInfo.collider.gameObject.layer ) != (int)Constants.Layers.TriggerTouch ) {
				Logger.Log( "Hit background: " + rayHitInfo.collider.gameObject.name );
				rayHitInfo = new RaycastHit();
			}
		}
		
		return rayHitInfo;
	}

	void Update() {
		m_clickTriggered = false;
		
		int i;
		// TouchCount is read again on every pass of the loop.
		for ( i = 0; i < TouchCount(); i++ ) {
			TouchRecord theTouch = UpdateTouch( i );
			
			if ( theTouch != null ) {
				if ( TouchTriggered( theTouch ) && !theTouch.startedInUIRegion ) {
					Triggered( theTouch );
				} else if ( TouchPressed( theTouch ) && ( theTouch.phase == TouchPhase.Moved ) && !theTouch.startedInUIRegion ) {
					Pressed( theTouch );
				} else if ( TouchReleased( theTouch ) ) {
					// The click flag ignores where the touch started, so a tap on the UI still
					// sets it, while Released is skipped for such touches.
					if ( ( theTouch.position - theTouch.startPosition ).sqrMagnitude < m_clickRadius2 ) {
						m_clickTriggered = true;
						m_lastClickLocation = theTouch.position;
					}
					
					if ( !theTouch.startedInUIRegion ) {
						Released( theTouch );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only in SelectSceneObjects mode: the hit object becomes the touch's focus and, together with
	/// its children, receives DragStart with the record.
	/// </summary>
	private void Triggered( TouchRecord touch ) {
		if ( m_touchMode == TouchMode.SelectSceneObjects ) {
			RaycastHit hitInfo = CastRay( touch, null );
			
			if ( hitInfo.collider != null ) {
				touch.focusObject = hitInfo.collider.gameObject;
				touch.focusCollider = hitInfo.collider;
				touch.focusPosition = hitInfo.point;
				touch.focusObject.BroadcastMessage( "DragStart", touch, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
	
	private void Pressed( TouchRecord touch ) {
		if ( m_touchMode == TouchMode.SelectSceneObjects ) {
			if ( touch.focusObject ) {
				touch.focusObject.BroadcastMessage( "Drag", touch, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
	
	private void Released( TouchRecord touch ) {
		if ( m_touchMode == TouchMode.SelectSceneObjects ) {
			if ( touch.focusObject ) {
				touch.focusObject.BroadcastMessage( "DragEnd", touch, SendMessageOptions.DontRequireReceiver );
			}
			
			touch.focusObject = null;
			
			// Fire a cast for the Click event.
			if ( ( touch.position - touch.startPosition ).sqrMagnitude < m_clickRadius2 ) {
				RaycastHit hitInfo = CastRay( touch, null );
				if ( hitInfo.collider != null ) {
					GameObject objectDown = hitInfo.collider.gameObject;
					objectDown.BroadcastMessage( "Click", hitInfo.collider, SendMessageOptions.DontRequireReceiver );
					Logger.Log( "Hit " + objectDown.name );
				}
			}
		}
	}

	private bool m_deviceTypeDetermined;
	private bool m_isMouseDevice;

	/// <summary>
	/// Until a touch or a press of mouse button 0 to 2 is seen, m_isMouseDevice stays false and
	/// TouchCount reads Input.touchCount; if both appear in the same frame, the touchscreen wins.
	/// </summary>
	private void VerifyDeviceType() {
		if ( !m_deviceTypeDetermined ) {
			if ( Input.touchCount > 0 ) {
				m_deviceTypeDetermined = true;
				m_isMouseDevice = false;
				
				Logger.Log( "TOUCHSCREEN DETECTED" );
			} else if ( Input.GetMouseButton( 0 ) || Input.GetMouseButton( 1 ) || Input.GetMouseButton( 2 ) ) {
				m_deviceTypeDetermined = true;
				m_isMouseDevice = true;
				
				Logger.Log( "MOUSE DETECTED" );
			}
		}
	}
}
