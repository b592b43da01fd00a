/*
 * Spins this object around its X axis at a steady angular speed. The DoRotate coroutine is started
 * on enable and stopped on disable. It wakes about fps times a second and turns the object by
 * speed times elapsed time, so the rate does not depend on frame timing.
 */
using UnityEngine;
using System.Collections;

public class RotateX : MonoBehaviour
{
    public  int     fps         = 30;
    public  float   angleRotate = 2.0f;
    private float   _ang;
    private float   _dTime;
    private float   _oldTime;
    private bool    _iDo;
    
    //========================

    void Start()
    {
        // Degrees per step times steps per second: 2 * 30 = 60 degrees per second.
        _ang = angleRotate * fps;
        _oldTime = Time.time;
        // Unity calls OnEnable before Start, and StartCoroutine runs the coroutine's first pass at
        // once. That first pass sees _iDo false and does not turn.
        _iDo = true;
    }

    //========================

    void OnDisable()
    {
        StopCoroutine( "DoRotate" );
    }

    //========================
    
    void OnEnable()
    {
        _dTime = 1.0f / fps;
        // Time while disabled does not count.
        _oldTime = Time.time;
        
        StartCoroutine( "DoRotate" );
    }

    //========================
    
    IEnumerator DoRotate()
    {
        while( true )
        {
            float time      = Time.time;
            float timeStep  = time + _dTime;
                
            if( _iDo )
                transform.Rotate( _ang * ( time - _oldTime ), 0.0f, 0.0f );
                
            _oldTime = time;
            
            // The wait is whatever is left of the 1/fps step; if the frame has already used it,
            // the next step comes on the next frame.
            float pauseTime = timeStep - Time.time;
            
            if( pauseTime > 0.0f )
                yield return new WaitForSeconds( pauseTime );
            else
                yield return null;
        }
    }
}
