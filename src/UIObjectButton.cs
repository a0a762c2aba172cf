/*
 * A sprite button that shows its state by switching between child objects named normal, hover,
 * active and lock, and turns EventSystems pointer events into click callbacks or drag-and-drop.
 * Pointer down records the start position and shows the pressed look. Drag events add up distance
 * and time; past 15 pixels or 0.5 seconds the press becomes a drag and a half-transparent ghost
 * sprite follows the mouse. On release, a cancelled press is settled by a raycast that hands the
 * drag data to a target's drop handler or to the source's failure handler. An uncancelled press
 * fires the click callback instead. Drag state lives in static fields, so one drag is tracked at a
 * time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIObjectButton : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerUpHandler, IDragHandler
{
	/// <summary>
	/// Receives the args stored by SetCallBack each time a click completes.
	/// </summary>
	public delegate void CallBack( object[] args );
	/// <summary>
	/// Receives start minus current mouse position in screen pixels, so dragging right gives a
	/// negative x.
	/// </summary>
	public delegate void DragEvent( Vector3 diff );
	/// <summary>
	/// Set on the drop target; it is called with the source button's drag data.
	/// </summary>
	public delegate void DropEvent( object[] drag_data );
	public delegate void DropFailedEvent( object[] drag_data );
	
	public enum State {NONE, NORMAL, HOVER, ACTIVE}
	
	/// <summary>
	/// Ghost sprite shared by every button, created lazily by DragUp and destroyed by DragDown on
	/// release.
	/// </summary>
	static GameObject	_DragObject		= null;
	/// <summary>
	/// Offset from the mouse's world point to the source button, taken when the ghost is created so
	/// the grabbed point stays under the cursor.
	/// </summary>
	static Vector3		_DragObjectPos	= Vector3.zero;
	/// <summary>
	/// Set by DragUp on every drag frame, even without drag data, so DragDown can still settle a
	/// plain button's click.
	/// </summary>
	static UIObjectButton _DragFrom = null;
	private CallBack	_CallBack;
	private DragEvent	_DragEvent;
	
	private object[]	_ARGS;
	
	/// <summary>
	/// Set by DoVisualSelect on one-time buttons; blocks later presses and clicks until DoReset
	/// clears it.
	/// </summary>
	private bool		_AlreadyActive;
	/// <summary>
	/// Set by ButtonUpdate when the pointer strays more than 150 pixels; DoUpAsButton refuses to
	/// fire while it is true.
	/// </summary>
	private bool		_Forgot;
	private bool		_OneTimeActive;
	private Vector3		_MouseStartPos;
	private Vector3		_MouseCurrentPos;
	private float		_MouseDownTime;
	/// <summary>
	/// Once true, the click path is skipped and the release is settled in DragDown; only
	/// DoMouseDown clears it.
	/// </summary>
	private bool		_ClickCancel;

	/// <summary>
	/// Found by child name in Awake; any of them may be absent.
	/// </summary>
	private GameObject	_ObjectNormal;
	private GameObject	_ObjectHover;
	private GameObject	_ObjectActive;
	private GameObject	_ObjectLock;

	/// <summary>
	/// Local scales taken in Awake and put back on children as they are hidden, undoing scale
	/// changes made while they were shown.
	/// </summary>
	private Vector3		_ScaleNormal;
	private Vector3		_ScaleHover;
	private Vector3		_ScaleActive;
	private Vector3		_ScaleLock;

	/// <summary>
	/// Zero means enlarge the existing BoxCollider by 20% instead of setting a size.
	/// </summary>
	public Vector3 _ColliderSize = Vector3.zero;
	public AudioClip _AudioClip;

	/// <summary>
	/// Null means the button has no payload, so NoDrop is true and no ghost is made.
	/// </summary>
	private object[]	_DragData;
	private DropEvent	_DropEvent;
	private DropFailedEvent _DropFailedEvent;
	/// <summary>
	/// Lets a release over the same button count as a drop on itself.
	/// </summary>
	private bool		_DropSelf;

	
	/// <summary>
	/// Falls back to the default button sound, then resizes the collider; for example a size of (1,
	/// 0.5, 1) becomes (1.2, 0.6, 1.2).
	/// </summary>
	protected void Start()
	{
		if(_AudioClip == null)
		{
			_AudioClip = SoundManager.GetSound( SoundManager.SFXType.BUTTON );
		}
		_MouseStartPos = Vector3.zero;
		_MouseCurrentPos = Vector3.zero;
		_MouseDownTime = 0.0f;

		BoxCollider collider = base.GetComponent<BoxCollider>();
		if( collider != null )
		{
			if( _ColliderSize.Equals( Vector3.zero ) )
			{
				Vector3 size = collider.size;
				collider.size = size * 1.2f;
			}
			else
			{
				collider.size = _ColliderSize;
			}
		}
	}
	
	public static UIObjectButton Add(Vector3 pos, CallBack func, object[] args, string path, bool one_time_active)
	{
		// The prefab's root must carry UIObjectButton, or button is null and the next line throws.
		GameObject obj = Instantiate(Resources.Load(path), pos, Quaternion.identity) as GameObject;
		UIObjectButton button = obj.GetComponent<UIObjectButton>();
		button.SetCallBack(func, args);
		button.SetOneTimeActive(one_time_active);
		
		return button;
	}
	
	public void UpdateSprite(Sprite normal, Sprite hover, Sprite active, Sprite lock_)
	{
		UpdateNormalSprite(normal);
		UpdateHoverSprite(hover);
		UpdateActiveSprite(active);
		UpdateLockSprite(lock_);
	}
	
	public void UpdateSprite(Sprite normal, Sprite hover, Sprite active)
	{
		UpdateNormalSprite(normal);
		UpdateHoverSprite(hover);
		UpdateActiveSprite(active);
	}

	public void UpdateStickerIconSprite( int sticker_id )
	{
		// The state's renderer is passed to the lookup alongside the id, for all three states and
		// for lock when present.
		_ObjectNormal.GetComponent<SpriteRenderer>().sprite = StickerDB.GetIcon( sticker_id, _ObjectNormal.GetComponent<SpriteRenderer>() );
		_ObjectHover.GetComponent<SpriteRenderer>().sprite = StickerDB.GetIcon( sticker_id, _ObjectHover.GetComponent<SpriteRenderer>() );
		_ObjectActive.GetComponent<SpriteRenderer>().sprite = StickerDB.GetIcon( sticker_id, _ObjectActive.GetComponent<SpriteRenderer>() );
		if( _ObjectLock != null )
		{
			_ObjectLock.GetComponent<SpriteRenderer>().sprite = StickerDB.GetIcon( sticker_id, _ObjectLock.GetComponent<SpriteRenderer>() );
		}
	}

	public void UpdateStickerPackIconSprite( int sticker_id )
	{
		_ObjectNormal.GetComponent<SpriteRenderer>().sprite = StickerPackDB.GetPackIcon( sticker_id, _ObjectNormal.GetComponent<SpriteRenderer>() );
		_ObjectHover.GetComponent<SpriteRenderer>().sprite = StickerPackDB.GetPackIcon( sticker_id, _ObjectHover.GetComponent<SpriteRenderer>() );
		_ObjectActive.GetComponent<SpriteRenderer>().sprite = StickerPackDB.GetPackIcon( sticker_id, _ObjectActive.GetComponent<SpriteRenderer>() );
		if( _ObjectLock != null )
		{
			// The lock state takes the pack's lock icon rather than the plain pack icon.
			_ObjectLock.GetComponent<SpriteRenderer>().sprite = StickerPackDB.GetPackIconLock( sticker_id, _ObjectLock.GetComponent<SpriteRenderer>() );
		}
	}

	public void UpdateIconSprite( int item_id )
	{
		_ObjectNormal.GetComponent<SpriteRenderer>().sprite = ItemsDB.GetIcon( item_id, _ObjectNormal.GetComponent<SpriteRenderer>() );
		_ObjectHover.GetComponent<SpriteRenderer>().sprite = ItemsDB.GetIcon( item_id, _ObjectHover.GetComponent<SpriteRenderer>() );
		_ObjectActive.GetComponent<SpriteRenderer>().sprite = ItemsDB.GetIcon( item_id, _ObjectActive.GetComponent<SpriteRenderer>() );
		if( _ObjectLock != null )
		{
			_ObjectLock.GetComponent<SpriteRenderer>().sprite = ItemsDB.GetIcon( item_id, _ObjectLock.GetComponent<SpriteRenderer>() );
		}
	}

	public void UpdateNormalSprite(Sprite sprite)
	{
		_ObjectNormal.GetComponent<SpriteRenderer>().sprite = sprite;
	}
		
	public void UpdateHoverSprite(Sprite sprite)
	{
		_ObjectHover.GetComponent<SpriteRenderer>().sprite = sprite;
	}
	
	public void UpdateActiveSprite(Sprite sprite)
	{
		_ObjectActive.GetComponent<SpriteRenderer>().sprite = sprite;
	}
	
	public void UpdateLockSprite(Sprite sprite)
	{
		if(_ObjectLock != null)
		{
			_ObjectLock.GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}
	
	public void Remove()
	{
		GameObject.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Clears _AlreadyActive so a rebound one-time button can be pressed again, though its look is
	/// not changed here.
	/// </summary>
	public void SetCallBack(CallBack func, params object[] args)
	{
		_CallBack = func;
		_ARGS = args;
		_AlreadyActive = false;
	}
	
	/// <summary>
	/// Leaving both func and drag_data null keeps the button a normal button for IsNormalButton.
	/// </summary>
	public void SetDragEvent(DragEvent func, object[] drag_data = null, DropFailedEvent failed_func = null)
	{
		_DragEvent = func;
		_DragData = drag_data;
		_DropFailedEvent = failed_func;
	}

	public void SetDropEvent(DropEvent func, bool is_drop_self)
	{
		_DropEvent = func;
		_DropSelf = is_drop_self;
	}
	
	public void SetOneTimeActive(bool set)
	{
		_OneTimeActive = set;
	}
	
	/// <summary>
	/// Runs on Instantiate, so the child references exist before Add calls SetCallBack or any
	/// Update*Sprite method.
	/// </summary>
	protected void Awake()
	{	
		Transform trans = transform.Find("normal");
		if(trans != null)
		{
			_ObjectNormal = trans.gameObject;
		}
		
		trans = transform.Find("hover");
		if(trans != null)
		{
			_ObjectHover = trans.gameObject;
		}
		
		trans = transform.Find("active");
		if(trans != null)
		{
			_ObjectActive = trans.gameObject;
		}
		
		trans = transform.Find("lock");
		if(trans != null)
		{
			_ObjectLock = trans.gameObject;
		}
		
		if(_ObjectNormal != null)
		{
			_ScaleNormal = _ObjectNormal.transform.localScale;
		}
		
		if(_ObjectHover != null)
		{
			_ScaleHover = _ObjectHover.transform.localScale;
		}
		
		if(_ObjectActive != null)
		{
			_ScaleActive = _ObjectActive.transform.localScale;
		}
		
		if(_ObjectLock != null)
		{
			_ScaleLock = _ObjectLock.transform.localScale;
		}

		if(_ObjectActive != null && _ObjectActive.GetComponent<Renderer>() != null)
		{
			//process active 
			_ObjectActive.GetComponent<Renderer>().material.color = new Color(0.7f, 0.7f, 0.7f);
		}
		
		ShowNormal();
	}
	
	/// <summary>
	/// The parameter reads inverted: false hides the object and each child, true calls DoReset to
	/// show it again.
	/// </summary>
	public void Hide(bool set)
	{
		if(set == false)
		{
			gameObject.SetActive(false);
			
			if(_ObjectNormal != null)
			{
				_ObjectNormal.SetActive(false);
			}
			
			if(_ObjectHover != null)
			{
				_ObjectHover.SetActive(false);
			}
			
			if(_ObjectActive != null)
			{
				_ObjectActive.SetActive(false);
			}
			
			if(_ObjectLock != null)
			{
				_ObjectLock.SetActive(false);
			}
		}
		else
		{
			DoReset();
		}
	}

	/// <summary>
	/// Removes each state's Animator so scale stops being driven; a zero vector keeps the current
	/// scale, and the lock child is untouched.
	/// </summary>
	public void ClearAnimation(Vector3 normal, Vector3 hover, Vector3 active)
	{		
		if(_ObjectNormal != null)
		{
			Destroy(_ObjectNormal.GetComponent<Animator>());
			if( normal != Vector3.zero ) _ObjectNormal.transform.localScale = normal;
		}
		
		if(_ObjectHover != null)
		{
			Destroy(_ObjectHover.GetComponent<Animator>());
			if( hover != Vector3.zero ) _ObjectHover.transform.localScale = hover;
		}
		
		if(_ObjectActive != null)
		{
			Destroy(_ObjectActive.GetComponent<Animator>());
			if( active != Vector3.zero ) _ObjectActive.transform.localScale = active;
		}
	}
	
	/// <summary>
	/// Shows only the normal child and restores the stored scale of the hidden ones; the normal
	/// child's own scale is left as it is.
	/// </summary>
	private void ShowNormal()
	{
		if(_ObjectNormal != null)
		{
			_ObjectNormal.SetActive(true);
		}
		
		if(_ObjectHover != null)
		{
			_ObjectHover.SetActive(false);
		}
		
		if(_ObjectActive != null)
		{
			_ObjectActive.SetActive(false);
		}
		
		if(_ObjectLock != null)
		{
			_ObjectLock.SetActive(false);
		}
		
		if(_ObjectHover != null)
		{
			_ObjectHover.transform.localScale = _ScaleHover;
		}
		
		if(_ObjectActive != null)
		{
			_ObjectActive.transform.localScale = _ScaleActive;
		}
		
		if(_ObjectLock != null)
		{
			_ObjectLock.transform.localScale = _ScaleLock;
		}
	}
	
	private void ShowHover()
	{
		if(_ObjectNormal != null)
		{
			_ObjectNormal.SetActive(false);
		}
		
		if(_ObjectHover != null)
		{
			_ObjectHover.SetActive(true);
		}
		
		if(_ObjectActive != null)
		{
			_ObjectActive.SetActive(false);
		}
		
		if(_ObjectLock != null)
		{
			_ObjectLock.SetActive(false);
		}
		
		if(_ObjectNormal != null)
		{
			_ObjectNormal.transform.localScale = _ScaleNormal;
		}
		
		if(_ObjectActive != null)
		{
			_ObjectActive.transform.localScale = _ScaleActive;
		}
		
		if(_ObjectLock != null)
		{
			_ObjectLock.transform.localScale = _ScaleLock;
		}
	}
	
	private void ShowActive()
	{	
		if(_ObjectNormal != null)
		{
			_ObjectNormal.SetActive(false);
		}
		
		if(_ObjectHover != null)
		{
			_ObjectHover.SetActive(false);
		}
		
		if(_ObjectActive != null)
		{
			_ObjectActive.SetActive(true);
		}
		
		if(_ObjectLock != null)
		{
			_ObjectLock.SetActive(false);
		}
		
		if(_ObjectNormal != null)
		{
			_ObjectNormal.transform.localScale = _ScaleNormal;
		}
		
		if(_ObjectHover != null)
		{
			_ObjectHover.transform.localScale = _ScaleHover;
		}
		
		if(_ObjectLock != null)
		{
			_ObjectLock.transform.localScale = _ScaleLock;
		}
	}
	
	/// <summary>
	/// With a lock child it shows lock; without one it falls back to the active child, so a
	/// one-time button without lock art stays pressed.
	/// </summary>
	private void ShowLock()
	{
		if(_ObjectNormal != null)
		{
			_ObjectNormal.SetActive(false);
		}
		
		if(_ObjectHover != null)
		{
			_ObjectHover.SetActive(false);
		}
		
		if(_ObjectLock != null)
		{
			if(_ObjectActive != null)
			{
				_ObjectActive.SetActive(false);
			}
			
			if(_ObjectLock != null)
			{
				_ObjectLock.SetActive(true);
			}
		}
		else
		{
			if(_ObjectActive != null)
			{
				_ObjectActive.SetActive(true);
			}
		}
		
		if(_ObjectNormal != null)
		{
			_ObjectNormal.transform.localScale = _ScaleNormal;
		}
		
		if(_ObjectHover != null)
		{
			_ObjectHover.transform.localScale = _ScaleHover;
		}
		
		// The active scale is restored only when active was hidden in favour of lock.
		if(_ObjectLock != null && _ObjectActive != null)
		{
			_ObjectActive.transform.localScale = _ScaleActive;
		}
	}
	
	private void DoMouseEnter()
	{
	}
	
	private void DoMouseExit()
	{
	}
	
	/// <summary>
	/// Restores the look first, then lets DragDown settle any pending drag.
	/// </summary>
	public void DoMouseUp()
	{
		if(_AlreadyActive)
		{
			ShowLock();
		}
		else
		{
			ShowNormal();
		}
		
		DragDown();
		
		// activeSelf true with activeInHierarchy false means a parent was turned off, for example
		// by a drop callback; DoReset then reactivates and repaints the button.
		if( _ClickCancel && gameObject.activeSelf && gameObject.activeInHierarchy == false )
		{
			DoReset();
		}
	}
	
	public void DoMouseDown()
	{
		if(_AlreadyActive)
		{		
			return;
		}
		
		// Starts a fresh press: timer, start position and both cancel flags reset.
		_MouseDownTime = 0;
		
		_MouseStartPos = Input.mousePosition;
		_ClickCancel = false;
		
		_Forgot = false;
		
		ShowActive();
		
	}
	
	public void DoMouseUpAsButton()
	{
		// A press that became a drag was already settled in DragDown.
		if( _ClickCancel )
		{
			return;
		}

		if( DoUpAsButton() == false )
		{
			return;
		}
		
		if( gameObject.activeSelf && gameObject.activeInHierarchy == false )
		{
			DoReset();
		}
	}

	private bool DoUpAsButton()
	{
		// Locked or strayed presses return false with no sound and no callback.
		if(_AlreadyActive || _Forgot)
		{
			return false;
		}
		
		if(_AudioClip != null)
		{
			SoundManager.PlayAudioClip(_AudioClip,
			                           Camera.main.transform.position , 
			                           1.0f,
			                           SoundManager.SoundType.SFX);
		}
		
		// Locks one-time buttons before the callback runs, so the callback can still undo it, for
		// example with DoReset.
		DoVisualSelect();
		if(_CallBack != null)
		{
			_CallBack(_ARGS);
		}

		return true;
	}
	
	public void DoMouseDrag()
	{
		_MouseCurrentPos = Input.mousePosition;
		
		// Time grows only while drag events arrive; for example 20 pixels of movement, or about
		// 0.6 seconds of small moves, passes the threshold.
		_MouseDownTime += Time.deltaTime;
		
		if(Vector3.Distance(_MouseStartPos, _MouseCurrentPos) > 15.0f 
		   || _MouseDownTime > 0.5f   )
		{
			_ClickCancel = true;
		}
		
		if( _ClickCancel == true ) 
		{
			DragUp(this);				
			if( _DragEvent != null )
			{
				_DragEvent( (_MouseStartPos-_MouseCurrentPos) );
			}
		}
	}

	private bool NoDrop()
	{
		if( _DragData == null )
		{
			return true;
		}
		return false;
	}

	public static void DragUp(UIObjectButton drag_from)
	{
		
		// Stored before the NoDrop check so plain buttons are still tracked for DragDown and
		// ButtonUpdate.
		_DragFrom = drag_from;
		
		if( drag_from.NoDrop() == true )
		{
			return;
		}
		
		if(_DragObject == null)
		{
			_DragObject = new GameObject("drag_object");
			_DragObject.AddComponent<SpriteRenderer>().sprite = drag_from._ObjectNormal.GetComponent<SpriteRenderer>().sprite;
			_DragObject.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			Vector3 drag_from_pos = drag_from.transform.position;
			Vector3 mouse_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// For example, a button at (2, 1) with the mouse at (1.5, 0.8) gives an offset of
			// (0.5, 0.2); the mouse later at (3, 3) puts the ghost at (3.5, 3.2).
			_DragObjectPos = new Vector3( drag_from_pos.x - mouse_pos.x, drag_from_pos.y - mouse_pos.y );
		}
		// Assigning to Vector2 drops z, which is set on the next line to one unit in front of the
		// camera.
		Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) + _DragObjectPos;
		_DragObject.transform.position = new Vector3( pos.x , pos.y, Camera.main.transform.position.z + 1 );
	}

	private bool IsNormalButton()
	{
		if( NoDrop() && _DragEvent == null )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only cancelled presses are settled: a normal button still gets its click; otherwise the 3D
	/// raycast under the pointer chooses the target's DropEvent, or DropFailedEvent on a miss, a
	/// non-button hit or a target without a handler. Releasing on itself without _DropSelf does
	/// nothing.
	/// </summary>
	private static void DragDown()
	{
		if( _DragFrom != null 
		   && _DragFrom._ClickCancel == true    )
		{
			if( _DragFrom.IsNormalButton() == true )
			{
				_DragFrom.DoUpAsButton();
			}
			else
			{
				RaycastHit hitInfo;
				if( Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo ) )
				{
					UIObjectButton target = hitInfo.collider.GetComponent<UIObjectButton>();
					if( target != null )
					{
						if( _DragFrom != target || target._DropSelf == true )
						{
							if( target._DropEvent != null )
							{
								target._DropEvent( _DragFrom._DragData );
							}
							else if( _DragFrom._DropFailedEvent != null )
							{
								_DragFrom._DropFailedEvent( _DragFrom._DragData );
							}
						}
					}
					else if( _DragFrom._DropFailedEvent != null )
					{
						_DragFrom._DropFailedEvent( _DragFrom._DragData );
					}
				}
				else if( _DragFrom._DropFailedEvent != null )
				{
					_DragFrom._DropFailedEvent( _DragFrom._DragData );
				}
			}
		}
		// Runs on every release, cancelled or not, so no ghost or source outlives the press.
		if(_DragObject != null)
		{
			GameObject.DestroyImmediate(_DragObject);
		}
		_DragFrom = null;
	}
	
	/// <summary>
	/// Shows hover only when the ray under the mouse hits this object's own collider, then clears
	/// the lock.
	/// </summary>
	public void DoReset()
	{
		gameObject.SetActive(true);
		RaycastHit hitInfo;
		if(Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo)
		        && hitInfo.collider == gameObject.GetComponent<Collider>())
		{
			ShowHover();
		}
		else
		{
			ShowNormal();
		}
		_AlreadyActive = false;
	}
	
	
	/// <summary>
	/// Replays a full press and release; DoMouseDown clears _ClickCancel, so the click fires unless
	/// the button is locked.
	/// </summary>
	public void DoSelect()
	{
		DoMouseDown();
		DoMouseUp();
		DoMouseUpAsButton();
	}
	
	public void DoVisualSelect()
	{
		if(_OneTimeActive)
		{
			_AlreadyActive = true;
			ShowLock();
		}
	}
	
	/// <summary>
	/// Only a normal, unlocked button whose press became a drag is checked: moving past 150 pixels
	/// from the start marks it strayed and shows normal, and coming back within range shows active
	/// again. Buttons with a UI Button component keep their look and only the flag changes.
	/// </summary>
	public static void ButtonUpdate()
	{
		if( _DragFrom != null                          && 
		    _DragFrom.IsNormalButton() == true        && 
		    _DragFrom._AlreadyActive == false                )
		{
			if(Vector3.Distance(_DragFrom._MouseStartPos, _DragFrom._MouseCurrentPos) > 150.0f)
			{
				if(_DragFrom._Forgot == false)
				{
					Button button =_DragFrom.transform.GetComponent<Button>();

					if(button != null)
					{
					}
					else
					{
						_DragFrom.ShowNormal();
					}

					_DragFrom._Forgot = true;
				}
			}
			else if(_DragFrom._Forgot == true)
			{
				Button button=_DragFrom.transform.GetComponent<Button>();
				if(button!=null )
				{
				}
				else{
					_DragFrom.ShowActive();
				}
				_DragFrom._Forgot = false;
			}
		}
	}

	#region For New Unity UI event
	public void OnPointerDown(PointerEventData eventData)
	{
		DoMouseDown();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		DoMouseEnter();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		DoMouseExit();
	}

	/// <summary>
	/// The EventSystem raises click after up on the same object, so DoMouseUp runs before
	/// DoMouseUpAsButton.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		DoMouseUpAsButton();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		DoMouseUp();
	}

	public void OnDrag(PointerEventData eventData)
	{
		DoMouseDrag();
	}
	#endregion
	
}
