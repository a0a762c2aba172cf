/*
 * Shows a rotation-direction arrow. Awake takes the direction from the object's name, "+" for
 * RIGHT and "-" for LEFT, and loads default sprites when none are assigned. DoGameRotate shows and
 * animates the arrow whose direction equals the given rotation, 1 or -1, and hides the other.
 * After 4 seconds the arrow's sprite returns to idle.
 */
using UnityEngine;

using System.Collections;

public class Rotate : MonoBehaviour
{
    public enum ARROW_TYPE
    {
        NONE = 0,
        RIGHT = 1,
        LEFT = -1
    }

    /// <summary>
    /// Static, so it is shared by all arrows: the first matching rotation plays no sound, and every
    /// later one plays REVERT.
    /// </summary>
    private static bool SoundRevertReady = false;
    private ARROW_TYPE _ArrowType;

    [SerializeField]
    Sprite _ArrowMove;
    [SerializeField]
    Sprite _ArrowIdle;

    protected void Awake()
    {
        string n = transform.name;
        if (n.Equals("+"))
            _ArrowType = ARROW_TYPE.RIGHT;
        else if (n.Equals("-"))
            _ArrowType = ARROW_TYPE.LEFT;

        // 預設讀取
        if (_ArrowMove == null)
            _ArrowMove = Resources.Load<Sprite>("Play/Rotate/rotate_" + (_ArrowType == ARROW_TYPE.RIGHT ? "r" : "l") + "m");
        if (_ArrowIdle == null)
            _ArrowIdle = Resources.Load<Sprite>("Play/Rotate/rotate_" + (_ArrowType == ARROW_TYPE.RIGHT ? "r" : "l"));
    }

    public void DoGameRotate(int rotation)
    {
        if ((int)_ArrowType == rotation)
        {
            if (SoundRevertReady)
                SoundManager.PlayAudioClip(SoundManager.SFXType.REVERT, Camera.main.transform.position, 1);
            SoundRevertReady = true;

            // 自已箭頭動畫播放
            transform.GetComponent<Renderer>().enabled = true;

            GetComponent<SpriteRenderer>().sprite = _ArrowMove;
            Animator anim = transform.GetComponent<Animator>();
            anim.Play("play_rotate", -1, 0);

            StartCoroutine(DoChangeSprite());
        }
        else
        {
            // 他人隱藏掉
            transform.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// The arrow stays visible; only its sprite changes back after the wait.
    /// </summary>
    IEnumerator DoChangeSprite()
    {
        yield return new WaitForSeconds(4);

        GetComponent<SpriteRenderer>().sprite = _ArrowIdle;
    }
}
