/*
 * Sizes a ClipMesh background to the screen's aspect ratio and fades its renderer in each time it
 * becomes visible. UpdateScreen sets the mesh size from the texture height, then centres the
 * object, fits the BoxCollider and rebuilds the mesh.
 */
using UnityEngine;
using System.Collections;

public class FreezeGround : MonoBehaviour
{
	bool _AlreadyVisible = false;
	
	protected void Start() 
	{
		UpdateScreen();
	}
	
	public void UpdateScreen()
    {
		ClipMesh c = GetComponent<ClipMesh>();			
		// Height is twice the texture height, and width scales it by the aspect ratio; for
		// example, 512 on a 1920x1080 screen gives 1024 by about 1820.4.
		c._Width = 2f*(c.texture.height)*Screen.width/Screen.height;
		c._Height = 2*(c.texture.height);
		
		{
			Vector3 pos = transform.localPosition;
			// Sizes are divided by 100 to get units, so half the size is size/200. The collider's
			// centre at half its size shows the area extends from the origin, so this shift
			// centres it.
			transform.localPosition = new Vector3(-(c._Width/200),-(c._Height/200),pos.z);
		}

		BoxCollider collider = GetComponent<BoxCollider>();
		collider.size = new Vector3(c._Width/100, c._Height/100, .2f);
        collider.center = new Vector3(collider.size.x/2, collider.size.y/2, 0);
			
		c.UpdateMesh();
	}
	
	protected IEnumerator ShowIn() 
	{
		if(GetComponent<Renderer>() == null)
			yield break;
		
		GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
		while(true)
		{
			Color c = GetComponent<Renderer>().material.color;
			// Alpha rises by 2 per second, giving about half a second of fade; clamping to 1 makes
			// the exact equality check end the loop.
			c.a += Time.deltaTime * 2;
			if( c.a > 1 )
				c.a = 1;
			GetComponent<Renderer>().material.color = c;
			if( c.a == 1 )
				break;
			
			yield return new WaitForEndOfFrame();
		}
	}

	protected IEnumerator ShowOut() 
	{
		if(GetComponent<Renderer>() == null)
			yield break;
		
		while(true)
		{
			Color c = GetComponent<Renderer>().material.color;
			c.a -= Time.deltaTime * 2;
			if( c.a < 0 )
				c.a = 0;
			GetComponent<Renderer>().material.color = c;
			if( c.a == 0 )
				break;
			
			yield return new WaitForEndOfFrame();
		}
	}

	protected void OnBecameVisible() 
	{
		// This stops the fade from restarting while the object stays visible; OnBecameInvisible
		// clears the flag.
		if( _AlreadyVisible )
			return;
		
		_AlreadyVisible = true;
		StartCoroutine(ShowIn());
	}

	protected void OnBecameInvisible() 
	{
		_AlreadyVisible = false;
	}
}
