using UnityEngine;

#if EMAIL || BUILD_ALL || !UNITY_EDITOR
class ControlMiniAvatar : MonoBehaviour {
	private void OnMouseDown() {
		Game game = Game.GetInstance();
		Room room = game.GetRoom();
		if (room == null) {
			return;
		}
		
		User my = room.GetSeatUser(room.MySeat);
		
		Remote remote = GameNetwork.GetInstance().GetRemote();
		int seat = int.Parse(gameObject.name);
		User cur = room.GetSeatUser(seat);
		if (cur == null) {
			remote.GetPacket().SendSeatMove(seat);
		}
		else if (my == room.GetUserOwner() && room.MySeat != seat) {
			KickConfirmDialog(seat);
		}
	}

	private void KickConfirmDialog(int seat) {
		User cur = Game.GetInstance().GetRoom().GetSeatUser(seat);
		
		Game.DialogData data = new Game.DialogData();
		Game.GetInstance().dialogMessage = "คุณต้องการเตะ " + cur.Data.displayname + " ?";
		data._DialogMessageChoice = new string[]{"เตะ", "ไม่เตะ"};
		data._DialogMessageCallBack = delegate(UIMessageBox box, int button) {
			if (button == 0) {
				Packet packet = GameNetwork.GetInstance().GetRemote().GetPacket();
				packet.SendSeatKick(seat);
			}
			box.Clear();
		};
		Game.GetInstance().dialogData = data;
	}
}
#endif
