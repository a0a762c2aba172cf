using UnityEngine;

public class UITransition : MonoBehaviour {
	public float updateSpeedX { 
		set {
			speed_x = value;
			Move();
		}
	}

	public float updateSpeedY { 
		set {
			speed_y = value;
			Move();
		}
	}

	public float speed_x = 0;
	public float speed_y = 0;
	public Vector3 _Start = Vector3.zero;
	public Vector3 _End = Vector3.zero;
	private float remain_x = 0;

	private bool _isToStart = false;
	private bool _isToEnd = false;

	public bool isToStart {
		get {
			return _isToStart;
		}
	}

	public bool isToEnd {
		get {
			return _isToEnd;
		}
	}

	void Start()
	{
		transform.localPosition = _Start;
		Move();
	}

	void Move() {
		_isToStart = _isToEnd = false;

		// Only the x distance that is left to _End (or to _Start for a negative speed) is tracked;
		// y and z are never moved.
		remain_x = Vector3.Distance(new Vector3(speed_x < 0 ? _Start.x : _End.x, 0, 0), new Vector3(transform.localPosition.x, 0, 0));
	}

	// Update is called once per frame
	void Update () {
		// x
		if (remain_x != 0) {
			float delta_x = Time.deltaTime * speed_x;
			// Positive speed moves right toward the end and negative speed moves left toward the
			// start, each by the remaining distance.
			if (speed_x > 0) {
				remain_x -= delta_x;
			} else if (speed_x < 0) {
				remain_x += delta_x;
			}

			// Overshoot is taken off the last step so the move stops exactly when the distance
			// runs out, and the matching arrival flag is set.
			if (remain_x < 0) {
				if (speed_x > 0) {
					delta_x += remain_x;
					_isToEnd = true;
				} else if (speed_x < 0) {
					delta_x -= remain_x;
					_isToStart = true;
				}
				remain_x = 0;
			}

			transform.localPosition = new Vector3(transform.localPosition.x + delta_x, transform.localPosition.y, transform.localPosition.z);
		}
	}
}
