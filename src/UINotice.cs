/*
 * Manages the notice panel at info_data/notice. init wires the close and detail buttons and hides
 * the panel. Detail closes the panel before opening an external page. Opening is never refused.
 */
using UnityEngine;

using UnityEngine.UI;

public class UINotice : IUI
{
	private GameObject _Notice;

	private UIObjectButton _BClose;
	private UIObjectButton _BDetail;

	public GameObject notice { get { return _Notice; } }

	void OnClose(params object[] args)
	{
		Close();
	}

	void OnDetail(params object[] args)
	{
		Close();

		Application.OpenURL("https://goo.gl/G0mNHo");
	}	

	public override bool OnCheckOpen()
	{
		return true;
	}

	public override void OnOpen(){
	}

	public override void OnClose()
	{
	}

	public void init()
	{
		_Notice = GameObject.Find("info_data/notice");
		
		_BClose = _Notice.transform.Find("close").GetComponent<UIObjectButton>();
		_BClose.SetCallBack(OnClose);

		_BDetail = _Notice.transform.Find("detail").GetComponent<UIObjectButton>();
		_BDetail.SetCallBack(OnDetail);

		notice.SetActive(false);
	}
}
