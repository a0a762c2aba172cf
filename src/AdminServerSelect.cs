/*
 * Lets the admin console cycle the forced server through alpha, beta and release. Start finds
 * LoginController._Version in the list and shows it; Next advances with wraparound, calls
 * Game.Instance.SetForceServer and updates the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdminServerSelect : MonoBehaviour {

    [SerializeField]
    Text _Text;

    string[] server_list = { "alpha", "beta", "release" };

    int cur_select;

    int FindServerIDX()
    {
        for (int j = 0; j < server_list.Length; j++)
        {
            if (server_list[j].Equals(LoginController._Version))
                return j;
        }
        // An unknown version still shows its own name, but the index is 0, so the first Next picks
        // beta.
        return 0;
    }

    void Start () {
        cur_select = FindServerIDX();
        SetDisplay(LoginController._Version);
	}
	
    public void Next()
    {
        cur_select++;
        if (cur_select >= server_list.Length)
            cur_select = 0;
        Game.Instance.SetForceServer(server_list[cur_select]);
        SetDisplay(server_list[cur_select]);
    }

    public void Exit()
    {
        AdminCommand.RemoveAdminServerSelect();
    }

    void SetDisplay(string select)
    {
        _Text.text = string.Format("Server: {0}", select);
    }
}
