/*
 * Rebuilds one child per user buff from the _Obj template, each initialised with its BuffData and
 * named by buff id, after destroying the children made by the previous rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuff : MonoBehaviour {

  [SerializeField] private GameObject _Obj;

  private Dictionary<int, GameObject> _Buffs                      = new Dictionary<int, GameObject>();

	private void Start () {
    UpdateBuff();
	}
	
  public void UpdateBuff() {
    User user = Game.Instance.GetUser();

    // Without a user, the current buff objects stay as they are.
    if(user != null) {

      // Clear list
      foreach(KeyValuePair<int, GameObject> node in _Buffs) {
        DestroyImmediate(node.Value);
      }
      _Buffs.Clear();

      List<BuffData> buffs                      = user.UserBuff;
      for(int i = 0; i < buffs.Count; i++) {
        BuffData data                           = buffs[i];
        GameObject obj_buff                     = Instantiate(_Obj);
        BuffObject obj_buff_ref                 = obj_buff.GetComponent<BuffObject>();
        obj_buff_ref.Init(data);
        // Buff ids also key the dictionary below, so a repeated buff_id makes Dictionary.Add throw
        // and stops the rebuild at that buff.
        obj_buff.name                           = data.buff_id.ToString();

        obj_buff.transform.SetParent(transform, false);
        obj_buff.transform.localScale           = Vector3.one;
        obj_buff.SetActive(true);

        // Pool in list
        _Buffs.Add(data.buff_id, obj_buff);
      }
    }
  }
}
