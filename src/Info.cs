/*
 * Fills a settings information panel. Static methods keep the login display name, id, level and
 * Facebook id in PlayerPrefs. OnOpen shows the live user's data, or these stored values while a
 * username is saved. Its buttons open links or return to the login scene.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Info : MonoBehaviour
{
    [SerializeField] Text _Name;
    [SerializeField] Text _UserID;
    [SerializeField] Text _Level;
    [SerializeField] Text _FacebookID;
    [SerializeField] Text _Version;
    [SerializeField] Image _Avatar;

    [SerializeField] Sprite _HomeNormal;
    [SerializeField] Sprite _HomeLock;

    [SerializeField] Button _ButtonHome;

    /// <summary>
    /// The home button is locked and shows the lock sprite whenever it is not interactable.
    /// </summary>
    void ButtonHomeStatus(bool set)
    {
        _ButtonHome.interactable = set;
        Image icon = _ButtonHome.GetComponent<Image>();
        if (set)
        {
            icon.sprite = _HomeNormal;
        }
        else
        {
            icon.sprite = _HomeLock;
        }
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    void Reset()
    {
        _Name.text = "-";
        _UserID.text = "-";
        _Level.text = "-";
        _FacebookID.text = "-";
        _Version.text = "-";
        _Avatar.sprite = Game.defaultAvatarSprite;

        ButtonHomeStatus(false);
    }

    public static void UpdateInfo(string displayname, string user_id, string level, string facebook_id)
    {
        PlayerPrefs.SetString("LoginDisplayName", displayname);
        PlayerPrefs.SetString("LoginUserID", user_id);
        UpdateLevel(level);
        // An empty id keeps the previously stored Facebook id.
        if (!string.IsNullOrEmpty(facebook_id))
            PlayerPrefs.SetString("LoginFacebookID", facebook_id);
    }

    public static void UpdateLevel(string level)
    {
        PlayerPrefs.SetString("LoginUserLevel", level);
    }

    /// <summary>
    /// LoginUsername is not removed, so OnOpen can still take the stored-values branch with these
    /// fields reading empty.
    /// </summary>
    public static void Clear()
    {
        PlayerPrefs.DeleteKey("LoginDisplayName");
        PlayerPrefs.DeleteKey("LoginUserID");
        PlayerPrefs.DeleteKey("LoginUserLevel");
        PlayerPrefs.DeleteKey("LoginFacebookID");
    }

    public void OnOpen()
    {
        Reset();
        // The home button is disabled on the login scene itself.
        ButtonHomeStatus(!Game.Instance.IsSceneLogin());

        User user = Game.Instance.GetUser();
        if (user != null)
        {
            _Name.text = user.Data.displayname;
            _UserID.text = user.Data.user_id.ToString();
            _Level.text = user.Data.level.ToString();
            if (FB.IsLoggedIn)
            {
                _FacebookID.text = AccessToken.CurrentAccessToken.UserId;
            }
            if (user.ProfileImage != null)
            {
                UpdateAvatar(user.Data.username, user.ProfileImage);
            }
        }
        else
        {
            string uname = PlayerPrefs.GetString("LoginUsername", string.Empty);
            // The cached fields are shown only when a username was saved.
            if (!uname.Equals(string.Empty))
            {
                _Name.text = PlayerPrefs.GetString("LoginDisplayName");
                _UserID.text = PlayerPrefs.GetString("LoginUserID");
                _Level.text = PlayerPrefs.GetString("LoginUserLevel");

                if (PlayerPrefs.HasKey("LoginFacebookID"))
                {
                    _FacebookID.text = PlayerPrefs.GetString("LoginFacebookID");
                }

                if (Game.Instance.IsSceneLogin())
                {
                    // On the login scene, the avatar is taken from the login screen's image.
                    UILogin loginController = Camera.main.GetComponent<UILogin>();
                    Image avatar = loginController.GetAvatar();
                    if (avatar.sprite != null)
                        UpdateAvatar(uname, avatar.sprite.texture);
                }
            }
        }

        _Version.text = Game.Instance.GetVersionString();
    }

    public void UpdateAvatar(string username, Texture texture)
    {
        string uname = PlayerPrefs.GetString("LoginUsername", string.Empty);
        // The avatar is replaced only when the texture belongs to the saved username. The texture
        // must be a Texture2D, or the cast throws.
        if (texture != null && !uname.Equals(string.Empty) && uname.Equals(username))
        {
            _Avatar.sprite = Helper.GetSprite((Texture2D)texture);
        }
    }

    public void DoFacebookFanpage()
    {
        Game.Instance.DoOpenURLFacebookFanpage();
    }

    public void DoBug()
    {
        Game.Instance.DoOpenURLBugReport();
    }

    public void DoWeb()
    {
        Game.Instance.DoOpenURLOfficialSite();
    }

    public void DoOtherGame()
    {
        Game.Instance.DoOpenURLOtherGame();
    }

    public void DoReview()
    {
        Game.Instance.DoOpenURLReview();
    }

    public void DoCommunity()
    {
        Game.Instance.DoOpenURLFacebookGroup();
    }

    /// <summary>
    /// Closes the settings window and clears the remote connection before loading the Login scene.
    /// </summary>
    public void DoHome()
    {
        ResManage.ui_setting.Close();
        GameNetwork.GetInstance().ClearRemote();
        Game.GetInstance().LoadLevelByName("Login", true);
    }
}
