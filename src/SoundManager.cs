/*
 * Loads every sound effect and voice clip once in the static constructor and plays them as
 * one-shot AudioSources, while a list of looping background tracks is faded by coroutines started
 * on Game.getMain(). AddBGM picks a track from the active scene, fades the previous one out and
 * the new one in, then reapplies the saved mute and volume settings from PlayerPrefs. FadeBGM
 * moves a normalized 0 to 1 level toward each entry's _FadeTo and writes that level times _Vol to
 * the source. Playing a voice line ducks the current track through DoFadeActive and restores it
 * after the clip's length, except on the login track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Everything is static, and the explicit static constructor runs before the first use of any
/// member, so calling the empty Init is enough to load every clip up front.
/// </summary>
public class SoundManager
{
    // Sound Effects
    private static string[] _SFXStr = new string[] {
        "Card/select", "Card/down1", "Card/down2", "Card/down3", "Card/down4", "Card/down", "Card/show", "Card/new", "Game/bonus", "Game/countdown",
        "Game/exchange_cards", "Game/fanfare", "Game/king", "Game/queen", "Game/people", "Game/vslave", "Game/slave", "Game/revert", "Game/slap1", "Game/slap2",
        "Game/down_time", "Game/result_coin", "Bonus/back", "Bonus/get", "Bonus/spin", "UI/back", "UI/blob", "UI/flip", "UI/warn_hey", "UI/warn_full",
        "UI/warn_skip", "UI/soldier", "UI/play", "UI/guide", "UI/inventory", "UI/shop", "UIDaily/x", "UIDaily/whoosh", "UIDaily/tick1", "UIDaily/tick2", "UIDaily/tick3","UIDaily/prize_normal","UIDaily/prize_jackpot" };

    // Voice types
    private static string[] _VoiceStr = new string[] {
        "welcome", "card3", "card4", "king", "queen", "people", "vslave", "slave", "EventBonus/bonus", "EventBonus/slave_rep_king"
    };
    // Voice types
    private static string[] _VoiceGameStr = new string[] {
        "reward1", "reward2", "reward3", "reward4", "welcome"
    };
    // SoundEffect array
    private static AudioClip[] _SoundSFX = new AudioClip[(int)SFXType.MAX];

    // Sound volume
    private static float _SoundVolume = 0.0f;
    // Voice volume
    private static float _VoiceVolume = 0.0f;

    /// <summary>
    /// Name of the track started by the last AddBGM call, which the next call fades out. It is
    /// empty until then and matches no entry, so the first RemoveBGM does nothing.
    /// </summary>
    private static string _PreviousBGM = string.Empty;
    /// <summary>
    /// Track chosen for the active scene. Track objects are named this value plus "_bgm", and every
    /// lookup matches on that name.
    /// </summary>
    private static string _CurBGM = string.Empty;

    // BGM names
    private static string[] _BGMName = new string[] {
        "login", "lobby", "game", "daily"
    };

    /// <summary>
    /// A character index passed to the voice methods is a position in this list, e.g. 1 selects the
    /// mouse folder. Static field initializers run in textual order, so this array must stay
    /// declared above _SoundVoice, whose size reads its Length.
    /// </summary>
    private static string[] _VoiceCharList = new string[] {
        "alice", "mouse", "queen"
    };

    /// <summary>
    /// Sized for VoiceType.MAX (10) voices per character plus GameVoiceType.MAX (5) shared game
    /// voices, which is 35 slots for 3 characters.
    /// </summary>
    private static SoundVoice[] _SoundVoice = new SoundVoice[(int)VoiceType.MAX * _VoiceCharList.Length + (int)GameVoiceType.MAX];

    /// <summary>
    /// Change in normalized level per second, so a full fade from 0 to 1 takes 1 / 1.25 = 0.8
    /// seconds.
    /// </summary>
    private const float _MusicFadeSpeed = 1.25f;

    /// <summary>
    /// Chooses which volume and mute setting a one-shot clip uses; Voice also ducks the background
    /// track.
    /// </summary>
    public enum SoundType
    {
        SFX,
        Voice
    }

    /// <summary>
    /// Values index both _SFXStr and _SoundSFX, so the order must match the path list exactly, e.g.
    /// GO321 = 9 loads Game/countdown. MAX (43) sizes the clip array and must equal the number of
    /// paths, and NONE makes GetSound return null.
    /// </summary>
    public enum SFXType
    {
        NONE = -1,
        SELECT_CARD,

        DOWNCARD1,
        DOWNCARD2,
        DOWNCARD3,
        DOWNCARD4,
        DOWN_CARD,
        SHOW_CARD,
        NEW_CARD,
        BONUS,

        GO321,
        SWAP_CARD,
        RESULT,

        P_KING,
        P_QUEEN,
        P_PEOPLE,
        P_VSLAVE,
        P_SLAVE,

        REVERT,
        EFFECT_3,
        EFFECT_4,
        DOWN_TIME,
        RESULT_COIN,

        DAILY_DOWN,
        GET_BONUS,
        DAILY_SPIN,

        BUTTON_BACK,
        BUTTON,
        BUTTON_FLIP,
        WARN_HEY,
        WARN_FULL,
        WARN_SKIP,

        SOLDIER,
        PLAY,
        GUIDE,
        INVENTORY,
        SHOP,

        X,
        WHOOSH,
        TICK1,
        TICK2,
        TICK3,
        PRIZE_NORMAL,
        PRIZE_JACKPOT,
        MAX
    }

    /// <summary>
    /// Values index _VoiceStr and give the offset inside one character's block of voice slots; MAX
    /// (10) is the block size.
    /// </summary>
    public enum VoiceType
    {
        NONE = -1,
        WELCOME,
        CARD3,
        CARD4,
        KING,
        QUEEN,
        PEOPLE,
        VSLAVE,
        SLAVE,
        BONUS,
        SLAVE_REP_KING,

        MAX
    }

    /// <summary>
    /// Values index _VoiceGameStr and the shared slots that follow all character blocks, so these
    /// clips take no character.
    /// </summary>
    public enum GameVoiceType
    {
        NONE = -1,
        REWARD1,
        REWARD2,
        REWARD3,
        REWARD4,
        WELCOME,
        MAX
    }

    /// <summary>
    /// Holds the variants of one voice line, and clip picks one at random on each read, so repeated
    /// calls can return different clips.
    /// </summary>
    public class SoundVoice
    {
        public AudioClip[] _AllClip;

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so any index from 0 to Length
        /// - 1 can be chosen.
        /// </summary>
        public AudioClip clip { get { return _AllClip[Random.Range(0, _AllClip.Length)]; } }
    }

    // BGM data
    public class BGMData
    {
        /// <summary>
        /// The looping source; FadeBGM stops once it has been destroyed.
        /// </summary>
        public AudioSource _Obj;
        /// <summary>
        /// Full volume for this track, taken from the BGM volume setting; while fading, the
        /// source's volume is the fade level times this.
        /// </summary>
        public float _Vol;
        /// <summary>
        /// Target level from 0 to 1, read by FadeBGM on every frame, so changing it retargets a
        /// fade that is already running.
        /// </summary>
        public float _FadeTo;
        public float _FadeSpeed;
        /// <summary>
        /// True while a FadeBGM coroutine runs for this entry; DoFade checks it so only one
        /// coroutine moves the volume at a time.
        /// </summary>
        public bool _IsFade;
    }

    // BGM list
    private static List<BGMData> _BGMData = new List<BGMData>();

    /// <summary>
    /// Loads all SFX from Sound/SFX and builds the voice table: the character blocks of
    /// VoiceType.MAX slots come first, then the shared game voices.
    /// </summary>
    static SoundManager()
    {
        for (int i = 0; i < (int)SFXType.MAX; ++i)
        {
            _SoundSFX[i] = Resources.Load("Sound/SFX/" + _SFXStr[i]) as AudioClip;
        }

        for (int i = 0; i < _VoiceCharList.Length; ++i)
        {
            // First slot of character i's block, e.g. i = 2 gives 20, so that character's KING
            // line lands in slot 23.
            int base_count = i * (int)VoiceType.MAX;
            for (int j = 0; j < (int)VoiceType.MAX; ++j)
            {
                int slot = base_count + j;
                _SoundVoice[slot] = new SoundVoice();
                AudioClip sound = Resources.Load("Sound/Voice/" + _VoiceCharList[i] + "/" + _VoiceStr[j]) as AudioClip;
                // No single clip exists at that path, so it is treated as a folder and every clip
                // inside becomes a random variant.
                if (sound == null)
                {
                    Object[] res = Resources.LoadAll("Sound/Voice/" + _VoiceCharList[i] + "/" + _VoiceStr[j] + "/");
                    _SoundVoice[slot]._AllClip = new AudioClip[res.Length];
                    for (int k = 0; k < res.Length; ++k)
                    {
                        // The cast requires every asset in that folder to be an AudioClip.
                        _SoundVoice[slot]._AllClip[k] = (AudioClip)res[k];
                    }
                }
                else
                {
                    _SoundVoice[slot]._AllClip = new AudioClip[] { sound };
                }
            }
        }

        // Shared game voices start right after the last character block: 10 * 3 = 30.
        int game_base = (int)VoiceType.MAX * _VoiceCharList.Length;
        for (int i = 0; i < (int)GameVoiceType.MAX; ++i)
        {
            _SoundVoice[game_base + i] = new SoundVoice();
            // Always a single clip, so these voices never vary.
            _SoundVoice[game_base + i]._AllClip = new AudioClip[] { Resources.Load("Sound/Voice/game/" + _VoiceGameStr[i]) as AudioClip };        
        }
    }

    /// <summary>
    /// Init, mainly for creating sound manager.
    /// </summary>
    public static void Init()
    {
    }

    public static AudioClip GetSound(SFXType sound_type)
    {
        // NONE is -1 and must not reach the array index.
        if (sound_type == SFXType.NONE)
            return null;
        return _SoundSFX[(int)sound_type];
    }

    public static AudioClip GetSound(VoiceType sound_type, int character)
    {
        if (sound_type == VoiceType.NONE)
            return null;
        // Slot is character * 10 + type, e.g. character 1 with QUEEN (4) reads slot 14; a
        // different variant may be returned on each call.
        return _SoundVoice[character * (int)VoiceType.MAX + (int)sound_type].clip;
    }

    public static AudioClip GetGameVoice(GameVoiceType sound_type)
    {
        if (sound_type == GameVoiceType.NONE)
            return null;
        // Offset 30 plus the type, e.g. REWARD2 (1) reads slot 31.
        return _SoundVoice[(int)VoiceType.MAX*_VoiceCharList.Length + (int)sound_type].clip;
    }

    /// <summary>
    /// The typed overloads only resolve a clip and forward to the full overload; a time of -1 means
    /// the object lives as long as its clip, and overloads without destroy_on_load pass false, so
    /// the object survives scene loads.
    /// </summary>
    public static AudioSource PlayAudioClip(SFXType sound_type, Vector3 position, float volume, bool destroy_on_load)
    {
        return PlayAudioClip(GetSound(sound_type), position, volume, -1.0f, destroy_on_load, SoundType.SFX);
    }

    public static AudioSource PlayAudioClip(VoiceType sound_type, int character, Vector3 position, float volume, bool destroy_on_load)
    {
        return PlayAudioClip(GetSound(sound_type, character), position, volume, -1.0f, destroy_on_load, SoundType.Voice);
    }

    public static AudioSource PlayAudioClip(GameVoiceType sound_type, Vector3 position, float volume, bool destroy_on_load)
    {
        return PlayAudioClip(GetGameVoice(sound_type), position, volume, -1.0f, destroy_on_load, SoundType.Voice);
    }

    public static AudioSource PlayAudioClip(SFXType sound_type, Vector3 position, float volume = 1f)
    {
        return PlayAudioClip(GetSound(sound_type), position, volume, -1.0f, false, SoundType.SFX);
    }

    public static AudioSource PlayAudioClip(VoiceType sound_type, int character, Vector3 position, float volume)
    {
        return PlayAudioClip(GetSound(sound_type, character), position, volume, -1.0f, false, SoundType.Voice);
    }

    public static AudioSource PlayAudioClip(GameVoiceType sound_type, Vector3 position, float volume)
    {
        return PlayAudioClip(GetGameVoice(sound_type), position, volume, -1.0f, false, SoundType.Voice);
    }

    public static AudioSource PlayAudioClip(SFXType sound_type, Vector3 position, float volume, float time)
    {
        return PlayAudioClip(GetSound(sound_type), position, volume, time, false, SoundType.SFX);
    }

    public static AudioSource PlayAudioClip(VoiceType sound_type, int character, Vector3 position, float volume, float time)
    {
        return PlayAudioClip(GetSound(sound_type, character), position, volume, time, false, SoundType.Voice);
    }

    public static AudioSource PlayAudioClip(GameVoiceType sound_type, Vector3 position, float volume, float time)
    {
        return PlayAudioClip(GetGameVoice(sound_type), position, volume, time, false, SoundType.Voice);
    }

    public static AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume, SoundType sound_type)
    {
        return PlayAudioClip(clip, position, volume, -1.0f, false, sound_type);
    }

    /// <summary>
    /// Plays clip once on a new GameObject at position and returns its AudioSource, or null when
    /// the clip is missing or its category is muted. The final volume is the category volume times
    /// volume, e.g. sound volume 0.8 and volume 0.5 give 0.4.
    /// </summary>
    public static AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume, float time, bool destroy_on_load, SoundType sound_type)
    {
        if (clip == null)
            return null;

        float vol = 0f;
        if (sound_type == SoundType.SFX)
        {
            // Muted playback returns before any object is created, so callers must handle null.
            if (GetMuteSound())
                return null;
            vol = _SoundVolume;
        }
        else if (sound_type == SoundType.Voice)
        {
            if (GetMuteVoice())
                return null;
            vol = _VoiceVolume;
            // Lowers the current track to 0.25 of its level at speed 2 and schedules its return
            // after the clip's length, e.g. a 3 second line brings the music down from 1 within
            // 0.375 seconds and starts restoring it after 3 seconds.
            DoFadeActive(0.25f, clip.length, 2f);
        }

        GameObject go = new GameObject("One shot audio");
        go.transform.position = position;

        // Only when destroy_on_load is false is the object marked DontDestroyOnLoad; otherwise
        // Unity removes it, and cuts the sound, when a new scene loads.
        if (destroy_on_load == false)
        {
            Object.DontDestroyOnLoad(go);
        }

        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = vol * volume;
        source.Play();

        float destroy_time = clip.length;
        // -1 marks no explicit time; any other value sets when the object is destroyed, so a time
        // shorter than the clip cuts the sound off.
        if (time != -1.0f)
            destroy_time = time;

        Object.Destroy(go, destroy_time);
        return source;
    }

    /// <summary>
    /// Starts or revives the track for name. An existing entry is faded back to full and null is
    /// returned; otherwise a looping source is created silent, faded in, and its new entry
    /// returned.
    /// </summary>
    static BGMData NewBGM(string name)
    {
        BGMData data = GetBGMByName(name);
        if (data != null)
        {
            DoFade(data, 1f, _MusicFadeSpeed);

            return null;
        }

        GameObject obj = new GameObject();
        obj.name = name + "_bgm";
        // Kept across scene loads, so a track goes away only through TryRemoveBGM.
        Object.DontDestroyOnLoad(obj);

        AudioSource audio = obj.AddComponent<AudioSource>();
        audio.clip = Game.Instance.loader.Load<AudioClip>(Game.Instance.UsingTheme, "bgm_" + name);
        // Placed at the camera; PrepareBGM moves every track again on later AddBGM calls.
        obj.transform.position = Camera.main.transform.position;
        audio.loop = true;
        // Starts at 0 so the fade in begins from silence.
        audio.volume = 0.0f;
        audio.playOnAwake = false;
        audio.Play();

        BGMData new_data = new BGMData();
        new_data._Obj = audio;
        // _Vol is 0 at this point, so FadeBGM starts its level at 0; UpdateBGMAndSound at the end
        // of AddBGM then sets _Vol to the saved BGM volume, which the running fade uses from its
        // next frame.
        new_data._Vol = audio.volume;
        _BGMData.Add(new_data);

        DoFade(new_data, 1f, _MusicFadeSpeed);
        return new_data;
    }

    /// <summary>
    /// force_remove destroys the track at once; otherwise it fades to 0 and FadeBGM destroys it
    /// when the fade ends, unless it has become the current track again.
    /// </summary>
    static void RemoveBGM(string name, bool force_remove)
    {
        BGMData data = GetBGMByName(name);
        if (data == null)
            return;

        if (force_remove)
        {
            TryRemoveBGM(data);
        }
        else
        {
            DoFade(data, 0f, _MusicFadeSpeed);
        }
    }

    /// <summary>
    /// Sets the target and speed, and starts a FadeBGM coroutine only if none is running; a running
    /// one reads the new values on its next frame, so calls can retarget a fade midway.
    /// </summary>
    static void DoFade(BGMData data, float fade_to, float fade_speed)
    {
        data._FadeTo = fade_to;
        data._FadeSpeed = fade_speed;

        if (data._IsFade == false)
        {
            Game.getMain().StartCoroutine(FadeBGM(data));
        }
    }

    /// <summary>
    /// Fades the current track to fade_to and, when time is positive, brings it back to 1 after
    /// time seconds. The login track is never changed here.
    /// </summary>
    public static void DoFadeActive(float fade_to, float time, float fade_speed = 1.0f)
    {
        if (_CurBGM.Equals(_BGMName[0]))
            return;

        List<BGMData> bgm = GetBGM();
        for (int i = 0; i < bgm.Count; ++i)
        {
            if (bgm[i]._Obj.name.Equals(_CurBGM + "_bgm"))
            {
                DoFade(bgm[i], fade_to, fade_speed);
            }
        }

        // FadeBack calls this again with time 0, so the restore does not schedule yet another
        // restore.
        if (time > 0f)
        {
            Game.getMain().StartCoroutine(FadeBack(time, fade_speed));
        }
    }

    /// <summary>
    /// Waits t seconds, then restores the current track to full. _CurBGM is read only then, so if
    /// the scene's track changed meanwhile, the new track is the one targeted.
    /// </summary>
    static IEnumerator FadeBack(float t, float fade_speed)
    {
        yield return new WaitForSeconds(t);
        DoFadeActive(1f, 0f, fade_speed);
    }

    /// <summary>
    /// Moves the level toward _FadeTo by speed per second each frame and stops on reaching it. For
    /// example, from level 1 to target 0 at speed 1.25 with 0.02 second frames, each step is 0.025
    /// and the fade ends after 40 frames.
    /// </summary>
    static IEnumerator FadeBGM(BGMData data)
    {
        data._IsFade = true;

        // The starting value is the normalized level, the raw volume over _Vol (0 when _Vol is 0).
        float cur = data._Vol > 0f ? data._Obj.volume / data._Vol : 0f;
        while (data._Obj != null)
        {
            // Read on every pass so DoFade can change speed and target while the loop runs.
            float speed = data._FadeSpeed;
            float fade_to = data._FadeTo;

            if (cur > fade_to)
            {
                cur -= Time.deltaTime * speed;
                // Clamping lands the level exactly on the target, so the equality test that ends
                // the loop is met.
                if (cur < fade_to)
                    cur = fade_to;

                data._Obj.volume = cur * data._Vol;
                if (cur == fade_to)
                {
                    break;
                }
            }
            else if (cur < fade_to)
            {
                cur += Time.deltaTime * speed;
                if (cur > fade_to)
                    cur = fade_to;

                data._Obj.volume = cur * data._Vol;
                if (cur == fade_to)
                {
                    break;
                }
            }
            else
            {
                // Already at the target, so there is nothing to move.
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        if (data._Obj != null)
        {
            // A track that faded to silence and is no longer the current one is destroyed; the
            // current track is kept even at volume 0.
            if (data._Obj.volume == 0f && !data._Obj.name.Equals(_CurBGM + "_bgm"))
            {
                TryRemoveBGM(data);
            }
        }

        // Cleared last, so a later DoFade starts a new coroutine.
        data._IsFade = false;
    }

    /// <summary>
    /// Destroys the track's object at once and drops its entry; it returns without change when the
    /// entry or its source is null or destroyed.
    /// </summary>
    static void TryRemoveBGM(BGMData data)
    {
        if (data == null || data._Obj == null)
            return;

        Object.DestroyImmediate(data._Obj.gameObject);
        _BGMData.Remove(data);
    }

    static bool CheckBGM(string name)
    {
        return GetBGMByName(name) != null;
    }

    /// <summary>
    /// Returns the shared list itself, not a copy.
    /// </summary>
    static List<BGMData> GetBGM()
    {
        return _BGMData;
    }

    /// <summary>
    /// Linear search by object name, which NewBGM sets to name plus "_bgm"; returns null when
    /// nothing matches.
    /// </summary>
    static BGMData GetBGMByName(string name)
    {
        for (int i = 0; i < _BGMData.Count; ++i)
        {
            if (_BGMData[i]._Obj.name == name + "_bgm")
            {
                return _BGMData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Moves every track to the main camera's current position.
    /// </summary>
    static void PrepareBGM()
    {
        List<BGMData> bgm_data = GetBGM();
        if (bgm_data.Count <= 0)
            return;

        for (int i = 0; i < bgm_data.Count; ++i)
        {
            bgm_data[i]._Obj.transform.position = Camera.main.transform.position;
        }
    }

    /// <summary>
    /// Switches the music to the active scene's track: it sets _CurBGM, fades out the previous
    /// track, starts or revives the new one, then reapplies the saved settings. Scenes not listed
    /// below return before anything changes.
    /// </summary>
    public static void AddBGM(bool force_remove = false)
    {
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        switch (scene)
        {
            case "Login":
                _CurBGM = _BGMName[0];
                break;

            case "Lobby":
                UILobby lobby = Camera.main.GetComponent<UILobby>();

                // Any other lobby state keeps the previous _CurBGM, so the music stays as it is.
                if(lobby.currentSceneState == UILobby.SceneState.NONE)
                {
                    _CurBGM = _BGMName[1];
                }
                else if(lobby.currentSceneState == UILobby.SceneState.DAILY)
                {
                    _CurBGM = _BGMName[3];
                }

                break;


            case "Play":
                _CurBGM = _BGMName[2];
                break;

            default:
                return;
        }

        PrepareBGM();

        // When the previous and new names match, RemoveBGM sets the target to 0 and NewBGM sets it
        // straight back to 1, so the track keeps playing; with force_remove the track is destroyed
        // and then recreated.
        RemoveBGM(_PreviousBGM, force_remove);
        NewBGM(_CurBGM);

        _PreviousBGM = _CurBGM;
        // Applies the saved settings to every entry now in the list, including the one just added.
        UpdateBGMAndSound();
    }


    /// <summary>
    /// Reads every saved mute flag and volume, falling back to the getters' defaults, and passes
    /// them through the setters, which update the live state and write the values back. This is
    /// where _SoundVolume and _VoiceVolume get their saved values.
    /// </summary>
    static void UpdateBGMAndSound()
    {
        bool mute_bgm = GetMuteBGM();
        bool mute_sound = GetMuteSound();
        bool mute_voice = GetMuteVoice();
        bool mute_master = GetMuteMaster();

        float volume_bgm = GetVolumeBGM();
        float volume_sound = GetVolumeSound();
        float volume_voice = GetVolumeVoice();
        float volume_master = GetVolumeMaster();

        MuteBGM(mute_bgm);
        MuteSound(mute_sound);
        MuteVoice(mute_voice);
        MuteMaster(mute_master);

        VolumeBGM(volume_bgm);
        VolumeSound(volume_sound);
        VolumeVoice(volume_voice);
        VolumeMaster(volume_master);
    }

    /// <summary>
    /// Mutes or unmutes every track; with no tracks it returns before saving the flag.
    /// </summary>
    public static void MuteBGM(bool mute)
    {
        List<BGMData> bgm_data = GetBGM();
        if (bgm_data.Count <= 0)
            return;

        for (int i = 0; i < bgm_data.Count; ++i)
        {
            bgm_data[i]._Obj.mute = mute;
        }

        PlayerPrefs.SetInt("mute_bgm", mute ? 1 : 0);
    }

    /// <summary>
    /// Only stored; PlayAudioClip reads it back through GetMuteSound on each call.
    /// </summary>
    public static void MuteSound(bool mute)
    {
        PlayerPrefs.SetInt("mute_sound", mute ? 1 : 0);
    }

    public static void MuteVoice(bool mute)
    {
        PlayerPrefs.SetInt("mute_voice", mute ? 1 : 0);
    }

    public static void MuteMaster(bool mute)
    {
        PlayerPrefs.SetInt("mute_master", mute ? 1 : 0);
    }

    public static void VolumeMaster(float volume)
    {
        PlayerPrefs.SetFloat("master_volume", volume);
    }

    /// <summary>
    /// Sets _Vol on every track and writes the raw volume straight to sources that are not fading;
    /// a fading track picks up the new _Vol on its next frame. With no tracks the value is not
    /// saved.
    /// </summary>
    public static void VolumeBGM(float volume)
    {
        List<BGMData> bgm_data = GetBGM();
        if (bgm_data.Count <= 0)
            return;

        for (int i = 0; i < bgm_data.Count; ++i)
        {
            if (bgm_data[i]._IsFade == false)
                bgm_data[i]._Obj.volume = volume;
            bgm_data[i]._Vol = volume;
        }

        PlayerPrefs.SetFloat("bgm_volume", volume);
    }

    /// <summary>
    /// Used by every later SFX playback.
    /// </summary>
    public static void VolumeSound(float volume)
    {
        _SoundVolume = volume;
        PlayerPrefs.SetFloat("sound_volume", volume);
    }

    public static void VolumeVoice(float volume)
    {
        _VoiceVolume = volume;
        PlayerPrefs.SetFloat("voice_volume", volume);
    }

    /// <summary>
    /// Flags are stored as 1 or 0, and a missing key reads as not muted.
    /// </summary>
    public static bool GetMuteMaster()
    {
        return PlayerPrefs.GetInt("mute_master", 0) == 1 ? true : false;
    }

    public static bool GetMuteBGM()
    {
        return PlayerPrefs.GetInt("mute_bgm", 0) == 1 ? true : false;
    }

    public static bool GetMuteSound()
    {
        return PlayerPrefs.GetInt("mute_sound", 0) == 1 ? true : false;
    }

    public static bool GetMuteVoice()
    {
        return PlayerPrefs.GetInt("mute_voice", 0) == 1 ? true : false;
    }

    public static float GetVolumeMaster()
    {
        return PlayerPrefs.GetFloat("master_volume", 1.0f);
    }

    /// <summary>
    /// Defaults used when nothing has been saved: BGM 0.4, sound 0.8, voice and master 1.
    /// </summary>
    public static float GetVolumeBGM()
    {
        return PlayerPrefs.GetFloat("bgm_volume", 0.4f);
    }

    public static float GetVolumeSound()
    {
        return PlayerPrefs.GetFloat("sound_volume", 0.8f);
    }

    public static float GetVolumeVoice()
    {
        return PlayerPrefs.GetFloat("voice_volume", 1.0f);
    }
}
