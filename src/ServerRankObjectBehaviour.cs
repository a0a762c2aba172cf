/*
 * Draws one row of the server ranking: a name, honor, avatar, and the rank as a top-three sprite
 * or as digits. The current user's own row is highlighted. Init caches the child components and
 * registers the row with the ControlServerRankBox on its parent, using the index parsed from the
 * object's name. A null entry blanks the row through Reset.
 */
using UnityEngine;
using TMPro;

public class ServerRankObjectBehaviour : MonoBehaviour
{
    TextMeshPro _UserName;
    TextMeshPro _Honer;

    User.ServerRanking _Serv;
    ClipMesh _ImageProfile;

    SpriteNumber _RankSN;
    SpriteRenderer _RankR;

    SpriteRenderer _BGSelf;

    public void Init()
    {
        Transform t = transform.Find("t1");
        _UserName = t.GetComponent<TextMeshPro>();
        t = transform.Find("t2");
        _Honer = t.GetComponent<TextMeshPro>();
        _ImageProfile = transform.Find("avatar").GetComponent<ClipMesh>();
        _RankSN = transform.Find("rank").GetComponent<SpriteNumber>();
        _RankR = transform.Find("rank").GetComponent<SpriteRenderer>();
        _BGSelf = transform.Find("bg").GetComponent<SpriteRenderer>();
        ControlServerRankBox control_fbox = transform.parent.GetComponent<ControlServerRankBox>();
        control_fbox.AddServerObject(int.Parse(transform.name), this);

        Reset();
    }
    void Reset()
    {
        _UserName.text = string.Empty;
        _Honer.text = string.Empty;
        _ImageProfile.texture = null;

        _RankR.sprite = null;
        _RankSN.Clear();

        _BGSelf.enabled = false;
    }
    public void UpdateDisplay(int slot, User.ServerRanking serv)
    {
        _Serv = serv;
        if (_Serv == null)
        {
            Reset();
            return;
        }
        string str = _Serv._Username;
        // The display name wins when it is set; otherwise the username is shown. The highlight
        // check at the end still uses the username.
        if (_Serv._Displayname != null) str = _Serv._Displayname;

        _UserName.text = Helper.GetNameFitWidth(str);
        _Honer.text = _Serv._Honor.ToString();

        string score_str = serv._Rank.ToString();
        // Ranks 1 to 3 load Friend/ranking_1 to Friend/ranking_3 and clear the digits; higher
        // ranks clear the sprite and draw the number through SpriteNumber instead.
        if (_Serv._Rank <= 3)
        {
            _RankR.sprite = Resources.Load<Sprite>("Friend/ranking_" + serv._Rank);
            _RankSN.Clear();
        }
        else
        {
            _RankR.sprite = null;
            _RankSN.Set(score_str, 2);
        }
        // Longer numbers shrink: rank 850 keeps scale 1, 1200 uses 0.75 and 25000 uses 0.5, so
        // wide ranks still fit the cell.
        if (score_str.Length > 4)
        {
            _RankSN.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
        }
        else if (score_str.Length > 3)
        {
            _RankSN.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
        }
        else
        {
            _RankSN.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        if (serv._User == null || serv._User.ProfileImage == null)
        {
            _ImageProfile.texture = Resources.Load("Gear/avatar_default") as Texture;
        }
        else
        {
            _ImageProfile.texture = serv._User.ProfileImage;
        }

        // Highlights the row whose username equals the logged-in user's, which needs a current
        // user and a non-null _Username.
        if (serv._Username.Equals(Game.Instance.GetUser().Data.username))
        {
            _BGSelf.enabled = true;
        }
        else
        {
            _BGSelf.enabled = false;
        }
    }
}
