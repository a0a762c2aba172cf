/*
 * Tints every Renderer under this object white or grey in response to chair events, and remembers
 * the last tint in ui_color.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ControlActive : MonoBehaviour
{
	public class Data
	{
		public int _Chair;
		public bool _Enabled;
	}

	public int _Chair = -1;
	private Color _color = Color.white;
	public Color ui_color
	{
		get
		{
			return _color;
		}
	}

	public void DoGameActiveReset()
	{
		DoGameActiveObject(new ControlActive.Data(){_Chair = -1, _Enabled = true});
	}

	private void UpdateColor(Color c, Transform root)
	{
		if(root.GetComponent<Renderer>() != null)
		{
			root.GetComponent<Renderer>().material.color = c;
		}

		// A child that has children of its own is handled by the recursive call, which colours
		// that child's own Renderer first. Leaf children are coloured directly.
		foreach(Transform child in root) 
		{
			if(child != null)
			{
				if(child.childCount > 0)
				{
					UpdateColor(c, child);
				}else{
					if(child.GetComponent<Renderer>() != null)
					{
						child.GetComponent<Renderer>().material.color = c;
					}
				}
			}
		}
	}	

	/// <summary>
	/// When the chair matches _Chair, the tint is grey (0.5) if the event is disabled and white if
	/// it is enabled. Chair -1 always restores white, which is how DoGameActiveReset works. Any
	/// other chair leaves the colour unchanged.
	/// </summary>
	public void DoGameActiveObject(ControlActive.Data data)
	{
		var c = new Color(1f, 1f, 1f);
		if(_Chair == data._Chair)
		{
			// enabled object chair
			if(!data._Enabled) c = new Color(0.5f, 0.5f, 0.5f);
			UpdateColor(c, transform);
			_color = c;
		}else if(data._Chair == -1){
			UpdateColor(c, transform);
			_color = c;
		}
	}
}
