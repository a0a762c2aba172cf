/*
 * Drives a three-slot carousel of stake values. Each entry from the game's cost list becomes a
 * text object placed left, centre or right of the selected index, and the centre one is drawn
 * larger and opaque. Steps come either from a queue (MoveNext, MovePrevious) or from a drag
 * (MoveCustom, then ResetControlSelf), and the two kinds exclude each other. Both go through Move,
 * which sets each entry's start and target values. Update advances each entry's progress, and when
 * progress reaches 1 it calls Finish to shift _CurrentIndex and lays the entries out again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlK : MonoBehaviour {
	public GameObject _Point0;
	public GameObject _Point1;
	public GameObject _Point2;

	/// <summary>
	/// Index of the entry in the centre slot; Finish lowers it by one for a step of +1.
	/// </summary>
	private int 	_CurrentIndex = 0;
	private bool 	_IsMax = false;
	private bool 	_IsMin = false;
	/// <summary>
	/// Set by Move and cleared in Update, so only the first entry to complete in a frame calls
	/// Finish.
	/// </summary>
	private bool 	_IsUpdateStep = false;
	/// <summary>
	/// Drag direction: +1, -1, or 0 when no drag is under way; nonzero blocks MoveNext and
	/// MovePrevious.
	/// </summary>
	private int 	_CustomStep = 0;

	/// <summary>
	/// These arrays are indexed by slot: 0 left, 1 centre, 2 right.
	/// </summary>
	private float[] _TextLerpSize = new float[]{ 2f, 4f, 2f };
	private Color[] _ColorLerpSize = new Color[]{
		new Color(0.75f,0.75f,0.75f,0.25f),
		new Color(1f,1f,1f,1f),
		new Color(0.75f,0.75f,0.75f,0.25f),
	};
	private Vector3[] _MoveLerpSize = new Vector3[]{
		Vector3.zero,
		Vector3.zero,
		Vector3.zero,
	};

	private string _CurrentCost = string.Empty;
	private List<GameCost> _GameCost = new List<GameCost>();
	/// <summary>
	/// Pending steps; the head stays in the list while it animates and Finish removes it.
	/// </summary>
	private List<int> 	_AutoMove = new List<int>();

	public class GameCost {
		public string value;
		public GameObject obj;
		public float text_start;
		public Vector3 move_start;
		public Vector3 scale_start;
		public Color color_start;
		public float text_terget;
		public Vector3 move_terget;
		public Vector3 scale_target;
		public Color color_target;
		/// <summary>
		/// cur is animation progress and is -1 at rest, so Update skips the entry; target caps it
		/// at 1 for a full step or at the drag amount.
		/// </summary>
		public float cur;
		public float target;
	}
		
	public int currentIndex {
		// Subtracts queued steps, so index 3 with two +1 steps queued reads 1, and isMin/isMax
		// refuse steps past either end.
		get { return _CurrentIndex - SumPendingStep(); }
		set { _CurrentIndex = value; Idle(); }
	}
	public string currentCost {
		get { return _GameCost[_CurrentIndex].value; }
	}
	public bool isMax { 
		get { return currentIndex == _GameCost.Count - 1; } 
	}
	public bool isMin { 
		get { return currentIndex == 0; }
	}

	protected void Start () 
	{
		_MoveLerpSize[0] = _Point0.transform.localPosition;
		_MoveLerpSize[1] = _Point1.transform.localPosition;
		_MoveLerpSize[2] = _Point2.transform.localPosition;

		UpdateGameCost();
	}

	public void UpdateGameCost() {
		List<int> instance_list = Game.GetInstance().gameCost;
		if (instance_list == null) {
			return;
		}

		for (int i=0;i<_GameCost.Count;i++) {
			if (_GameCost[i].obj != null) {
				Destroy(_GameCost[i].obj);
			}
		}
		_GameCost.Clear();

		for (int i=0;i<instance_list.Count;i++) {
			_GameCost.Add(new GameCost() {
				value = Helper.Number(instance_list[i])
			});
		}
		// A shorter list moves the selection onto its last stake.
		if (_CurrentIndex >= _GameCost.Count) {
			_CurrentIndex = _GameCost.Count > 0 ? _GameCost.Count - 1 : 0;
		}
		Idle();
	}
		
	#region Lerp Size

	// เริ่มต้นเทรน
	private void Idle() 
	{
		for (int i=0;i<_GameCost.Count;i++) {
			InitIdleObjectCost(i);
		}
	}

	// สั่งให้เทรนเคลื่อนไหว
	private void Move(int step)
	{
		for (int i=0;i<_GameCost.Count;i++) {
			InitMoveObjectCost(i, step);
		}
		_IsUpdateStep = true;
	}

	private void UpdateControlSelf(float v)
	{
		for (int i=0;i<_GameCost.Count;i++) {
			UpdateMoveObjectCost(i, v);
		}
	}

	private void InitIdleObjectCost(int index)
	{
		GameCost cost = GetGameCost(index);
		if (cost == null) {
			return;
		}

		// ตำแหน่งที่จะต้องเลื่อนไป
		int diffidx = Mathf.Abs(index - _CurrentIndex);
		// สำหรับตั้งต้นใหม่
		int movidx = 1;
		if (index - _CurrentIndex < 0) {
			movidx = 0;
		}
		else if (index - _CurrentIndex > 0) {
			movidx = 2;
		}

		if (cost.obj == null) {
			// Objects are created here once and reused on later idles; passing false to SetParent
			// keeps the local values set below.
			cost.obj = Instantiate(Resources.Load("Lobby/k")) as GameObject;
		}
		cost.obj.transform.SetParent(transform, false);

		cost.obj.transform.localPosition	= _MoveLerpSize[movidx];

		// ตรวจสอบขนาด
		cost.obj.transform.localScale 	= diffidx <= 1 ? Vector3.one : Vector3.zero;

		cost.cur = -1;
		cost.target = 1;
		cost.text_start = _TextLerpSize[movidx];
		cost.move_start = cost.obj.transform.localPosition;
		cost.scale_start = cost.obj.transform.localScale;
		cost.color_start = _ColorLerpSize[movidx];

		TMPro.TextMeshPro tm = cost.obj.GetComponent<TMPro.TextMeshPro>();
		tm.text = cost.value;
		tm.fontSize = _TextLerpSize[movidx];
		tm.color = _ColorLerpSize[movidx];
	}

	// ให้เลื่อนตำน่งของเทรน
	private void InitMoveObjectCost(int index, int step)
	{
		GameCost cost = GetGameCost(index);
		// Entries more than two slots from the centre after the step keep cur at -1 and stay
		// still.
		int diffidx = Mathf.Abs((index - _CurrentIndex)+step);
		if (cost == null || diffidx > 2) {
			return;
		}

		// ตำแหน่งที่จะต้องเลื่อนไป
		int offset_after_step = (index - _CurrentIndex)+step;
		// สำหรับตั้งต้นใหม่
		int movidx = 1;
		if (offset_after_step < 0) {
			movidx = 0;
		}
		else if (offset_after_step > 0) {
			movidx = 2;
		}

		// ตรวจสอบขนาด
		Vector3 scale_target = Vector3.one;
		int offset = (index - _CurrentIndex);
		// Example with step +1 and _CurrentIndex 3: entry 2 slides from left to centre, entry 3
		// from centre to right, entry 4 stays right and shrinks to zero, entry 1 stays left and
		// grows from zero, and entry 0 returns at the -2 check.
		if (step > 0) {
			if (offset_after_step == -2) {
				return;
			}
			else if (offset == -2) {
				movidx = 0;
			}
			else if (offset == 1) {
				scale_target = Vector3.zero;
			}
		}
		else if (step < 0) {
			if (offset_after_step == 2) {
				return;
			}
			else if (offset == 2) {
				movidx = 2;
			}
			else if (offset == -1) {
				scale_target = Vector3.zero;
			}
		}

		cost.cur = 0;
		cost.move_terget = _MoveLerpSize[movidx];
		cost.text_terget = _TextLerpSize[movidx];
		cost.color_target = _ColorLerpSize[movidx];
		cost.scale_target = scale_target;
	}

	private void UpdateMoveObjectCost(int index, float v)
	{
		GameCost data = GetGameCost(index);
		if (data == null) {
			return;
		}

		// Caps progress at the drag amount, so entries follow the drag instead of running to 1.
		data.target = v;
	}

	#endregion

	public GameCost GetGameCost(int index) {
		if (index < 0 || index >= _GameCost.Count) {
			return null;
		}
		return _GameCost[index];
	}

	public bool MoveNext() {
		if (_CustomStep != 0) {
			return false;
		}

		if (isMin == false) {
			_AutoMove.Add(1);
			return true;
		}
		return false;
	}

	public bool MovePrevious() {
		if (_CustomStep != 0) {
			return false;
		}

		if (isMax == false) {
			_AutoMove.Add(-1);
			return true;
		}
		return false;

	}

	public bool isUpdateStep { 
		get { return _IsUpdateStep; }
	}

	public bool MoveCustom(float v) {
		if (_AutoMove.Count > 0) {
			return false;
		}

		if (v > 0 && !isMin) {
			if (_CustomStep != 1) {
				_CustomStep = 1;
				Move(_CustomStep);
			}
		}
		else if (v < 0 && !isMax) {
			if (_CustomStep != -1) {
				_CustomStep = -1;
				Move(_CustomStep);
			}
			// Negated so the target is a progress fraction above 0.
			v *= -1;
		}
		else {
			v = 0;
		}
		if (v != 0) {
			UpdateControlSelf(v);
			return true;
		}
		return false;
	}

	public int SumPendingStep() {
		int sum = 0;
		for (int i=0;i<_AutoMove.Count;i++) {
			sum += _AutoMove[i];
		}
		return sum;
	}

	public void ResetControlSelf() {
		float v = 0f;
		for (int i=0;i<_GameCost.Count;i++) {
			if (_GameCost[i].cur != -1f) {
				v = _GameCost[i].cur;
			}
			_GameCost[i].target = 1f;
		}
		// A release under 0.35 is undone. Finish(false) commits the step without notifying the
		// lobby, Idle snaps to that layout, and the opposite move starts at 1 - v. A release at
		// 0.2 resumes the reverse slide at 0.8, back to the old index. Otherwise targets of 1 let
		// the move complete.
		if (v > 0f && v < 0.35f) {
			int reverse_step = _CustomStep * -1;
			Finish(false);
			Idle();
			MoveCustom(reverse_step);
			for (int i=0;i<_GameCost.Count;i++) {
				if (_GameCost[i].cur != -1f) {
					_GameCost[i].cur = 1f - v;
				}
			}
		}
	}

	private void Finish(bool update) {
		int step = 0;
		if (_CustomStep != 0) {
			step = _CustomStep;
		}
		else {
			step = _AutoMove[0];
			_AutoMove.RemoveAt(0);
		}

		// Wraps past the ends: index 0 with step +1 on 5 entries gives 4.
		int i = _CurrentIndex - step;
		if (i < 0) {
			i = _GameCost.Count + i;
		}
		else if (i >= _GameCost.Count) {
			i -= _GameCost.Count;
		}
		_CurrentIndex = i;

		if (_CustomStep != 0) {
			_CustomStep = 0;

			// Only drags that complete in Update notify the lobby; queued steps do not.
			if (update) {
				UILobby lobby = Camera.main.GetComponent<UILobby>();
				if (lobby != null) {
					lobby.UpdateCreateKControl();
				}
			}
		}
	}

	// Update is called once per frame
	protected void Update () 
	{
		bool moving = false;
		for (int i=0;i<_GameCost.Count;i++) {

			GameCost cost = _GameCost[i];
			if (cost.obj == null || cost.cur == -1) {
				continue;
			}

			// The first finished entry commits the step, then each finished entry is laid out
			// again around the new index.
			if (cost.cur == 1f) {
				if (_IsUpdateStep) {
					_IsUpdateStep = false;
					Finish(true);
				}
				InitIdleObjectCost(i);
			}
			else {
				moving = true;
				// Progress rises by two per second, so a full step takes half a second.
				cost.cur += Time.deltaTime*2;
				if (cost.cur > cost.target) {
					cost.cur = cost.target;
				}

				cost.obj.transform.localPosition	= Vector3.Lerp(cost.move_start, cost.move_terget, cost.cur);
				cost.obj.transform.localScale 	= Vector3.Lerp(cost.scale_start, cost.scale_target, cost.cur);
				cost.obj.GetComponent<TMPro.TextMeshPro>().color = Color.Lerp(cost.color_start, cost.color_target, cost.cur);
				TMPro.TextMeshPro tm = cost.obj.GetComponent<TMPro.TextMeshPro>();
				tm.fontSize = Mathf.Lerp(cost.text_start, cost.text_terget, cost.cur);
			}
		}

		// alway run
		if (moving == false && _AutoMove.Count > 0) {
			int step = _AutoMove[0];
			Move(step);
		}
	}
}
