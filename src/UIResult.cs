/*
 * Builds and animates the end-of-round result board. The static Result coroutine waits, sorts the
 * results by total weight, creates the "Result/result" prefab named "ui_result" and wires its
 * buttons. It then fills one row per result with avatar, per-round scores and rank images, total
 * and chips. Delayed coroutines run on the board's UIResult for the chip count-ups, extra chips,
 * the honor popup, the king effect and the share and leaderboard buttons. The name "ui_result"
 * blocks a second board and lets UpdateContinueStatus find the board later. The instance keeps the
 * sorted result list so that later avatar and continue-status updates can map a player to a row.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class UIResult : MonoBehaviour
{
    /// <summary>
    /// Kept in sorted board order: entry i is drawn in row "seat/i", which need not match its
    /// _Seat.
    /// </summary>
    private List<Room.Result> _Result;

    /// <summary>
    /// X positions used when both buttons are visible: the leaderboard button goes to [0] (-110)
    /// and the share button to [1] (110).
    /// </summary>
    private static float[] _ResultButtonPos = new float[]{
        -110,
        110
    };

    /// <summary>
    /// The local player's chip result from the last board that contained that player; it is shared
    /// across boards because it is static.
    /// </summary>
    private static int _GainCookie = 0;

    /// <summary>
    /// Indexed by continue status minus one: status 1 loads "out_room" and status 2 loads
    /// "loop_play".
    /// </summary>
    private static string[] _ContinueStatusImage = new string[]{
        "out_room",
        "loop_play",
    };

    public List<Room.Result> result
    {
        get { return _Result; }
        set { _Result = value; }
    }

    /// <summary>
    /// Refreshes the avatar of the first row whose user name matches. Rows without a User are
    /// skipped, and the texture comes from Helper.GetImageAvatar for that row's user.
    /// </summary>
    public void UpdateImageAvatar(string username, Texture image)
    {
        if (_Result == null)
        {
            return;
        }

        for (int i = 0; i < result.Count; ++i)
        {
            Room.Result v = result[i];
            if (v._User != null)
            {
                if (v._UserName.Equals(username))
                {
                    Transform tav = transform.Find("seat/" + i + "/avarta");
                    ClipMesh av = tav.GetComponent<ClipMesh>();
                    av.texture = Helper.GetImageAvatar(v._User);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs only in the play scene and only once a board has a result list.
    /// </summary>
    public void DoUpdateContinueStatus()
    {
        if (!Game.Instance.IsScenePlay() || _Result == null)
        {
            return;
        }

        UIPlay ui = Camera.main.GetComponent<UIPlay>();
        int[] continue_satus = ui.continue_satus;
        for (int i = 0; i < result.Count; i++)
        {
            int seat = result[i]._Seat;
            // The status array is indexed by real seat, while the image is placed in board row i.
            // A status of 0 or less leaves that row unchanged.
            int status = continue_satus[seat];
            if (status <= 0)
            {
                continue;
            }

            Transform img_rank = transform.Find("seat/" + i + "/status/img");
            SpriteRenderer img_rank_src = img_rank.GetComponent<SpriteRenderer>();
            img_rank_src.sprite = Resources.Load<Sprite>("Result/" + _ContinueStatusImage[status-1]);

            Animator img_anims = img_rank.GetComponent<Animator>();
            img_anims.enabled = true;
        }
    }

    private static void OnShare(object[] args)
    {
        SocialManage.ShareImage();
    }

    /// <summary>
    /// Toggles the tutorial: if it is not showing, it opens on page 2; otherwise it is closed.
    /// </summary>
    private static void OnResultHelp(object[] args)
    {
        if (!ResManage.ui_tutorial.isActiveAndEnabled)
        {
            ResManage.ui_tutorial.SelectPage(2);
            ResManage.ui_tutorial.Open();
        }
        else
        {
            ResManage.ui_tutorial.Close();
        }
    }

    /// <summary>
    /// Only tells the server that the game ended; the board object is not destroyed here.
    /// </summary>
    private static void Close()
    {
        Remote remote = GameNetwork.GetInstance().GetRemote();
        if (remote != null)
        {
            remote.GetPacket().SendEndGame(0);
        }
    }

    /// <summary>
    /// In the Play scene, closing only sends the end-game message. Elsewhere it unfreezes the
    /// ground and destroys the board that Result passed as args[0].
    /// </summary>
    private static void OnClose(object[] args)
    {
        if (SceneManager.GetActiveScene().name.Equals("Play"))
        {
            UIResult.Close();
        }
        else
        {
            Game.EnabledFreezeGround(false);
            Destroy(args[0] as GameObject);
        }
    }

    /// <summary>
    /// Shows or hides the two buttons and then lays them out. When both are visible they are split
    /// left and right; a single visible button is centred at x = 0; when neither is visible,
    /// positions stay as they were. The y position is always kept.
    /// </summary>
    private static void ResultButton(Transform share_obj, bool share, Transform leader_obj, bool leader)
    {
        share_obj.gameObject.SetActive(share);
        leader_obj.gameObject.SetActive(leader);

        RectTransform share_rect = share_obj.gameObject.GetComponent<RectTransform>();
        RectTransform leader_rect = leader_obj.gameObject.GetComponent<RectTransform>();

        if (share && leader)
        {
            share_rect.anchoredPosition = new Vector2(_ResultButtonPos[1], share_rect.anchoredPosition.y);
            leader_rect.anchoredPosition = new Vector2(_ResultButtonPos[0], leader_rect.anchoredPosition.y);
        }
        else if (share && !leader)
        {
            share_rect.anchoredPosition = new Vector2(0f, share_rect.anchoredPosition.y);
        }
        else if (!share && leader)
        {
            leader_rect.anchoredPosition = new Vector2(0f, leader_rect.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Indexes: 0 red, 1 green, 2 black, 3 cyan and 4 yellow, chosen by GetFontColor and
    /// GetExFontColor.
    /// </summary>
    private static Color[] _FontColors = new Color[]{
        new Color(1, 0, 0),
        new Color(0, 0.5f, 0),
        new Color(0, 0, 0),
        new Color(0, 1, 1),
        new Color(1, 1, 0),
    };

    /// <summary>
    /// Gives green for a positive value, red for a negative one and black for zero.
    /// </summary>
    public static Color GetFontColor(int n)
    {
        if (n > 0)
        {
            return _FontColors[1];
        }
        else if (n < 0)
        {
            return _FontColors[0];
        }

        return _FontColors[2]; // return black font
    }

    /// <summary>
    /// Zero gives cyan, used for protected chips; any other value gives yellow, used for extra
    /// chips.
    /// </summary>
    public static Color GetExFontColor(int n)
    {
        if (n == 0)
        {
            return _FontColors[3];
        }

        return _FontColors[4];
    }

    /// <summary>
    /// round is 1-based: round 2 reads rank[1] and loads "Play/Result/&lt;name&gt;".
    /// </summary>
    private static Sprite GetResultRank(List<string> rank, int round)
    {
        string r = rank[round - 1];
        return Resources.Load<Sprite>("Play/Result/" + r);
    }

    public static IEnumerator Result(List<Room.Result> result, float t)
    {
        string ui_name = "ui_result";
        // If a board already exists, nothing happens, not even the wait.
        if (GameObject.Find(ui_name))
        {
            yield break;
        }

        yield return new WaitForSeconds(t);

        SoundManager.PlayAudioClip(SoundManager.SFXType.RESULT, Camera.main.transform.position, 1f);

        // Rows are ordered by the sum of their _Weight entries, highest first. For example,
        // weights [3, -1] (sum 2) come before [1, 0] (sum 1). List.Sort is not stable, so equal
        // sums can appear in any order.
        result.Sort(delegate(Room.Result a, Room.Result b)
        {
            int af = 0;
            int bf = 0;
            for (int i = 0; i < a._Weight.Count; ++i)
            {
                af += a._Weight[i];
            }
            for (int i = 0; i < b._Weight.Count; ++i)
            {
                bf += b._Weight[i];
            }
            if (af > bf)
            {
                return -1;
            }
            else if (bf > af)
            {
                return 1;
            }
            return 0;
        });

        GameObject result_obj = Instantiate(Resources.Load("Result/result")) as GameObject;
        result_obj.name = ui_name;

        UIResult ui = result_obj.transform.Find("root").GetComponent<UIResult>();
        ui.result = result;

        UIObjectButton button_help = result_obj.transform.Find("root/help").GetComponent<UIObjectButton>();
        button_help.SetCallBack(OnResultHelp, null);

        UIObjectButton button_close = result_obj.transform.Find("root/close").GetComponent<UIObjectButton>();
        // The board itself is passed so that OnClose can destroy it outside the Play scene.
        button_close.SetCallBack(OnClose, new object[] { result_obj });
        button_close.SetOneTimeActive(true);

        Transform button_leaderboard = result_obj.transform.Find("root/button/leaderboard");
        Button button_leaderboard_render = button_leaderboard.gameObject.GetComponent<Button>();
        button_leaderboard_render.onClick.AddListener(() => 
        {
            Game.Instance.ShowLeaderBoard(null);
        });

        Transform button_share = result_obj.transform.Find("root/button/share");
        Button button_share_render = button_share.gameObject.GetComponent<Button>();
        button_share_render.onClick.AddListener(() =>
        {
            OnShare(null);
        });

        // On Android and iOS, the leaderboard button uses the sprite
        // "Play/<platform>_leaderboard".
        string platform = LoginController.GetPlatform();
        if (platform.Equals("android") || platform.Equals("ios"))
        {
            Image img_render = button_leaderboard.gameObject.GetComponent<Image>();
            img_render.sprite = Resources.Load<Sprite>("Play/" + platform + "_leaderboard");
        }

        // Both buttons start hidden; ShowDelayButton shows them later, and only for a board that
        // contains the local player.
        ResultButton(button_share, false, button_leaderboard, false);

        // Outside the Play scene, the ground is frozen and the board is placed at a fixed world
        // position.
        if (!SceneManager.GetActiveScene().name.Equals("Play"))
        {
            Game.EnabledFreezeGround(true);
            result_obj.transform.position = new Vector3(0, 0.5f, -1032f);

            button_help.Hide(false);
        }

        bool IsShowButton = false;

        Room.Result my_result = null;
        bool is_bot_game = true;
        int max_chip = 0;

        // i is the board row, so each Find below addresses "root/seat/i".
        for (int i = 0; i < result.Count; ++i)
        {
            Room.Result v = result[i];
            Transform ts = result_obj.transform.Find("root/seat/" + i + "/sw");
            TextMeshPro tsm = ts.GetComponent<TextMeshPro>();
            tsm.text = string.Empty;

            Transform tav = result_obj.transform.Find("root/seat/" + i + "/avarta");

            Room room = Game.GetInstance().GetRoom();
            // A player who left before the board is built has no user in the room any more, and is
            // shown by the name in the result, as without a room.
            if (room != null && room.GetSeatUser(v._Seat) != null)
            {
                // The seat's current room user replaces the result's user, so avatar and identity
                // come from the room.
                v._User = room.GetSeatUser(v._Seat);
                if (v._User.Data.user_id == Game.GetInstance().GetUser().Data.user_id)
                {
                    IsShowButton = true;
                    my_result = v;

                    Transform root = result_obj.transform.Find("root");
                    // The honor popup is scheduled once, for the local player's row.
                    ui.StartCoroutine(AddResultHonorDelay(ui, root));
                }
                else
                {
                    // Any human opponent found in the room clears is_bot_game. Players no longer
                    // in the room are not checked.
                    if (v._User.Data.bot == 0)
                    {
                        is_bot_game = false;
                    }
                }
            }
            else
            {
                // A user with only the name is built so that the avatar lookup below has a User to
                // read.
                User.UserData ud = new User.UserData();
                ud.username = v._UserName;

                v._User = new User(ud);
                v._User.RetrieveFacebookImage(ui, null);
            }

            // In debug mode every row schedules the honor popup.
            if (Game.debug)
            {
                Transform root = result_obj.transform.Find("root");
                ui.StartCoroutine(AddResultHonorDelay(ui, root));
            }

            // max_chip comes from row 0, the row with the highest total weight after the sort,
            // which is not necessarily the highest chip value.
            if (i == 0)
            {
                max_chip = v._Chip;
            }

            ClipMesh av = tav.GetComponent<ClipMesh>();
            av.texture = Helper.GetImageAvatar(v._User);
            
            // For each round j, text "w(j+1)" shows that round's weight and image "r(j+1)" its
            // rank. Rank entries beyond the weight count are not drawn.
            int sum = 0;
            for (int j = 0; j < v._Weight.Count; ++j)
            {
                Transform w = result_obj.transform.Find("root/seat/" + i + "/w" + (j + 1));
                TextMeshPro wm = w.GetComponent<TextMeshPro>();
                wm.color = GetFontColor(v._Weight[j]);
                wm.text = Helper.Number(v._Weight[j]);
                sum += v._Weight[j];

                Transform r = result_obj.transform.Find("root/seat/" + i + "/r" + (j + 1));
                SpriteRenderer sp = r.GetComponent<SpriteRenderer>();
                List<string> rank = v._Rank;
                string rank_round = rank[j];
                Sprite sprite = GetResultRank(rank, j + 1);

                // When a player is king in round 2 but was not king in round 1, the effect named
                // after the round-1 rank plays.
                if (j == 1) 
                {
                    if (rank_round.Equals("king") && !rank[0].Equals("king"))
                    {
                        ui.StartCoroutine(AddKingDefeat(ui, result_obj, rank[0]));
                    }
                }

                sp.sprite = sprite;
            }

            tsm.color = GetFontColor(sum);
            tsm.text = Helper.Number(sum);

            Transform chip = result_obj.transform.Find("root/seat/" + i + "/chip");
            TextMeshPro chip_mesh = chip.GetComponent<TextMeshPro>();
            chip_mesh.color = GetFontColor(v._Chip);
            // The chip text starts at 0; AddResultCookieDelay sets the real value after 2.25 s.
            chip_mesh.text = Helper.Number(0);

            TextMeshTrans3 chip_mtr = chip.GetComponent<TextMeshTrans3>();
            ui.StartCoroutine(AddResultCookieDelay(chip_mtr, v._Chip));

            // Extra chips take priority over protected chips. If _ChipEx is above zero it is shown
            // in yellow; otherwise a positive _ChipProtect is shown in cyan. Either appears after
            // 3 s.
            if (v._ChipEx > 0 || v._ChipProtect > 0)
            {
                Transform chip_ex = result_obj.transform.Find("root/seat/" + i + "/chip_ex");
                TextMeshPro chip_ex_mesh = chip_ex.GetComponent<TextMeshPro>();
                int chip_ex_cookie = 0;
                if (v._ChipEx > 0)
                {
                    chip_ex_cookie = v._ChipEx;
                    chip_ex_mesh.color = GetExFontColor(1);
                }
                else
                if (v._ChipProtect > 0)
                {
                    chip_ex_cookie = v._ChipProtect;
                    chip_ex_mesh.color = GetExFontColor(0);
                }

                TextMeshTrans3 chip_ex_mtr = chip_ex.GetComponent<TextMeshTrans3>();
                ui.StartCoroutine(AddResultCookieExDelay(chip_ex_mtr, chip_ex_cookie));
            }
        }

        if (IsShowButton && my_result != null)
        {
            _GainCookie = my_result._Chip;
            // The chip result is sent to the leaderboard only when the social service is signed in
            // and the result is positive.
            if (Pritaza.GameSocial.IsAuthenticated() && _GainCookie > 0)
            {
                Pritaza.GameSocial.UpdateLeaderBoard("YOUR_HIGHEST_COOKIE_LEADERBOARD_ID",
                                                _GainCookie,
                                                HighestCookieCallback);
            }
            // The achievement is reported when the local chip equals row 0's chip and no human
            // opponent was seen.
            if (_GainCookie == max_chip && is_bot_game) 
            {
                Pritaza.GameSocial.UpdateAchievementHelper("YOUR_RED_GUARD_ACHIEVEMENT_ID", 100d, RedguardCallback);
            }
            // After 1 s the buttons appear; share is shown only when the local chip equals
            // max_chip.
            ui.StartCoroutine(ShowDelayButton(button_share, button_leaderboard, _GainCookie == max_chip, 1f));
        }

        // Continue states already held by UIPlay are applied to the new board at once.
        ui.DoUpdateContinueStatus();
    }

    /// <summary>
    /// Static entry point for continue-state changes; it does nothing while no board exists.
    /// </summary>
    public static void UpdateContinueStatus()
    {
        GameObject ui = GameObject.Find("ui_result");
        if (ui == null)
        {
            return;
        }

        UIResult ur = ui.transform.Find("root").GetComponent<UIResult>();
        ur.DoUpdateContinueStatus();
    }

    /// <summary>
    /// Share appears only on a win, and leaderboard only on iOS or Android. For example, a win on
    /// Android shows both buttons, while a loss on another platform shows neither.
    /// </summary>
    private static IEnumerator ShowDelayButton(Transform share, 
                                                Transform leader, 
                                                bool win,
                                                float t)
    {
        yield return new WaitForSeconds(t);

        string platform = LoginController.GetPlatform();
        if (win)
        {
            if (platform.Equals("ios") || platform.Equals("android"))
            {
                UIResult.ResultButton(share, true, leader, true);
            }
            else
            {
                UIResult.ResultButton(share, true, leader, false);
            }
        }
        else
        {
            if (platform.Equals("ios") || platform.Equals("android"))
            {
                UIResult.ResultButton(share, false, leader, true);
            }
            else
            {
                UIResult.ResultButton(share, false, leader, false);
            }
        }
    }

    /// <summary>
    /// After 0.5 s, spawns "Result/&lt;rank&gt;" under the board root, keeps it for 2 s, shrinks it
    /// over 0.25 s and then destroys it.
    /// </summary>
    private static IEnumerator AddKingDefeat(UIResult ui, GameObject result_obj, string rank)
    {
        yield return new WaitForSeconds(0.5f);

        GameObject effect_rank = Instantiate(Resources.Load("Result/" + rank)) as GameObject;

        Transform rank_effect_obj = result_obj.transform.Find("root");
        effect_rank.transform.parent = rank_effect_obj.transform;
        effect_rank.transform.localPosition = new Vector3(0, 0, -204);

        yield return new WaitForSeconds(2f);
        ui.StartCoroutine(ScaleRunTime(effect_rank, 1f, 0f, 0.25f));
        yield return new WaitForSeconds(0.25f);
        Destroy(effect_rank);
    }

    /// <summary>
    /// Scales x and y from 'from' to 'to' over t seconds while z stays 1. For example, going from 1
    /// to 0 over 0.25 s gives 0.6 at 0.1 s. cur is clamped to t so that the last frame lands
    /// exactly on 'to' and the loop ends. A destroyed object ends the loop early.
    /// </summary>
    private static IEnumerator ScaleRunTime(GameObject obj, float from, float to, float t)
    {
        float cur = 0f;
        while (true)
        {
            if (obj == null)
            {
                break;
            }

            cur += Time.deltaTime;
            if (cur > t)
            {
                cur = t;
            }

            obj.transform.localScale = Vector3.Lerp(new Vector3(from, from, 1f),
                                                    new Vector3(to, to, 1),
                                                    cur / t);
            if (cur == t)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    protected static void RedguardCallback(bool success)
    {
    }

    protected static void HighestCookieCallback(bool success)
    {
    }

    /// <summary>
    /// tav is the board root, and the popup is placed under it. The popup appears after 2.75 s only
    /// when the honor in the user stats differs from the value saved in UIPlay. It counts from the
    /// saved value up to the current one, waits 1 s after the count finishes, shrinks and is
    /// destroyed.
    /// </summary>
    private static IEnumerator AddResultHonorDelay(UIResult ui, Transform tav)
    {
        yield return new WaitForSeconds(2.75f);

        int u_honor = 0;
        User user = Game.Instance.GetUser();
        if (user != null)
        {
            u_honor = user.Stat.honor;
        }

        int save_honor = 0;
        UIPlay play = Camera.main.GetComponent<UIPlay>();
        if (play != null)
        {
            save_honor = play.save_my_honor;
        }

        int diff = u_honor - save_honor;

        // Debug mode forces a difference so that the popup always shows, counting from 10000.
        if (Game.debug)
        {
            diff = 1;
            save_honor = 10000;
        }

        if (diff == 0)
        {
            yield break;
        }

        GameObject honor = Instantiate(Resources.Load("Result/honor")) as GameObject;
        honor.transform.parent = tav;
        honor.transform.localPosition = new Vector3(0, 0, -210);
        ui.StartCoroutine(ScaleRunTime(honor, 0f, 1f, 0.25f));

        Transform t = honor.transform.Find("honer/text");
        TextMeshPro tm = t.GetComponent<TextMeshPro>();
        tm.text = Helper.Number(save_honor);

        yield return new WaitForEndOfFrame();

        TextMeshTrans2 tt = t.GetComponent<TextMeshTrans2>();
        tt.text = u_honor.ToString();

        while (true)
        {
            if (tt.stateFinish)
            {
                yield return new WaitForSeconds(1f);

                ui.StartCoroutine(ScaleRunTime(honor, 1f, 0f, 0.25f));
                yield return new WaitForSeconds(0.25f);
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        Destroy(honor);
    }

    private IEnumerator AddResultRankImageDelay(SpriteRenderer sp, Sprite sprite)
    {
        yield return new WaitForSeconds(2.25f);
        if (sp != null)
        {
            sp.sprite = sprite;
        }
    }

    /// <summary>
    /// After 2.25 s, sets the count-up target and attaches a "cookie_lost" effect for a negative
    /// amount or "cookie_win" otherwise, including zero. The loop ends if the text object is
    /// destroyed.
    /// </summary>
    private static IEnumerator AddResultCookieDelay(TextMeshTrans3 tt, int cookie)
    {
        yield return new WaitForSeconds(2.25f);

        if (tt == null)
        {
            yield break;
        }

        tt.text = Helper.ShortNumber(cookie);

        string add_obj_name = "win";
        if (cookie < 0)
        {
            add_obj_name = "lost";
        }

        GameObject obj = Instantiate(Resources.Load("Play/cookie_" + add_obj_name)) as GameObject;
        obj.transform.parent = tt.transform;
        obj.transform.localPosition = new Vector3(0.225f, 0, 0.1f);

        float fi_time = 0;
        while (tt != null)
        {
            if (tt.stateFinish)
            {
                // The effect is destroyed after fi_time modulo 0.417 s. For example, 1.0 s elapsed
                // gives 1.0 - 2 × 0.417 = 0.166 s.
                Destroy(obj, fi_time % 0.417f);
                break;
            }

            fi_time += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// After 3 s, shows the extra-chip amount with a leading "+".
    /// </summary>
    private static IEnumerator AddResultCookieExDelay(TextMeshTrans3 tt, int cookie)
    {
        yield return new WaitForSeconds(3f);

        if (tt == null)
        {
            yield break;
        }

        tt.text = "+" + Helper.ShortNumber(cookie);
    }

    /// <summary>
    /// Builds four fake rows with random chips. A positive chip gets extra chips and a negative one
    /// gets protection. Every row has weights [1, 1], so the sort sees only ties.
    /// </summary>
    public static void TestResult()
    {
        List<Room.Result> result = new List<Room.Result>();

        for (int i = 0; i < 4; ++i)
        {
            Room.Result temp = new Room.Result();
            temp._Chip = UnityEngine.Random.Range(-99000000, 99000000);
            if (temp._Chip > 0)
            {
                temp._ChipEx = 100;
            }
            else if (temp._Chip < 0)
            {
                temp._ChipProtect = 100;
            }
            temp._Seat = i;
            temp._Weight = new List<int>{
                1,
                1,
            };
            temp._Rank = new List<string>();
            result.Add(temp);
        }

        // Three rounds are dealt; in each round the four rank names go to the four rows with no
        // repeats, because each name drawn is removed.
        for (int i = 0; i <= 2; ++i)
        {
            List<string> res = new List<string>{
                "king",
                "queen",
                "vslave",
                "slave",
            };

            for (int j = 0; j < 4; ++j)
            {
                int r = UnityEngine.Random.Range(0, res.Count);
                result[j]._Rank.Add(res[r]);
                res.RemoveAt(r);
            }
        }

        // The board starts with no delay, run from Game's main object.
        Game.getMain().StartCoroutine(Result(result, 0));
    }
}
