/*
 * Clicking sends a quick-join room search numbered by this object's name.
 */
using UnityEngine;

public class MatchSearchRoom : MonoBehaviour {

    public void DoClick(){

        // A name that is not an integer makes int.Parse throw.
        int number = int.Parse(gameObject.name);

        Remote remote = GameNetwork.GetInstance().GetRemote ();

        if (remote != null) {
            remote.GetPacket ().SendRoomQuickJoinSearch (number);
        }
    }
}
