/*
 * Plays a named clip from Resources/Animations on its GameObject, waits for it to end, then fires
 * the window callback and removes itself. OnParse takes the clip name from the "animation" key,
 * OnInit loads and starts the clip, and WaitAnimate polls it each frame until it stops.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class DoAnimation : Do
{
    //------------------
    public string nameAnimation;
    private AnimationClip animationClip;
    //====================================================================
    protected override void OnParse(System.Collections.Hashtable hash)
    {
        if (hash.Contains("animation"))
        {
            nameAnimation = (string)hash["animation"];
        }

    }
    //====================================================================
    protected override void OnInit()
    {
        // With no name, or a clip that fails to load, no coroutine starts, so neither the callback
        // nor Kill ever runs for this action.
        if (!string.IsNullOrEmpty(nameAnimation))
        {
            //подгружаем и
            animationClip = Resources.Load("Animations/" + nameAnimation) as AnimationClip;

            if (animationClip != null)
            {
                //-----------------------------------------
                //-----------анимация поиграла-------------
                //-----------------------------------------
                gameObject.Plug<Animation>();
                // Turned off so only the explicit Play below starts the clip, which is registered
                // under the same name that WaitAnimate polls.
                gameObject.animation.playAutomatically=false;
                gameObject.animation.AddClip(animationClip, nameAnimation);
                gameObject.animation.Play(nameAnimation);
                //-----------------------------------------
                StartCoroutine("WaitAnimate");
            }
            else
            {
                if (Stat.isDebug) Debug.LogError("AnimationClip " + nameAnimation + " not found!");
            }
        }
    }
    //=====================================================================
    IEnumerator WaitAnimate()
    {
        while (gameObject.animation.IsPlaying(nameAnimation))
        {
            yield return null;
        }
        // The callback fires only when the clip finishes by itself; an outside Kill goes through
        // OnKill, which stops the clip without calling it.
        CallbackAction();
        Kill();
    }
    //=====================================================================
    protected override void OnKill()
    {
        StopCoroutine("WaitAnimate");
        gameObject.animation.Stop(nameAnimation);
    }
    //=====================================================================
    //=====================================================================
    //=====================================================================
    //=====================================================================
}
