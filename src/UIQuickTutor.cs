/*
 * Runs a small panel at "info_data/quick_tutor" with two buttons: close hides it, and tutorial
 * hides it and then opens the shared tutorial screen. init must run once before the panel is used,
 * because it looks up the panel, wires both buttons and leaves the panel hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuickTutor : IUI
{
    private GameObject _QuickTutor;
    private UIObjectButton _BClose;
    private UIObjectButton _BTutor;

    public GameObject quick_tutor
    {
        get { return _QuickTutor; }
    }

    private void OnClose(object[] args)
    {
        Close();
    }

    private void OnTutor(object[] args)
    {
        // The tutorial screen is opened only after this panel is closed.
        Close();
        ResManage.ui_tutorial.Open();
    }

    public override bool OnCheckOpen()
    {
        return true;
    }

    public override void OnOpen()
    {
    }

    public override void OnClose()
    {
    }

    public void init()
    {
        _QuickTutor = GameObject.Find("info_data/quick_tutor");

        _BClose = _QuickTutor.transform.Find("close").GetComponent<UIObjectButton>();
        _BClose.SetCallBack(OnClose, null);

        _BTutor = _QuickTutor.transform.Find("tutorial").GetComponent<UIObjectButton>();
        _BTutor.SetCallBack(OnTutor, null);

        quick_tutor.SetActive(false);
    }
}
