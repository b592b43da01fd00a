/*
 * Measures frames per second over intervals of updateInterval real seconds, unaffected by
 * Time.timeScale. GetFPS returns the value of the most recently started instance, or 0 if none has
 * started.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    #region PRIVATE_MEMBER_VARIABLES

    public float fps;
    private float _lastInterval;
    private static FPS _lastInstance;
    
    // 检查与更新之间的间隔
    public float updateInterval = 0.5f;
    private float _timeCheck;
    private int _frames;
    private float _timeNow;

    #endregion

    #region UNITY_MONOBEHAVIOR_METHODS

    private void Start()
    {
        _lastInstance = this;
        _lastInterval = Time.realtimeSinceStartup;
        _frames = 0;
    }

    public static float GetFPS()
    {
        if (null != _lastInstance) return _lastInstance.fps;
        return 0.0f;
    }

    private void Update()
    {
        ++_frames;
        _timeNow = Time.realtimeSinceStartup;
        if (_timeNow > _timeCheck)
        {
            // Example: 30 frames over 0.5 s gives 60.
            fps = _frames / (_timeNow - _lastInterval);
            _frames = 0;
            _lastInterval = _timeNow;
            _timeCheck = _lastInterval + updateInterval;
        }
    }

    #endregion
}
