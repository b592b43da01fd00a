/*
 * Moves and spins this object as a flying particle once Fly gives it a direction. Fly sets the
 * velocity and a random spin direction. The Flying coroutine, started on enable and stopped on
 * disable, wakes about fps times a second, moves the object by velocity times elapsed time and
 * turns it by a fixed step. Until Fly is called, iDo stays false and nothing moves.
 */
using UnityEngine;
using System.Collections;

public class ParticleFly : MonoBehaviour
{
    private int     fps         = 30;
    private float   flySpeed    = 1.2f;
    private float   randomSpeed = 1.2f; 
    private float   rotateSpeed = 10.0f;
    
    private Vector2 flyDirection;
    private float   dTime;
    private float   oldTime;
    private float   rotateDirection;
    private Vector2 flyOffset;
    private bool    iDo;

    //========================

    public void Fly( Vector2 _flyDirection )
    {
        flyDirection = _flyDirection;
        
        int     dir;

        if( Random.value <= 0.5f )
            dir = -1;
        else
            dir =  1;
        
        rotateDirection = rotateSpeed * dir;
        // Velocity is in units per second: the direction times 1.2, plus a random vector up to 1.2
        // long. For a unit direction this gives a speed from 0 to 2.4.
        flyOffset       = flyDirection * flySpeed + Random.insideUnitCircle * randomSpeed;
        oldTime         = Time.time;
        iDo             = true;
    }

    //========================

    void OnDisable()
    {
        StopCoroutine( "Flying" );
    }
    
    void OnEnable()
    {
        dTime = 1.0f / fps;
        // Time while disabled does not count.
        oldTime = Time.time;
        
        StartCoroutine( "Flying" );
    }

    //========================
    
    IEnumerator Flying()
    {
        while( enabled )
        {
            float time      = Time.time;
            float timeStep  = time + dTime;
            
            if( iDo )
            {
                float   deltaT  = time - oldTime;

                transform.localPosition = transform.localPosition + (Vector3)flyOffset * deltaT;
                
                // Rotation is per step, not per second. At 10 degrees and up to 30 steps a second,
                // that is up to 300 degrees per second, and less when frames run slower.
                transform.Rotate( 0.0f, 0.0f, rotateDirection );
                
                oldTime = time;
            }
            
            // The wait is whatever is left of the 1/30 s step; if the frame has already used it,
            // the next step comes on the next frame.
            float pauseTime = timeStep - Time.time;
            
            if( pauseTime > 0.0f )
                yield return new WaitForSeconds( pauseTime );
            else
                yield return null;
        }
    }
}
