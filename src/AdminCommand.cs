/// <summary>
/// Opens a hidden admin console on the login screen. Do, when the active scene is "Login", attaches
/// LoginLogo to the object at hierarchy path logo/root/logo. LoginLogo opens the console after nine
/// taps on the logo, or at its Start if the saved flag exists. AddAdminServerSelect and
/// RemoveAdminServerSelect create or destroy the console and set or clear that flag; both look it
/// up by name, so at most one is open at a time.
/// </summary>
public class AdminCommand
{
    public class LoginLogo : UnityEngine.MonoBehaviour
    {
        int _ClickCount;
        private void Start()
        {
            if(UnityEngine.PlayerPrefs.HasKey("AdminConsole") == true)
            {
                AdminCommand.AddAdminServerSelect();
            }
        }
        public void OnMouseDown()
        {
            UnityEngine.GameObject console_go = UnityEngine.GameObject.Find("AdminConsole");
            if(console_go != null)
                return;

            // The first eight taps raise the count from 0 to 8; the ninth finds 8, resets it and
            // opens the console.
            if(_ClickCount < 8)
            {
                _ClickCount++;
            }
            else
            {
                _ClickCount = 0;
                //Admin 콘솔 보이기
                AdminCommand.AddAdminServerSelect();
            }
        }
    }

    public AdminCommand() { }

    public void Do()
    {
        
        //타이틀 신인 경우에, AdminCommand.LoginLogo Add 한다.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("Login"))
        {
            UnityEngine.GameObject logo_go = UnityEngine.GameObject.Find("logo/root/logo");
            // Without this check, repeated Do calls would attach a second LoginLogo.
            if (logo_go != null
                && logo_go.GetComponent<AdminCommand.LoginLogo>() == null)
            {
                logo_go.AddComponent<AdminCommand.LoginLogo>();
            }
        }
    }

    public static void AddAdminServerSelect()
    {
        UnityEngine.GameObject console_go = UnityEngine.GameObject.Find("AdminConsole");
        if (console_go != null)
            return;

        console_go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("AdminConsole")) as UnityEngine.GameObject;
        // Unity names a clone with a "(Clone)" suffix, so renaming is what lets GameObject.Find
        // detect this one.
        console_go.name = "AdminConsole";
        UnityEngine.PlayerPrefs.SetInt("AdminConsole", 1);
    }

    public static void RemoveAdminServerSelect()
    {
        UnityEngine.GameObject console_go = UnityEngine.GameObject.Find("AdminConsole");
        if (console_go == null)
            return;

        UnityEngine.Object.Destroy(console_go);
        UnityEngine.PlayerPrefs.DeleteKey("AdminConsole");
    }
}
