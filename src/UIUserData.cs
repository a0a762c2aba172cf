/*
 * Fills the player info panel with an exp bar and percentage, VIP and level, per-role play bars
 * and counts, honor and total plays, all read from the current user. UpdateStatValues refreshes
 * the exp bar first and then the stats. Both methods return early when there is no user, and the
 * stats part also returns when the user's stats are null.
 */
using UnityEngine;

public class UIUserData : MonoBehaviour {
    void UpdateExpValues()
    {
        User u = Game.GetInstance().GetUser();
        if (u == null)
        {
            return;
        }

        User.UserData data = u.Data;

        GameObject bar_exp = GameObject.Find("player_info/status_bar/bar_exp");
        ClipMesh cm_exp = bar_exp.GetComponent<ClipMesh>();
        // The bar is clipped to exp / exp_max. For example, 250 out of 1000 gives 0.25.
        cm_exp.clipX = ((float)data.exp) / ((float)data.exp_max);
    }

    public void UpdateStatValues()
    {
        UpdateExpValues();

        User u = Game.GetInstance().GetUser();
        // The exp bar has already been updated by this point, so it changes even when stats are
        // missing.
        if (u == null || u.Stat == null)
        {
            return;
        }

        User.UserData data = u.Data;

        // The five play counts are passed in king, queen, people, vice_slave, slave order. Bars 1,
        // 2, 4 and 5 take values 0, 1, 3 and 4, and value 2 sets no bar here.
        User.UserStatValue usv = new User.UserStatValue(u.Stat.play_king, u.Stat.play_queen, u.Stat.play_people, u.Stat.play_vice_slave, u.Stat.play_slave);
        float[] values = usv._ValuesPercent;

        GameObject bar;
        bar = GameObject.Find("player_info/bar/1_bar");
        ClipMesh cm1 = bar.GetComponent<ClipMesh>();
        cm1.clipX = values[0];

        bar = GameObject.Find("player_info/bar/2_bar");
        ClipMesh cm2 = bar.GetComponent<ClipMesh>();
        cm2.clipX = values[1];

        bar = GameObject.Find("player_info/bar/4_bar");
        ClipMesh cm4 = bar.GetComponent<ClipMesh>();
        cm4.clipX = values[3];

        bar = GameObject.Find("player_info/bar/5_bar");
        ClipMesh cm5 = bar.GetComponent<ClipMesh>();
        cm5.clipX = values[4];

        // stat
        bar = GameObject.Find("player_info/status_bar/text_vip");
        SpriteNumber vip = bar.GetComponent<SpriteNumber>();
	    vip.Set(data.vip_level.ToString(), 0);
        
        bar = GameObject.Find("player_info/status_bar/text_level");
        TMPro.TextMeshPro level = bar.GetComponent<TMPro.TextMeshPro>();
        level.text = data.level.ToString();

        bar = GameObject.Find("player_info/status_bar/text_exp");
        TMPro.TextMeshPro exp = bar.GetComponent<TMPro.TextMeshPro>();
        // 250 exp out of 1000 gives 25, which shows as "25.00%" with two decimals.
        exp.text = ((((float)data.exp) * 100) / ((float)data.exp_max)).ToString("N2") + "%";

        bar = GameObject.Find("player_info/bar/1_bar/text_king");
        TMPro.TextMeshPro king = bar.GetComponent<TMPro.TextMeshPro>();
        king.text = Helper.Number(u.Stat.play_king);

        bar = GameObject.Find("player_info/bar/2_bar/text_queen");
        TMPro.TextMeshPro queen = bar.GetComponent<TMPro.TextMeshPro>();
        queen.text = Helper.Number(u.Stat.play_queen);

        bar = GameObject.Find("player_info/bar/4_bar/text_vslave");
        TMPro.TextMeshPro v_slave = bar.GetComponent<TMPro.TextMeshPro>();
        v_slave.text = Helper.Number(u.Stat.play_vice_slave);

        bar = GameObject.Find("player_info/bar/5_bar/text_slave");
        TMPro.TextMeshPro slave = bar.GetComponent<TMPro.TextMeshPro>();
        slave.text = Helper.Number(u.Stat.play_slave);

        bar = GameObject.Find("player_info/status_bar/text_honor");
        TMPro.TextMeshPro honor = bar.GetComponent<TMPro.TextMeshPro>();
        honor.text = Helper.Number(u.Stat.honor);

        bar = GameObject.Find("player_info/status_bar/text_play_all");
        TMPro.TextMeshPro playall = bar.GetComponent<TMPro.TextMeshPro>();
        playall.text = Helper.Number(u.Stat.play_all);
	}
}
