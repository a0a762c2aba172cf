/*
 * Handles two buttons: one forwards to Game's review call, the other opens a support email with a
 * fixed address and subject through Helper.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReview : MonoBehaviour
{
    public void DoReview()
    {
        Game.Instance.ReviewNotShowInYourLife();
    }

    public void DoSendMail()
    {
        Helper.SendEmailWithInfo("support@studio.example", "แนะนำ ติชม เกมสลาฟในแดนมหัศจรรย์");
    }
}
