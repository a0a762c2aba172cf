/*
 * Runs the event-code and redeem-code form. OnEnable fills the inputs from codes stored on the
 * game, and the edit callbacks enable each send button only when its input has the exact required
 * length. Each send method forwards a valid code, then clears both the input and the stored copy
 * so OnEnable won't refill it. A redeem code is split over two fields of ten and eight characters
 * and rejoined with a hyphen when it is sent.
 */
using UnityEngine;
using UnityEngine.UI;

public class Redeem : MonoBehaviour {

    [SerializeField]
    private InputField _InputEventCode;

    [SerializeField]
    private InputField _InputRedeem0;

    [SerializeField]
    private InputField _InputRedeem1;

    [SerializeField]
    private Button _ButtonEventCode;

    [SerializeField]
    private Button _ButtonRedeem;

    [SerializeField]
    private Sprite _ButtonImageNormal;

    [SerializeField]
    private Sprite _ButtonImageDisabled;

    private void Start() {
        CheckEventCodeEdit();
        CheckRedeemEdit();
    }

    private void OnEnable() {
        _InputEventCode.text = Game.GetInstance().EventCode;
        if(string.IsNullOrEmpty(Game.GetInstance().RewardCode)==false) {
            string rewardCode = Game.GetInstance().RewardCode;
            _InputRedeem0.text = string.Empty;
            _InputRedeem1.text = string.Empty;
            // Characters 0–9 fill the first field and 11–18 fill the second. Index 10 is skipped,
            // matching where DoSendRedeem inserts its hyphen, and anything past index 18 is
            // dropped; e.g. a 19-character code yields parts of 10 and 8.
            for(int i=0;i<rewardCode.Length;++i) {
                if(i>=0 && i<=9) _InputRedeem0.text += rewardCode[i];
                if(i>=11 && i<=18) _InputRedeem1.text += rewardCode[i];
            }
        }
        else {
        	_InputRedeem0.text = string.Empty;
	        _InputRedeem1.text = string.Empty;
        }
    }

    public void DoFacebookFanpage() {
        Game.Instance.DoOpenURLFacebookFanpage();
    }

    private bool CheckValidEventCode() {
        // An event code must be exactly five characters.
        return _InputEventCode.text.Length==5;
    }

    private bool CheckValidRedeemCode() {
        return _InputRedeem0.text.Length==10 && _InputRedeem1.text.Length==8;
    }

    public void DoSendEventCode() {
        if(CheckValidEventCode()==false) return;

        Remote remote = GameNetwork.GetInstance().GetRemote();
        // With no remote, the method returns and the typed code is kept.
        if(remote==null) return;

        remote.GetPacket().SendEventCode(_InputEventCode.text);
        _InputEventCode.text = string.Empty;
        Game.GetInstance().EventCode = string.Empty;
    }

    public void DoSendRedeem() {
        if(CheckValidRedeemCode()==false) return;

        // If no object has this name or it lacks a RedeemController, the method returns before the
        // waiting state is set.
        GameObject slave = GameObject.Find("PRITAZA_SLAVE_Redeem");
        if(slave==null) return;

        RedeemController redeem = slave.GetComponent<RedeemController>();
        if(redeem==null) return;

        Game.EnabledWaitingState(true);
        redeem.SubmitRedeemCode(_InputRedeem0.text+"-"+_InputRedeem1.text);
        _InputRedeem0.text = string.Empty;
        _InputRedeem1.text = string.Empty;
        Game.GetInstance().RewardCode = string.Empty;
    }

    public void OnEventCodeEdit(string text) {
        CheckEventCodeEdit();
    }

    public void OnRedeem0Edit(string text) {
        CheckRedeemEdit();
    }

    public void OnRedeem1Edit(string text) {
        CheckRedeemEdit();
    }

    /// <summary>
    /// The sprite and interactable flag are set together so the button's look matches whether it
    /// can be pressed. Start runs both checks so the buttons reflect the text OnEnable filled in.
    /// </summary>
    private void CheckEventCodeEdit() {
        bool isEnabled = CheckValidEventCode();
        Image image = _ButtonEventCode.GetComponent<Image>();
        image.sprite = isEnabled==true ? _ButtonImageNormal : _ButtonImageDisabled;
        _ButtonEventCode.interactable = isEnabled;
    }

    private void CheckRedeemEdit() {
        bool isEnabled = CheckValidRedeemCode();
        Image image = _ButtonRedeem.GetComponent<Image>();
        image.sprite = isEnabled==true ? _ButtonImageNormal : _ButtonImageDisabled;
        _ButtonRedeem.interactable = isEnabled;
    }
}
