/*
 * Mirrors the back-field handler from the other side: edits outside the Login scene re-check the
 * code button against input 7, when the settings screen and that input exist.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InputUISettingCodeFrontEvent : MonoBehaviour
{
    public void OnInputChange(ChatInput.InputEvent event_data)
    {
        if (SceneManager.GetActiveScene().name == "Login")
            return;

        if (ResManage.found_setting && ChatInput.GetInputByID(7) != null)
        {
            // Accepted pairs: this field at 10 characters with input 7 at 8, or this field at 5 or
            // 6 with input 7 empty; anything else, such as 10 and 7, gets DoVisualSelect.
            if (event_data._NewStr.Length == 10 && ChatInput.GetInputByID(7)._Input.text.Length == 8)
            {
                ResManage.ui_setting.GetCodeButton.DoReset();
            }
            else if ((event_data._NewStr.Length == 5 || event_data._NewStr.Length == 6) && ChatInput.GetInputByID(7)._Input.text.Length == 0)
            {
                ResManage.ui_setting.GetCodeButton.DoReset();
            }
            else
            {
                ResManage.ui_setting.GetCodeButton.DoVisualSelect();
            }
        }
    }
    public void OnInputEnter(string text)
    {
    }
}
