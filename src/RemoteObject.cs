/*
 * Clicking parses the object's name as a room seat index, maps it to a seat, then selects that
 * seat as target in seat-select mode or else toggles the user info panel.
 */
using UnityEngine;

public class RemoteObject : MonoBehaviour {
	
	protected void OnMouseDown()
    {
        int seatOnRoom = int.Parse(gameObject.name);
        int seat = ControlPlay.FindSeat(seatOnRoom);
        if (Game.selectState == Game.SelectState.SEAT)
        {
            Game.DoSelectTarget(new object[] { seat });
        }
        else
        {
            UIUserInfo inst = UIUserInfo.Instance();
            if (inst == null)
            {
                UIUserInfo.OpenRoomUser(seat);
            }
            else
            {
                inst.Close();
            }
        }
    }
}
