/*
 * Keeps the Animator off until a subclass calls ShowAnim while the object is active. It switches
 * the Animator off again when the Renderer becomes invisible to every camera.
 */
using UnityEngine;

public class ControlConsole : MonoBehaviour 
{
	private Animator _Animator;

	protected void Awake()
	{
		_Animator = GetComponent<Animator>();

		if(_Animator != null) _Animator.enabled = false;
	}

	protected void ShowAnim()
	{
		if(transform.gameObject.activeSelf && _Animator != null)
			_Animator.enabled = true;
	}

	protected void OnBecameInvisible()
	{
		if(_Animator != null) _Animator.enabled = false;
	}
}
