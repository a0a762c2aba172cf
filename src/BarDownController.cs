/*
 * Drives a bottom bar: UpdateBarDown shows the icons named in a list and widens the background to
 * fit, and the button handlers play a click sound then open panels. The statis panel pops its
 * children out from its centre on Android and collapses them back, with DoMoveComplete restoring
 * their saved layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class BarDownController : MonoBehaviour {

    public class MoveData{
        public GameObject obj;
        public Vector2 p;
    }

    public GameObject _BG;
    public GameObject _Content;
    public GameObject _Statis;

    /// <summary>
    /// Background width is start plus icon_size per listed name, so three names give 120 + 87*3 =
    /// 381.
    /// </summary>
    float icon_size = 87f;
    float start = 120f;

    /// <summary>
    /// Saved in Start so the panel's children can be put back after the collapse animation moves
    /// and shrinks them.
    /// </summary>
    private List<MoveData> _StatisData = new List<MoveData>();
	// Use this for initialization
	void Start () {
        foreach (Transform child in _Statis.transform)
        {
            MoveData md = new MoveData();
            md.obj = child.gameObject;
            md.p = child.GetComponent<RectTransform>().anchoredPosition;
            _StatisData.Add(md);
        }

        _Statis.SetActive(false);
    }

    private void UpdateIcon(List<string> bar_show)
    {
        // Every icon is hidden first, so any name left out of the list disappears.
        for(int i = 0;i < _Content.transform.childCount;++i)
        {
            _Content.transform.GetChild(i).gameObject.SetActive(false);
        }

        int count = 0;
        // A null list shows no icons and leaves the background at start width.
        if (bar_show != null){
            count = bar_show.Count;

            System.String str = null;
            for (int i = 0; i < count;++i){
                str = bar_show[i];
                Transform icon = _Content.transform.Find(str);
                if (icon != null){
                    icon.gameObject.SetActive(true);
                }
            }
        }
        UpdateBG(count);
    }

    private void UpdateBG(int count)
    {
        RectTransform bg = _BG.GetComponent<RectTransform>();
        bg.sizeDelta = new Vector2(start + icon_size * count, bg.sizeDelta.y);
    }

    public void UpdateBarDown(List<string> bar_show)
    {
        UpdateIcon(bar_show);
    }

    public void OnClickStatis(){

        SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1);

        // Only "android" and "ios" do anything; other platform strings leave the click with just
        // the sound.
        if (LoginController.GetPlatform().Equals("android"))
        {
            if (!_Statis.activeSelf)
            {
                _Statis.SetActive(true);
                for (int i = 0; i < _StatisData.Count; i++)
                {
                    iTween.ScaleTo(_StatisData[i].obj, iTween.Hash("scale", Vector3.one));
                    // MoveFrom starts each child at the panel centre and animates it back to its
                    // laid-out spot.
                    iTween.MoveFrom(_StatisData[i].obj, iTween.Hash("position", _Statis.transform.position, "time", 0.5f));
                }
            }
            else
            {
                for (int i = 0; i < _StatisData.Count; i++)
                {
                    // iTween calls DoMoveComplete by name on this object when each child's move
                    // ends, so the method must keep that name.
                    iTween.MoveTo(_StatisData[i].obj, iTween.Hash("position", _Statis.transform.position, "oncomplete", "DoMoveComplete", "oncompletetarget", gameObject, "easetype", "linear", "time", 0.25f));
                    iTween.ScaleTo(_StatisData[i].obj, iTween.Hash("scale", Vector3.zero, "easetype", "linear", "time", 0.25f));
                }
            }
        }
        else if (LoginController.GetPlatform().Equals("ios"))
        {
            OnClickAchievement();
        }
    }

    private void DoMoveComplete()
    {
        // Runs once per finished tween; each run sets every child to scale one and its saved
        // position, then hides the panel.
        for (int i = 0; i < _StatisData.Count; i++)
        {
            _StatisData[i].obj.transform.localScale = Vector3.one;
            _StatisData[i].obj.GetComponent<RectTransform>().anchoredPosition = _StatisData[i].p;
        }
        _Statis.SetActive(false);
    }

    public void OnClickFree(){

        SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1);
        
        ResManage.ui_friend.Open();
    }

    public void OnClickEvent()
    {
        SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1);
        ResManage.ui_event.Open();
    }

    public void OnClickServerRanking()
    {
        SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1);
        ResManage.ui_ranking.Open();
    }

    public void OnClickLeaderboard(){

        SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1);

        Game.Instance.ShowLeaderBoard(null);
    }

 
    public void OnClickAchievement()
    {
        SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1);
        Game.Instance.ShowAchievement(null);
    }
}
