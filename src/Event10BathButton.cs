using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a serialized product ID and price Text. UpdateStatus runs on Start and takes no action.
/// </summary>
public class Event10BathButton : MonoBehaviour
{
	[SerializeField]
	private string _ProductID;
	
	[SerializeField]
	private Text _TextPrice;
	
	public Event10BathButton() {}
	
	protected void Start()
	{
		UpdateStatus();
	}
	
	public void UpdateStatus()
	{
	}
}
