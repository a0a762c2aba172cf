// Stand-in for the game server: chat and stickers to everyone in the channel, the owned stickers and the shortcut bar.
using System;
using System.Collections.Generic;
using System.IO;

public partial class GameServer
{
	public partial class Account
	{
		// A new account owns every sticker that the packs of bundles/sticker_packs.json hold and
		// bundles/stickers.json names.
		public Account()
		{
			Stickers.AddRange(PackStickers);
		}
	}

	// The like button's sticker, which everyone may send.
	public const int LikeSticker = 100;
	static List<int> _PackStickers;

	static List<int> PackStickers
	{
		get
		{
			if (_PackStickers == null)
			{
				_PackStickers = new List<int>();
				string root = Path.Combine(FindRoot(), "bundles");
				string packs = Path.Combine(root, "sticker_packs.json"), stickers = Path.Combine(root, "stickers.json");
				if (File.Exists(packs) && File.Exists(stickers))
				{
					var named = StickerDB.BuildEntry(File.ReadAllText(stickers)).ConvertAll(e => e.id);
					foreach (PackEntry pack in StickerPackDB.BuildEntry(File.ReadAllText(packs)))
						foreach (int id in pack.sticker)
							if (id > 0 && named.Contains(id) && !_PackStickers.Contains(id))
								_PackStickers.Add(id);
				}
			}
			return _PackStickers;
		}
	}

	void RegisterChat()
	{
		On(80, (s, pr) =>	// CS_CHAT {channel+1, text} -> SC_CHAT {user id, name, channel, text}
		{
			int channel = pr.ReadUInt8();
			string text = pr.ReadString();
			if (text.Length > 0)
				ToChannel(s, channel, x => Send(x, 96, w =>
				{
					w.WriteUInt32(s.Account.UserId);
					w.WriteString(s.Account.DisplayName);
					w.WriteUInt8(channel);
					w.WriteString(text);
				}));
		});
		On(82, (s, pr) =>	// CS_STICKER {channel+1, sticker} -> SC_STICKER {user id, name, channel, sticker}
		{
			int channel = pr.ReadUInt8();
			int id = pr.ReadUInt16();
			if (id == LikeSticker || s.Account.Stickers.Contains(id))
				ToChannel(s, channel, x => Send(x, 100, w =>
				{
					w.WriteUInt32(s.Account.UserId);
					w.WriteString(s.Account.DisplayName);
					w.WriteUInt8(channel);
					w.WriteUInt16(id);
				}));
		});
		On(100, (s, pr) =>	// CS_SHORTCUT_UPDATE {slot, type, id} -> SC_SHORTCUT_UPDATE, the same
		{
			int slot = pr.ReadUInt8(), type = pr.ReadUInt8(), id = pr.ReadUInt32();
			Account a = s.Account;
			if (slot >= a.ShortcutType.Length || type > 2)
				return;
			a.ShortcutType[slot] = type;
			a.ShortcutId[slot] = type == 0 ? 0 : id;
			Send(s, 121, w =>
			{
				w.WriteUInt8(slot);
				w.WriteUInt8(a.ShortcutType[slot]);
				w.WriteUInt32(a.ShortcutId[slot]);
			});
		});
	}

	// Channel 1 (global) reaches every signed-in session, channel 2 (room) those in the sender's
	// room; the sender gets its own line too.
	void ToChannel(Session from, int channel, Action<Session> send)
	{
		foreach (Session x in Sessions.ToArray())
			if (x.Account != null && (channel == 1 || (channel == 2 && from.Room != null && x.Room == from.Room)))
				send(x);
	}
}
