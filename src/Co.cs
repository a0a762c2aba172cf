/*
 * Runs queued coroutines strictly one after another on a single driver coroutine. Init must be
 * called first, because it creates the queue and starts CoProcess.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Co : MonoBehaviour {

	private List<KeyValuePair<string, IEnumerator>> co_pending_;

	
	public void addCo(string id, IEnumerator co)
	{ co_pending_.Add(new KeyValuePair<string, IEnumerator>(id, co)); }

	/// <summary>
	/// Removes only the first pending entry with this id.
	/// </summary>
	public void removeCo(string id)
	{
		for (int i = 0; i < co_pending_.Count; i++) 
		{
			if (co_pending_[i].Key == id) 
			{
				co_pending_.RemoveAt(i);
				break;
			}
		}
	}


	public void Init() 
	{
		CoCreate();
	}

	void CoCreate()
	{
		co_pending_ = new List<KeyValuePair<string, IEnumerator>>();
		StartCoroutine(CoProcess());
	}


	/// <summary>
	/// Steps the head coroutine by hand and forwards each value it yields, so Unity still honours
	/// its waits. An entry leaves the queue before it runs, so removeCo cannot stop it. While the
	/// queue is empty, the driver checks once per frame.
	/// </summary>
	IEnumerator CoProcess() {

		for (;;) 
		{
			if (co_pending_.Count > 0) 
			{
				IEnumerator running = co_pending_[0].Value;
				co_pending_.RemoveAt(0);
				while (running.MoveNext()) yield return running.Current;
			}
			else 
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

}
