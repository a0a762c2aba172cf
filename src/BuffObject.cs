/*
 * Shows one buff's icon and remaining time; Init must run before the first Update, which reads
 * _Data every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffObject : MonoBehaviour
{
    public void Init(BuffData data)
    {
        _Text = transform.Find("Text").GetComponent<Text>();
        _Data = data;
        BuffEntry buff = BuffsDB.GetBuff(_Data.buff_id);
        // Type 1 buffs have no timer, so their text is hidden and Update skips them.
        if(buff.type == 1)
        {
            _IsNoTime = true;
        }

        Image b_img = this.gameObject.GetComponent<Image>();
        b_img.sprite = BuffsDB.GetIcon(_Data.buff_id, b_img);

        if (!_IsNoTime)
        {
            _Text.text = Helper.NumberShortTimeEN((long)_Data.remain);
        }
        else
        {
            _Text.gameObject.SetActive(false);
        }
        
    }

    void Update()
    {
        if(_IsNoTime)
        {
            return;
        }

        // remain is read live and truncated, so 0.9 seconds shows as empty rather than a time.
        long left_time = (long)_Data.remain;
        if (left_time > 0)
        {
            _Text.text = Helper.NumberShortTimeEN(left_time);
        }
        else
        {
            _Text.text = string.Empty;
        }
    }

    private BuffData _Data = null;
    private Text _Text = null;
    private bool _IsNoTime = false;
}
