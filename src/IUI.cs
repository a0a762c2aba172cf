/*
 * Base for popup windows that open and close with a scale animation. Open runs only after the
 * subclass's OnCheckOpen agrees. Close reverses the animation, and a coroutine on the main game
 * object waits for it to end before deactivating or destroying the window. The window needs a
 * UIAnimateScale component on the same object.
 */
using System.Collections;
using UnityEngine;

public abstract class IUI : MonoBehaviour
{
    /// <summary>
    /// When set, this object is shown and hidden instead of the window's own GameObject.
    /// </summary>
    public GameObject _ActiveObject;

    GameObject _DestroyObject;

    bool _IsDestroy;

    // Variable
    bool _IsOpen;
    /// <summary>
    /// Set while a close coroutine is running, so repeated closes start only one.
    /// </summary>
    bool _WaitAnim;

    // Abstract
    public abstract bool OnCheckOpen();
    public abstract void OnOpen();
    public abstract void OnClose();

    // Override path
    protected GameObject destroyObject
    {
        set { _DestroyObject = value; }
    }

    protected bool closeDestroy
    {
        set { _IsDestroy = value; }
    }

    // Procotol
    public void Open()
    {
        if (_IsOpen)
            return;

        // Check open
        if (OnCheckOpen() == true)
        {
            _IsOpen = true;
            Game.EnabledFreezeGround(true);
            if (_ActiveObject == null)
                gameObject.SetActive(true);
            else
                _ActiveObject.SetActive(true);
            // Show window
            UIAnimateScale anim = GetComponent<UIAnimateScale>();
            anim.moveState = UIAnimateScale.MoveState.FORWARD;
            OnOpen();
        }
    }

    public void Close()
    {
        if (_IsOpen == false)
            return;

        // Close window
        _IsOpen = false;
        OnClose();

        // Hide window
        UIAnimateScale anim = GetComponent<UIAnimateScale>();
        // If the animation is already running backward, Close returns here and does not unfreeze
        // the ground.
        if (anim.moveState == UIAnimateScale.MoveState.BACKWARD)
            return;
        anim.moveState = UIAnimateScale.MoveState.BACKWARD;

        if (_WaitAnim == false)
        {
            _WaitAnim = true;
            MonoBehaviour mono = Game.getMain();
            // The coroutine runs on the main game object, so it keeps running after this window is
            // deactivated.
            mono.StartCoroutine(WaittingForClose(anim, this));
        }
        Game.EnabledFreezeGround(false);
    }

    static IEnumerator WaittingForClose(UIAnimateScale anim, IUI ui)
    {
        while (anim.isEndBackward == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // Check whether window want to open again
        if (ui._IsOpen == false)
        {
            if (ui._IsDestroy == true)
            {
                if (ui._DestroyObject != null)
                    Destroy(ui._DestroyObject);
                else
                    Destroy(ui.gameObject);
            }
            else
            {
                if (ui._ActiveObject == null)
                    anim.gameObject.SetActive(false);
                else
                    ui._ActiveObject.SetActive(false);
            }
        }
        // If yes don't do anything
        ui._WaitAnim = false;
    }
}
