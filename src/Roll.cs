/*
 * Drives a prize wheel: a one-time click starts it once any multiplier animation finishes, Update
 * rotates it each frame by a per-frame angle that grows to max_angle, and StopRoll supplies the
 * reward sector. smoothStopPoint then eases the wheel into that 45-degree sector and reports the
 * reward. Init must run before DoReset, which uses the button Init fetches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Roll : MonoBehaviour {

	public GameObject wheel;
	public GameObject arrow;
	public GameObject smoke;

	/// <summary>
	/// Degrees of rotation applied per frame at full speed, not per second.
	/// </summary>
	public float max_angle = 10f;
    private bool rolled;
	public float angle;
	private float rolltime;
	private bool stop;
    private bool start_stop;
    private float target_angle;
    private float angle_left;

    private float angle_to_next_sound = 22.5f;
    private bool bonus_fin;

	private int reward = -1;

    private bool open_card;

	private bool _IsSoundWhoosh;

    /// <summary>
    /// Sector index chosen with debug keys 1 to 8 (values 0 to 7), or -1 for none; it is passed to
    /// the debug selection call.
    /// </summary>
    private int _MarkReward = -1;
    public bool _IsDailyBonus = true;

    private UIObjectButton button;

	public void Init()
	{
		button = GetComponent<UIObjectButton>();
		button.SetCallBack(DoMouseUpAsButton, null);
		button.SetOneTimeActive(true);

		wheel.transform.rotation = Quaternion.identity;

		DoReset();
	}

	public void DoReset()
	{
		bonus_fin = false;
		rolled = false;

		_MarkReward = -1;

		_IsSoundWhoosh = false;

		smoke.gameObject.SetActive(false);

		smoke.gameObject.GetComponent<Animator>().enabled = false;

		button.DoReset();
	}
	
	
	// Update is called once per frame
	public void Update () {
		// Nothing moves until both the click and the multiplier wait are done; the whoosh plays
		// once per roll because DoReset clears its flag.
		if(rolled && bonus_fin)
		{
			if(!_IsSoundWhoosh)
			{
				_IsSoundWhoosh = true;

				SoundManager.PlayAudioClip(SoundManager.SFXType.WHOOSH, Camera.main.transform.position, 1.0f);
			}

			RollWheel();
		}

		if(Game.debug)
		{
			if( Input.GetKey (KeyCode.Escape))
			{
				_MarkReward = -1;
			}

			if( Input.GetKey (KeyCode.Alpha1))
			{
				_MarkReward = 0;
			}

			if( Input.GetKey (KeyCode.Alpha2))
			{
				_MarkReward = 1;
			}

			if( Input.GetKey (KeyCode.Alpha3))
			{
				_MarkReward = 2;
			}

			if( Input.GetKey (KeyCode.Alpha4))
			{
				_MarkReward = 3;
			}

			if( Input.GetKey (KeyCode.Alpha5))
			{
				_MarkReward = 4;
			}

			if( Input.GetKey (KeyCode.Alpha6))
			{
				_MarkReward = 5;
			}

			if( Input.GetKey (KeyCode.Alpha7))
			{
				_MarkReward = 6;
			}

			if( Input.GetKey (KeyCode.Alpha8))
			{
				_MarkReward = 7;
			}
		}
    }


	public void DoMouseUpAsButton(object[] args)
	{
		if(!rolled)
		{
            if (_IsDailyBonus)
            {
                Camera.main.GetComponent<UIDailyWheel>().DoPlayAnimAliceGoRoll();
            }

			rolled = true;

			clearData();

			if(_IsDailyBonus)
			{
				Transform multi = transform.parent.parent.Find("multi");
				// A multiplier text other than "x 1" plays the bonus animation and delays spinning
				// by its length plus 0.75 s; without a multi child, or at x 1, the wheel starts on
				// the next frame.
				if(multi != null && !multi.Find("cross").GetComponent<TMPro.TextMeshPro>().text.Equals("x 1"))
				{
					multi.GetComponent<Animation>().Play("bonus");
					StartCoroutine(WaitAndCallback(multi.GetComponent<Animation>()["bonus"].length + 0.75f));

					SoundManager.PlayAudioClip(SoundManager.SFXType.X, Camera.main.transform.position, 1.0f);
				}
				else
				{
					bonus_fin = true;
				}

				if(Game.debug)
				{
					Camera.main.GetComponent<UIDailyWheel>().DailyBonusSelectDebug(_MarkReward);
				}
				else
				{
					Camera.main.GetComponent<UIDailyWheel>().DailyBonusSelect();
				}
			}
			else
			{
				bonus_fin = true;
			}
		}
	}

	public void StopRoll(int r)
	{
		stop = true;
		reward = r;

		smoke.gameObject.GetComponent<Animator>().SetBool("end", true);
	}

	private void RollWheel()
	{
		Transform wheel_t = wheel.transform;
		float dt = Time.deltaTime;

		if(!stop)
		{
			if(!smoke.activeSelf)
			{
				smoke.gameObject.SetActive(true);

				smoke.gameObject.GetComponent<Animator>().enabled = true;
				smoke.gameObject.GetComponent<Animator>().Play(0, -1, 0f);
			}

			// The per-frame step grows by 45 degrees each second: at 60 fps it reaches the default
			// cap of 10 after about 13 frames.
			angle += dt * 45f;

            if (angle > max_angle)
                angle = max_angle;
        }
		else
		{
            // Until a reward arrives, angle keeps its last value, so the wheel keeps spinning at
            // that speed.
            if (reward >= 0) {
                angle = smoothStopPoint(reward);
            }
		}
		
		rolltime += dt;

        // Plays one tick each time the wheel crosses a sector edge at 22.5 + 45k degrees; the
        // distance is recomputed from the angle after this frame's step.
        angle_to_next_sound -= angle;
        if(angle_to_next_sound <= 0)
		{
			SoundManager.SFXType sfx_type = SoundManager.SFXType.TICK1;

			int r = UnityEngine.Random.Range(0, 3);
			if(r == 1) sfx_type = SoundManager.SFXType.TICK2;
			else if(r == 2) sfx_type = SoundManager.SFXType.TICK3;

			SoundManager.PlayAudioClip(sfx_type, Camera.main.transform.position, 1.0f);

			// Example: z 0 before rotating and angle 10 give ceil(-12.5/45)*45 + 22.5 - 10 = 12.5
			// degrees to the next edge.
			angle_to_next_sound = Mathf.Ceil((wheel_t.transform.eulerAngles.z + angle - 22.5f)/ 45) * 45 + 22.5f - (wheel_t.transform.eulerAngles.z + angle);
		}

        wheel_t.Rotate(new Vector3(0f, 0f, angle));
	}

	private void clearData()
	{
        angle = 0f;
        rolltime = 0f;
        stop = false;
        start_stop = false;
		reward = -1;
        target_angle = 0;
        angle_left = 0;
        open_card = false;
        angle_to_next_sound = 22.5f;
	}

	public void SetRot(int select)
	{
        Vector3 v = wheel.transform.rotation.eulerAngles;
        wheel.transform.rotation = Quaternion.Euler(new Vector3(v.x, v.y, select * 45));
	}

    /// <summary>
    /// Returns this frame's rotation step while stopping. Sector r spans r*45 plus or minus 22.5
    /// degrees; sector 0 wraps past 360, hence the OR test. Until the wheel enters that sector it
    /// returns max_angle.
    /// </summary>
    private float smoothStopPoint(int r) {
        float angle = wheel.transform.rotation.eulerAngles.z;
        float min = r * 45f - 22.5f;
        float max = min + 45f;
        if(!start_stop) {
            if(r == 0) {
                min = 337.5f;
                max = 22.5f;
                if(angle > min || angle < max) {
                    start_stop = true;
                    target_angle = r * 45 + Random.Range(-10f, 22.5f);
                    // Aims for four more turns (1440) plus an offset inside the sector, less the
                    // max_angle step this call still returns. Example: r=2, angle 80, target 95
                    // gives 95 - 80 + 1440 - 10 = 1445.
                    angle_left = target_angle - angle + 1440f - max_angle;
                }
            } else {
                if(angle > min && angle < max) {
                    start_stop = true;
                    target_angle = r * 45 + Random.Range(-10f, 22.5f);
                    angle_left = target_angle - angle + 1440f - max_angle;
                }
            }
        }
        else {
            // The step shrinks in proportion to the distance left, clamped to 0.1..max_angle: with
            // 1445 left and max 10 it is clamped to 10; with 72 left it is 0.5.
            float step = max_angle * angle_left / 1440;

            // Near the end, while the arrow's z rotation lies between 270 and 355, each frame
            // returns a small reverse step of (360 - z)/180, at least 0.05; z 300 gives about
            // 0.33. The -1 makes the reward fire once the arrow leaves that range.
            if (angle_left < 1.0f && arrow.transform.eulerAngles.z < 355f && arrow.transform.eulerAngles.z > 270f) {
                angle_left = -1.0f;
                float nudge = (360f - arrow.transform.eulerAngles.z) / 180;
                if (nudge < 0.05f)
                    nudge = 0.05f;
                return -nudge;
            }

            if (angle_left < 0f) {
                if(!open_card) {
                    open_card = true;
                    if (_IsDailyBonus)
                    {
                        Camera.main.GetComponent<UIDailyWheel>().DoDailyReward(r);
                    }
                    else
                    {
						transform.parent.parent.GetComponent<UIEventWheel>().DoRewardShow(r);
                    }
                }
                return 0f;
            }

            if (step > max_angle) {
                step = max_angle;
            }
            if (step < 0.1f) {
                step = 0.1f;
            }
            angle_left -= step;

            return step;
        }
        return max_angle;
    }

	private IEnumerator WaitAndCallback(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		bonus_fin = true;
	}
}
