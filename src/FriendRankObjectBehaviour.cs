/*
 * Draws one row of the friend ranking: name, honor, avatar, and the rank either as a sprite for
 * the top three or as sprite digits. The current user's own row gets a highlight background. Init
 * caches the child components and registers the row with the ControlFriendRankBox on its parent,
 * under the index parsed from the object's name. UpdateDisplay with null blanks the row through
 * Reset.
 */
using UnityEngine;
using TMPro;

public class FriendRankObjectBehaviour : MonoBehaviour 
{
    TextMeshPro _UserName;
    TextMeshPro _Honer;

    User.FriendRanking _Friend;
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
        ControlFriendRankBox control_fbox = transform.parent.GetComponent<ControlFriendRankBox>();
        control_fbox.AddFriendObject(int.Parse(transform.name), this);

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
    public void UpdateDisplay(int slot, User.FriendRanking friend)
    {
        _Friend = friend;
        if (_Friend == null)
        {
            Reset();
            return;
        }
        _UserName.text = Helper.GetNameFitWidth(UILobby.GetFriendName(friend._Username));
        _Honer.text = friend._Honor.ToString();

        string score_str = friend._Rank.ToString();
        // Ranks 1 to 3 load the sprites Friend/ranking_1 to Friend/ranking_3 and clear the digits;
        // rank 4 and above draw two-argument digits instead.
        if (friend._Rank <= 3)
        {
            _RankR.sprite = Resources.Load<Sprite>("Friend/ranking_" + friend._Rank);
            _RankSN.Clear();
        }
        else
        {
            _RankR.sprite = null;
            _RankSN.Set(score_str, 2);
        }
        // Digit scale shrinks with length: "999" stays at 1, "1234" uses 0.75 and "12345" uses
        // 0.5. The scale is set even for the top three, whose digits are cleared.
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

        if (friend._User == null || friend._User.ProfileImage == null)
        {
            _ImageProfile.texture = Resources.Load("Gear/avatar_default") as Texture;
        }
        else
        {
            _ImageProfile.texture = friend._User.ProfileImage;
        }

        // Compares the raw _Username with the logged-in user's username, so both the user and
        // _Username must be non-null here.
        if (friend._Username.Equals(Game.Instance.GetUser().Data.username))
        {
            _BGSelf.enabled = true;
        }
        else
        {
            _BGSelf.enabled = false;
        }
    }
}
