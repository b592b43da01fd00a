/*
 * Switches this object between shown and hidden with a 0.2 s fade every flashTime seconds. Because
 * _currState starts false, the first switch shows it. Stop removes the component.
 */
using UnityEngine;

public class Flashing : MonoBehaviour
{
    public float    flashTime = 0.5f;
    private bool    _currState;
    private float   _nextTime;
    
    //========================

    void Start()
    {
        _currState = false;
        _nextTime = Time.time + flashTime;
    }

    //========================

    void Update()
    {
        // While the renderer is on but off-screen, switching pauses; an overdue switch runs on the
        // next visible frame.
        if( renderer.enabled && ! renderer.isVisible )
            return;
        
        float currTime = Time.time;
        
        if( currTime >= _nextTime )
        {
            _currState = ! _currState;
            
            Sprt.FadeShow( gameObject, _currState, 1.0f, 0.2f, false, false );
            
            _nextTime = currTime + flashTime;
        }
    }

    //========================

    public void Stop()
    {
        Destroy( this );
    }
}
