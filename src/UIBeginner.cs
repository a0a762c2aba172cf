/*
 * Pages through beginner reward tabs with dot toggles, arrow buttons or a horizontal drag. For the
 * current tab it shows the user's point count and which reward thresholds it has reached. Start
 * loads the invite description from the "beginner" JSON asset and then calls UpdateData, which
 * every page change calls again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class UIBeginner : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

  [SerializeField] private GameObject[] _Tab;
  [SerializeField] private Toggle[] _Dot;
  [SerializeField] private Text _BeginnerInvite;
  [SerializeField] private Image[] _AcceptCollect;
  [SerializeField] private Text _BeginnerAccept;

  /// <summary>
  /// Holds one row of point thresholds per tab index: the first tab has none and the second has 15,
  /// 30 and 50.
  /// </summary>
  private static int[][] BEGINNER_COND                = new int[][] { new int[] { }, new int[] { 15, 30, 50 } };
  private int _CurTab                                 = 0;
  private Vector2 _StartMousePosition                 = Vector2.zero;
  private bool _OutControl                            = true;

  private void Start() {
    for(int i = 0; i < _AcceptCollect.Length; i++) {
      _AcceptCollect[i].gameObject.SetActive(false);
    }

    string desc                                       = string.Empty;
    TextAsset asset                                   = Game.Instance.loader.Load<TextAsset>("json", "beginner");
    if(asset != null) {
      string json                                     = asset.text;
      Hashtable data                                  = Pritaza.MiniJSON.jsonDecode(json) as Hashtable;
      // A missing asset leaves the description empty; a decoded table without "invite_desc" makes
      // ToString throw on the null entry.
      desc                                            = data["invite_desc"].ToString();
    }
    transform.Find("0/text_desc").GetComponent<Text>().text = desc;

    UpdateData();
  }

  public void UpdateData() {
    User user                                         = Game.GetInstance().GetUser();
    if(user == null) {
      return;
    }

    // _Dot must be at least as long as _Tab, and each tab index needs a BeginnerPoint entry and a
    // BEGINNER_COND row.
    for(int i = 0; i < _Tab.Length; i++) {
      if(i == _CurTab) {
        _Tab[i].SetActive(true);
        _Dot[i].isOn                                  = true;
      }
      else {
        _Tab[i].SetActive(false);
        _Dot[i].isOn                                  = false;
      }
    }

    int point                                         = user.BeginnerPoint[_CurTab];
    int[] step                                        = BEGINNER_COND[_CurTab];
    for(int i = 0; i < step.Length; i++) {
      // Each reached threshold shows the matching marker. With 32 points on the second tab,
      // markers 0 and 1 show and marker 2 hides.
      if(point >= step[i]) {
        _AcceptCollect[i].gameObject.SetActive(true);
      }
      else {
        _AcceptCollect[i].gameObject.SetActive(false);
      }
    }

    if(_CurTab == 0) {
      _BeginnerInvite.text                            = Helper.Number(point);
    }
    else if(_CurTab == 1) {
      _BeginnerAccept.text                            = Helper.Number(point);
    }
  }

  public void SelectDot(int v) {
    // Choosing the current tab again does nothing and plays no sound.
    if(_CurTab == v) {
      return;
    }

    _CurTab                                           = v;
    UpdateData();
    SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON_FLIP, Camera.main.transform.position, 1f);
  }

  public void OnPrevious() {
    int previous                                      = _CurTab - 1;
    if(previous < 0) {
      // Previous and next wrap around, so with two tabs both move between 0 and 1.
      previous                                        = _Tab.Length - 1;
    }
    SelectDot(previous);
  }

  public void OnNext() {
    int next                                          = _CurTab + 1;
    if(next >= _Tab.Length) {
      next                                            = 0;
    }
    SelectDot(next);
  }

  public void OnDrag(PointerEventData eventData) {
    if(_OutControl) {
      return;
    }

    if(_StartMousePosition.x != Input.mousePosition.x) {
      // Distance is measured in hundreds of pixels, so a change beyond 100 pixels flips one page.
      // Starting at x 400 and reaching 280 gives −1.2 and moves to the next tab.
      float distance                                  = ((Input.mousePosition.x / 100.00f) - (_StartMousePosition.x / 100.00f));

      if(distance < -1.00f || distance > 1.00f) {
        // Setting _OutControl stops further flips until a new drag begins.
        _OutControl                                   = true;
        if(distance < -1.00f) {
          OnNext();
        }
        else if(distance > 1.00f) {
          OnPrevious();
        }
      }
    }
  }

  public void OnBeginDrag(PointerEventData eventData) {
    _StartMousePosition                               = Input.mousePosition;
    _OutControl                                       = false;
  }

  public void OnEndDrag(PointerEventData eventData) {
    _OutControl                                       = true;
  }
}
