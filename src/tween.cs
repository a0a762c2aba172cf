/*
 * Turns inspector-authored lists into actions for four events: start, click, play-in and play-out.
 * Each action is a function name, a JSON parameter string and a target object. Start runs once,
 * guarded by is_init and also reachable through init; it parses every JSON string with MiniJSON
 * into an EventFunction and then fires the start actions. Each action is dispatched by SendMessage
 * to the handler of that name on this GameObject, such as FadeTo or MoveToEase. The handler reads
 * string values from param and drives iTween on the action's target. Clicks are ignored while the
 * main camera has moved since the press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class tween : MonoBehaviour {
	/// <summary>
	/// Parallel lists: start[i], start_param[i] and start_obj[i] form one action. The loops count
	/// by the _param list, so the name and object lists need at least that many entries; the same
	/// holds for the mouse, in and out groups.
	/// </summary>
	public List<string> start;
	public List<string> start_param;
	public List<string> mouse;
	public List<string> mouse_param;
	public List<string> in_;
	public List<string> in_param;
	public List<string> out_;
	public List<string> out_param;
	
	public List<GameObject> start_obj;
	public List<GameObject> mouse_obj;
	public List<GameObject> in_obj;
	public List<GameObject> out_obj;
	
	List<EventFunction> start_actions;
	List<EventFunction> mouse_actions;
	List<EventFunction> in_actions;
	List<EventFunction> out_actions;
	
	/// <summary>
	/// Set by OnMouseDrag when the camera has moved more than 0.05 on x or y since OnMouseDown, and
	/// cleared in OnMouseUp.
	/// </summary>
	bool drag;
	Vector3 camera_pos;
	bool is_init;

    /// <summary>
    /// param is a parsed JSON object. Handlers cast numbers to string before float.Parse, so values
    /// must be quoted strings such as "0.5", while "active" must be a JSON boolean.
    /// </summary>
    public class EventFunction {
        public string func;
        public IDictionary param;
        public GameObject obj;
    }

    /// <summary>
    /// Lets callers build the actions before Unity's own Start; is_init stops a second parse and a
    /// second run of the start actions.
    /// </summary>
    public void init() {
        Start();
    }

	void Start () {
	    
        if(is_init) {
            return;
        }
		is_init = true;
		start_actions = new List<EventFunction>();
		for(int i = 0; i < start_param.Count; ++i) {
			IDictionary p = MiniJSON.Json.Deserialize(start_param[i]) as IDictionary;
			EventFunction action = new EventFunction();
			action.func = start[i];
			action.param = p;
			action.obj = start_obj[i];
			start_actions.Add(action);
		}
		
		mouse_actions = new List<EventFunction>();
		for(int i = 0; i < mouse_param.Count; ++i) {
			IDictionary p = MiniJSON.Json.Deserialize(mouse_param[i]) as IDictionary;
			EventFunction action = new EventFunction();
			action.func = mouse[i];
			action.param = p;
			action.obj = mouse_obj[i];
			mouse_actions.Add(action);
		}
		
		in_actions = new List<EventFunction>();
		for(int i = 0; i < in_param.Count; ++i) {
			IDictionary p = MiniJSON.Json.Deserialize(in_param[i]) as IDictionary;
			EventFunction action = new EventFunction();
			action.func = in_[i];
			action.param = p;
			action.obj = in_obj[i];
			in_actions.Add(action);
		}
		
		out_actions = new List<EventFunction>();
		for(int i = 0; i < out_param.Count; ++i) {
			IDictionary p = MiniJSON.Json.Deserialize(out_param[i]) as IDictionary;
			EventFunction action = new EventFunction();
			action.func = out_[i];
			action.param = p;
			action.obj = out_obj[i];
			out_actions.Add(action);
		}
		
		for(int i = 0; i < start_actions.Count; ++i) {
			// SendMessage invokes the named method on every component of this GameObject and
			// passes the EventFunction. By default a name with no receiver logs an error.
			SendMessage(start_actions[i].func, start_actions[i]);
		}

	}
	
	/// <summary>
	/// The drag check keeps a release after the camera has scrolled from counting as a tap.
	/// </summary>
	void OnMouseUpAsButton() {
		if(drag) {
			return;
		}
		for(int i = 0; i < mouse_actions.Count; ++i) {
			SendMessage(mouse_actions[i].func, mouse_actions[i]);
		}
	}
	
	void PlayIn() {
		// An object activated in this frame (ActiveBeforePlayIn) has not had its Start yet.
		init();
		for(int i = 0; i < in_actions.Count; ++i) {
			SendMessage(in_actions[i].func, in_actions[i]);
		}
	}
	
	void PlayOut() {
		for(int i = 0; i < out_actions.Count; ++i) {
			SendMessage(out_actions[i].func, out_actions[i]);
		}
	}
	
	void OnMouseDown() {
		// Example: the press records camera x = 0; if the camera then reaches x = 0.06,
		// OnMouseDrag sees 0.06 > 0.05 and sets drag.
		camera_pos = Camera.main.transform.position;
	}
	
	void OnMouseDrag () {
		Vector3 now_camera_pos = Camera.main.transform.position; 
		if (Mathf.Abs(now_camera_pos.y - camera_pos.y) > 0.05f || Mathf.Abs(now_camera_pos.x - camera_pos.x) > 0.05f) {
			drag = true;
		}
		if (Camera.main.transform.Find ("move_camera") != null) {
		}
	}
	
	void OnMouseUp(){
		drag = false;
		
	}
	
	void Active(EventFunction p) {
		p.obj.SetActive((bool)p.param["active"]);
	}
	
	/// <summary>
	/// Needs "point" (target alpha) and "time"; "delay" is optional and defaults to 0.
	/// </summary>
	void FadeTo(EventFunction p) {
		float delay = 0;
		if(p.param["delay"] != null) {
			delay = float.Parse((string)p.param["delay"]);
		}
		
		iTween.FadeTo(p.obj , iTween.Hash("alpha", float.Parse((string)p.param["point"]), "time", float.Parse((string)p.param["time"]),"delay", delay));
	}
	
	
	/// <summary>
	/// Here "point" is the alpha to start from, and iTween animates back to the object's current
	/// alpha.
	/// </summary>
	void FadeFrom(EventFunction p) {
		float delay = 0;
		if(p.param["delay"] != null) {
			delay = float.Parse((string)p.param["delay"]);
		}
		iTween.FadeFrom(p.obj, iTween.Hash("alpha", float.Parse((string)p.param["point"]), "time", float.Parse((string)p.param["time"]),"delay", delay));
	}
	
	/// <summary>
	/// Needs "x", "y", "z" and "time". When "fin" is present, it names a method that iTween calls
	/// on p.obj at completion, passing "param" or an empty string.
	/// </summary>
	void ScaleTo(EventFunction p) {
		
		
		float delay = 0;
		if(p.param["delay"] != null) {
			delay = float.Parse((string)p.param["delay"]);
		}
		
		if(p.param["fin"] == null) {
		
			iTween.ScaleTo(p.obj, iTween.Hash("x", float.Parse((string)p.param["x"]), 
			                                     "y", float.Parse((string)p.param["y"]), 
			                                     "z", float.Parse((string)p.param["z"]), 
			                                     "time", float.Parse((string)p.param["time"]),
			                                     "delay", delay
			                                    ));
		}
		else {
			object param = string.Empty;
			if(p.param["param"] != null) {
				param = p.param["param"];
			}
			iTween.ScaleTo(p.obj, iTween.Hash("x", float.Parse((string)p.param["x"]), 
		                                     "y", float.Parse((string)p.param["y"]), 
		                                     "z", float.Parse((string)p.param["z"]), 
		                                     "time", float.Parse((string)p.param["time"]),
		                                     "delay", delay,
		                                     "oncomplete", p.param["fin"],
			                                 "oncompletetarget", p.obj,
			                                 "oncompleteparams", param
		                                    ));
		}
	}
	
	/// <summary>
	/// Same as ScaleTo with an "ease" key, which defaults to easeInOutBack.
	/// </summary>
	void ScaleToEase(EventFunction p) {
		float delay = 0;
		if(p.param["delay"] != null) {
			delay = float.Parse((string)p.param["delay"]);
		}
		
		string ease = "easeInOutBack";
		if(p.param["ease"] != null) {
			ease = p.param["ease"].ToString();
		}
		
		if(p.param["fin"] == null) {
		
			iTween.ScaleTo(p.obj, iTween.Hash("x", float.Parse((string)p.param["x"]), 
			                                     "y", float.Parse((string)p.param["y"]), 
			                                     "z", float.Parse((string)p.param["z"]), 
			                                     "time", float.Parse((string)p.param["time"]),
			                                     "delay", delay,
			                                     "easeType", ease
			                                    ));
		}
		else {
			object param = string.Empty;
			if(p.param["param"] != null) {
				param = p.param["param"];
			}
			iTween.ScaleTo(p.obj, iTween.Hash("x", float.Parse((string)p.param["x"]), 
		                                     "y", float.Parse((string)p.param["y"]), 
		                                     "z", float.Parse((string)p.param["z"]), 
		                                     "time", float.Parse((string)p.param["time"]),
		                                     "delay", delay,
			                                 "easeType", ease,
		                                     "oncomplete", p.param["fin"],
			                                 "oncompletetarget", p.obj,
			                                 "oncompleteparams", param
		                                    ));
		}
	}
	
	/// <summary>
	/// Missing axes take this component's own transform.position, not p.obj's, and the target is in
	/// world space. "time" is required.
	/// </summary>
	void MoveTo(EventFunction p) {
		Vector3 v = transform.position;
		if(p.param["x"] != null) {
			v.x = float.Parse((string)p.param["x"]);
		}
		
		if(p.param["y"] != null) {
			v.y = float.Parse((string)p.param["y"]);
		}
		if(p.param["z"] != null) {
			v.z = float.Parse((string)p.param["z"]);
		}
		iTween.MoveTo(p.obj, v, float.Parse((string)p.param["time"]));
	}
	
	/// <summary>
	/// The "time" key sets the delay and "time2" sets the duration, with defaults of 0 and 1
	/// second. For example, {"x":"2","time":"0.5","time2":"1.5"} waits 0.5 s, then moves over 1.5
	/// s, and y and z come from this object.
	/// </summary>
	void MoveToEase(EventFunction p) {
		Vector3 v = transform.position;
		float delay = 0;
		float time = 1;
		if(p.param["x"] != null) {
			v.x = float.Parse((string)p.param["x"]);
		}
		
		if(p.param["y"] != null) {
			v.y = float.Parse((string)p.param["y"]);
		}
		if(p.param["z"] != null) {
			v.z = float.Parse((string)p.param["z"]);
		}
		if(p.param["time"] != null) {
			delay = float.Parse((string)p.param["time"]);
		}
		if(p.param["time2"] != null) {
			time = float.Parse((string)p.param["time2"]);
		}
		
		string ease = "easeInOutBack";
		if(p.param["ease"] != null) {
			ease = p.param["ease"].ToString();
		}
		if(p.param["fin"] == null) {
			iTween.MoveTo(p.obj, iTween.Hash(
				"x", v.x,
				"y", v.y,
				"z", v.z,
				"delay", delay,
				"time", time,
				"easeType", ease
			));
		}
		else {
			object param = string.Empty;
			if(p.param["param"] != null) {
				param = p.param["param"];
			}
			iTween.MoveTo(p.obj, iTween.Hash(
				"x", v.x,
				"y", v.y,
				"z", v.z,
				"delay", delay,
				"time", time,
				"easeType", ease,
                "oncomplete", p.param["fin"],
			    "oncompletetarget", p.obj,
			    "oncompleteparams", param
			));
		}
	}
	
	/// <summary>
	/// Sends message "name" to p.obj and all of its children; "param" is passed as whatever value
	/// MiniJSON parsed.
	/// </summary>
	void Broadcast(EventFunction p) {
		if(p.param["param"] == null) {
			p.obj.BroadcastMessage(p.param["name"].ToString());
		}
		else {
			p.obj.BroadcastMessage(p.param["name"].ToString(), p.param["param"]);
		}
	}
	
	/// <summary>
	/// Each call adds iTween's camera fade overlay using the Resources texture "load" at depth 10,
	/// then fades its amount to "point" over "time". The completion params are null when "param" is
	/// absent, unlike the string.Empty default used elsewhere.
	/// </summary>
	void CameraFade (EventFunction p) {
		object param = null;
		if(p.param["param"] != null) {
			param = p.param["param"];
		}
		
		iTween.CameraFadeAdd(Resources.Load("load") as Texture2D, 10);
		if(p.param["fin"] != null) {
			iTween.CameraFadeTo(iTween.Hash("amount", float.Parse((string)p.param["point"]), "time", float.Parse((string)p.param["time"]),
                "oncomplete", p.param["fin"],
			    "oncompletetarget", p.obj,
			    "oncompleteparams", param));	
		}
		else {
			iTween.CameraFadeTo(iTween.Hash("amount", float.Parse((string)p.param["point"]), "time", float.Parse((string)p.param["time"])));	
		}
		
	}
	
	/// <summary>
	/// Same as CameraFade but fades from "point" back, using CameraFadeFrom.
	/// </summary>
	void CameraFadeFrom(EventFunction p) {
		object param = null;
		if(p.param["param"] != null) {
			param = p.param["param"];
		}
		iTween.CameraFadeAdd(Resources.Load("load") as Texture2D, 10);
		if(p.param["fin"] != null) {
			iTween.CameraFadeFrom(iTween.Hash("amount", float.Parse((string)p.param["point"]), "time", float.Parse((string)p.param["time"]),
                "oncomplete", p.param["fin"],
			    "oncompletetarget", p.obj,
			    "oncompleteparams", param));	
		}
		else {
			iTween.CameraFadeFrom(iTween.Hash("amount", float.Parse((string)p.param["point"]), "time", float.Parse((string)p.param["time"])));	
		}
	}
	
	/// <summary>
	/// Needs "vol", "pitch" and "time" strings, and tweens the target's audio volume and pitch; the
	/// ease defaults to easeInOutBack.
	/// </summary>
	void AudioToEase(EventFunction p) {
		string ease = "easeInOutBack";
		if(p.param["ease"] != null) {
			ease = p.param["ease"].ToString();
		}
		
		if(p.param["fin"] == null) {
			iTween.AudioTo(p.obj, iTween.Hash(
				"volume", float.Parse((string)p.param["vol"]),
				"pitch", float.Parse((string)p.param["pitch"]),
				"time", float.Parse((string)p.param["time"]),
				"easeType", ease
			));
		}
		else {
			object param = string.Empty;
			if(p.param["param"] != null) {
				param = p.param["param"];
			}
			iTween.AudioTo(p.obj, iTween.Hash(
				"volume", float.Parse((string)p.param["vol"]),
				"pitch", float.Parse((string)p.param["pitch"]),
				"time", float.Parse((string)p.param["time"]),
				"easeType", ease,
            "oncomplete", p.param["fin"],
			    "oncompletetarget", p.obj,
			    "oncompleteparams", param
			));
		}
		
	}
	
	
	/// <summary>
	/// Activates the object, then broadcasts PlayIn to it and all of its children, so nested tween
	/// components also run their in actions.
	/// </summary>
	public void ActiveBeforePlayIn() {
		transform.gameObject.SetActive(true);
		transform.BroadcastMessage("PlayIn");
	}
}
