/*
 * Re-checks the settings code button whenever this input changes, except in the Login scene, and
 * only when the settings screen and input 6 both exist. The button gets DoReset for two length
 * pairs and DoVisualSelect otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InputUISettingCodeBackEvent : MonoBehaviour
{
    public void OnInputChange(ChatInput.InputEvent event_data)
    {
        if (SceneManager.GetActiveScene().name == "Login")
            return;

        if (ResManage.found_setting && ChatInput.GetInputByID(6) != null)
        {
            // Accepted pairs: this field at 8 characters with input 6 at 10, or this field empty
            // with input 6 at 5 or 6. For example, 8 and 9 falls through to DoVisualSelect.
            if (event_data._NewStr.Length == 8 && ChatInput.GetInputByID(6)._Input.text.Length == 10)
            {
                ResManage.ui_setting.GetCodeButton.DoReset();
            }
            else if (event_data._NewStr.Length == 0 && (ChatInput.GetInputByID(6)._Input.text.Length == 5 || ChatInput.GetInputByID(6)._Input.text.Length == 6))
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
