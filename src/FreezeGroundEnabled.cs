/*
 * Turns the game's freeze-ground setting on while this object exists and off when it is destroyed.
 */
using UnityEngine;

public class FreezeGroundEnabled : MonoBehaviour
{
	protected void Start() 
	{
		Game.EnabledFreezeGround(true);
	}

	protected void OnDestroy() 
	{
		Game.EnabledFreezeGround(false);
	}
}
