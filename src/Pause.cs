/*
 * Handles the application lifecycle. Awake asks Sys whether another copy is running; if so it
 * brings the window found for this process to the foreground and quits. Awake then sets a window
 * hook, which OnApplicationQuit removes. On pause the cursor is shown and this object's audio is
 * muted with its volume remembered. On resume FadeIn brings that volume back over two seconds, and
 * the cursor is hidden again when customCursor is set outside the editor.
 */
using System.Collections;
using ObteRia;
using UnityEngine;

public class Pause : MonoBehaviour
{
    public bool customCursor;

    #region PRIVATE_MEMBER_VARIABLES

    private bool imStopMusic;
    private bool inFade;
    private float oldVol;

    #endregion

    #region UNITY_MONOBEHAVIOR_METHODS

    public void Awake()
    {
        // 检查自身是否已在运行，若在运行(isDouble==true)，不让继续启动
        bool isDouble = Sys.CheckDouble();
        WinAPI.app_hWnd = WinAPI.GetWindowByProcessID(Sys.actualProcess.Id);
        if (isDouble)
        {
            Application.runInBackground = true;
            WinAPI.SetForeground(WinAPI.app_hWnd);
            Application.Quit();
        }
        WinAPI.SetWindowHook(WinAPI.app_hWnd);
    }

    public void OnApplicationQuit()
    {
        WinAPI.UnsetWindowHook();
    }

    public void OnApplicationPause(bool state)
    {
        if (state)
        {
            Debug.Log("Application paused on");
            if (Screen.showCursor == false)
                Screen.showCursor = true;

            // Only a source that is playing and audible is muted, and imStopMusic records that
            // this component muted it, so resuming never raises a volume that something else set
            // to zero.
            if (gameObject.audio != null && gameObject.audio.isPlaying &&
                gameObject.audio.volume != 0.0f)
            {
                oldVol = gameObject.audio.volume;
                gameObject.audio.volume = 0.0f;
                imStopMusic = true;
            }
        }
        else
        {
            Debug.Log("Application paused off");
            if (imStopMusic == true)
            {
                imStopMusic = false;
                if (gameObject.audio != null)
                {
                    StartCoroutine(FadeIn(gameObject.audio, oldVol, 2.0f));
                }
            }
            if (customCursor && Application.isEditor == false)
            {
                Screen.showCursor = false;
            }
        }
    }

    public IEnumerator FadeIn(AudioSource asr, float vol, float fadeInTime)
    {
        // A second call made while a fade is running does nothing.
        if (inFade == false)
        {
            inFade = true;
            asr.volume = 0.0f;
            float fadeLength = vol;

            float tm = Time.time;
            // 结束时间：当前时间 + 淡入时间
            float fadeTime = tm + fadeInTime;
            float oldTm = tm;

            while (tm < fadeTime)
            {
                // The first step has dTm 0. Example: vol 0.8 over 2 s with 0.02 s frames adds
                // 0.008 per frame, and the final assignment corrects any rounding.
                float dTm = tm - oldTm;
                oldTm = tm;
                if (asr == null)
                    yield break;
                // 在此之中 vol += fadeLength * 时间增量/一段淡化的长度
                asr.volume += (fadeLength * dTm) / fadeInTime;
                yield return null;
                tm = Time.time;
            }
            asr.volume = vol;
            inFade = false;
        }
    }

    public void Start()
    {
    }
    #endregion
}
