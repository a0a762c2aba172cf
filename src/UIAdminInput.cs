/*
 * Runs a small admin console on an InputField. Each submitted line is cleared from the field and
 * checked as a command against the current user's permissions, and the reply is appended on a new
 * line to the Text on _Object. Only users whose permission table holds "gm" set to true can run
 * "show_item" or "show_equipment". "show_item" lists item ids and names filtered by up to three
 * numbers, and every other case returns a message string instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIAdminInput : MonoBehaviour {

  public GameObject _Object;

	private void Start() {
    // _Object must carry a Text; the log starts empty and only grows.
    _Object.GetComponent<Text>().text                         = string.Empty;
    GetComponent<InputField>().onEndEdit.AddListener(delegate(string value) { SubmitText(value); });
    GetComponent<InputField>().onValueChange.AddListener(delegate(string value) { ValueChange(value); });
  }

  private void SubmitText(string text) {
    // Empty submissions, such as leaving a blank field, add nothing to the log.
    if(text.Equals(string.Empty)) {
      return;
    }

    // Clear field
    InputField field                                          = GetComponent<InputField>();
    field.text                                                = string.Empty;

    // Again focus on field
    field.Select();
    // Reactivating the field keeps the caret there, so the next command can be typed without
    // clicking.
    field.ActivateInputField();

    // Contains message
    string msg                                                = CheckCommand(text);

    // Add new message to message(s)
    _Object.GetComponent<Text>().text                         = _Object.GetComponent<Text>().text + "\n" + msg;
  }

  private void ValueChange(string text) {
    if(text.Equals(string.Empty)) {
      return;
    }

    // There is enter key press
    if(text[0] == '\n') {
      // Clear field
      InputField field                                        = GetComponent<InputField>();
      field.text                                              = string.Empty;

      return;
    }

    // A value not starting with a newline is only written to the console log; one starting with a
    // newline is cleared from the field above.
    print(text);
  }

  private string CheckCommand(string str) {
    // A missing user and a missing permission table both return the same no-permission message.
    User user                                                 = Game.GetInstance().GetUser();
    if(user == null) {
      return "คุณไม่มีสิทธิใช้งาน";
    }
    // Commands need this table's "gm" entry to be a boxed bool true; a stored 1 or a "true" string
    // does not match.
    Hashtable permission                                      = user.userPerm;
    if(permission == null) {
      return "คุณไม่มีสิทธิใช้งาน";
    }

    if(str.Length < 1) {
      return "ไม่พบคำสั่ง";
    }

    // Words are split on single spaces, so a doubled space yields an empty word that fails the
    // numeric checks below.
    string[] words                                            = str.Split(' ');

    // Permission
    if(permission.ContainsKey("gm") && permission["gm"].Equals(true) && words[0].Equals("show_item")) {
      // The word count picks the filter. One word lists all items, two filter by type, three by
      // type and sub type, four by type, sub type and slot, and five or more are rejected.
      if(words.Length > 4) {
        return "คุณใส่พารามิเตอร์มากเกินกว่าที่กำหนด";
      }

      if(words.Length.Equals(4)) {
        int v;
        bool _a                                               = int.TryParse(words[1], out v);
        bool _b                                               = int.TryParse(words[2], out v);
        bool _c                                               = int.TryParse(words[3], out v);
        // Each argument is checked with TryParse first, so the Convert calls below cannot throw.
        if(_a && _b && _c) {
          int a                                               = System.Convert.ToInt32(words[1]);
          int b                                               = System.Convert.ToInt32(words[2]);
          int c                                               = System.Convert.ToInt32(words[3]);

          return ShowItemList(a, b, c);
        }
        else {
          return "คุณใส่พารามิเตอร์ไม่ถูกต้อง";
        }
      }
      else if(words.Length.Equals(3)) {
        int v;
        bool _a                                               = int.TryParse(words[1], out v);
        bool _b                                               = int.TryParse(words[2], out v);
        if(_a && _b) {
          int a                                               = System.Convert.ToInt32(words[1]);
          int b                                               = System.Convert.ToInt32(words[2]);

          return ShowItemList(a, b);
        }
        else {
          return "คุณใส่พารามิเตอร์ไม่ถูกต้อง";
        }
      }
      else if(words.Length.Equals(2)) {
        int v;
        bool _a                                               = int.TryParse(words[1], out v);
        if(_a) {
          int a                                               = System.Convert.ToInt32(words[1]);
          return ShowItemList(a);
        }
        else {
          return "คุณใส่พารามิเตอร์ไม่ถูกต้อง";
        }
      }
      else {
        return "คุณไม่ได้ใส่พารามิเตอร์ ระบบจะแสดงไอเทมทุกชิ้นแทน\n" + ShowItemList();
      }
    }
    // Permission
    else if(permission.ContainsKey("gm") && permission["gm"].Equals(true) && words[0].Equals("show_equipment")) {
      return ShowEquipmentList();
    }

    return "ไม่พบคำสั่ง";
  }

  /// <summary>
  /// Appends a newline and [id,"name"] for each item of that type and sub type, so id 5 named Sword
  /// adds [5,"Sword"]. An empty result becomes the not-found message.
  /// </summary>
  private string ShowItemList(int filter_type, int filter_subtype) {
    List<ItemEntry> list                                      = ItemsDB.db;
    string items                                              = string.Empty;

    foreach(ItemEntry item in list) {
      if(item.type.Equals(filter_type) && item.sub_type.Equals(filter_subtype)) {
        items += string.Format("\n[{0},\"{1}\"]", item.id, item.name);
      }
    }

    if(items.Equals(string.Empty)) {
      return "ไม่พบไอเทม";
    }
    else {
      return items;
    }
  }

  /// <summary>
  /// Uses the same format, with slot as a third filter.
  /// </summary>
  private string ShowItemList(int filter_type, int filter_subtype, int filter_slot) {
    List<ItemEntry> list                                      = ItemsDB.db;
    string items                                              = string.Empty;

    foreach(ItemEntry item in list) {
      if(item.type.Equals(filter_type) && item.sub_type.Equals(filter_subtype) && item.slot.Equals(filter_slot)) {
        items += string.Format("\n[{0},\"{1}\"]", item.id, item.name);
      }
    }

    if(items.Equals(string.Empty)) {
      return "ไม่พบไอเทม";
    }
    else {
      return items;
    }
  }

  private string ShowItemList(int filter_type) {
    List<ItemEntry> list                                      = ItemsDB.db;
    string items                                              = string.Empty;

    foreach(ItemEntry item in list) {
      if(item.type.Equals(filter_type)) {
        items += string.Format("\n[{0},\"{1}\"]", item.id, item.name);
      }
    }

    if(items.Equals(string.Empty)) {
      return "ไม่พบไอเทม";
    }
    else {
      return items;
    }
  }

  /// <summary>
  /// Lists every item in ItemsDB.db without filtering; only an empty database returns the not-found
  /// message.
  /// </summary>
  private string ShowItemList() {
    List<ItemEntry> list                                      = ItemsDB.db;
    string items                                              = string.Empty;

    foreach(ItemEntry item in list) {
      items += string.Format("\n[{0},\"{1}\"]", item.id, item.name);
    }

    if(items.Equals(string.Empty)) {
      return "ไม่พบไอเทม";
    }
    else {
      return items;
    }
  }

  /// <summary>
  /// Lists items of type 2 in the same format, but returns an empty string rather than a message
  /// when none exist.
  /// </summary>
  private string ShowEquipmentList() {
    string items                                              = string.Empty;

    List<ItemEntry> list                                      = ItemsDB.db;
    foreach(ItemEntry item in list) {
      if(item.type == 2) {
        items += string.Format("\n[{0},\"{1}\"]", item.id, item.name);
      }
    }

    return items;
  }
}
