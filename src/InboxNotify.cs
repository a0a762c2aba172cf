using UnityEngine;
using UnityEngine.UI;

public class InboxNotify : MonoBehaviour
{
    /// <summary>
    /// Counts are static so a badge created later picks them up in Start.
    /// </summary>
    static int _UnRead = 0;
    static int _Max = 0;

    static public int unread
    {
        get { return _UnRead; }
    }

    static public int max
    {
        get { return _Max; }
    }

    void Start()
    {
        UpdateNotify();
    }

    static public void DoUpdateData(int unread, int max)
    {
        _UnRead = unread;
        _Max = max;

        // Only the badge that Game keeps a reference to is refreshed right away.
        if (Game.Instance.GetInboxNotify() != null)
            Game.Instance.GetInboxNotify().UpdateNotify();
    }

    void UpdateNotify()
    {
        // The badge shows the unread count only while it is above zero.
        if (_UnRead > 0)
        {
            transform.Find("notify_text/Text").GetComponent<Text>().text = _UnRead.ToString();
            transform.Find("notify_text").gameObject.SetActive(true);
        }
        else
            transform.Find("notify_text").gameObject.SetActive(false);
    }

    public void DoClickButton()
    {
        SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1f);
        ResManage.ui_inbox.Open();
    }
}
