/*
 * Fades this object's alpha back and forth between hiAlpha and loAlpha. OnInit makes the first
 * switch due at once. Each OnUpdate past the due time flips the state, starts an animTime fade to
 * the matching alpha through Sprt.AnimateAlpha, and schedules the next switch cycleTime plus up to
 * randomTime later.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoFlashing : Do
{
    public float cycleTime  = 2.0f;
    public float animTime   = 1.0f;
    public float hiAlpha    = 1.0f;
    public float loAlpha    = 0.0f;
    public float randomTime = 0.0f;
    
    private bool  _currState;
    private float _nextTime;

    //========================
    
    protected override void OnParse( Hashtable hash )
    {
        if( hash.Contains( "cycleTime" ) )
            cycleTime = (float) hash[ "cycleTime" ];

        if( hash.Contains( "animTime" ) )
            animTime = (float) hash[ "animTime" ];

        if( hash.Contains( "hiAlpha" ) )
            hiAlpha = (float) hash[ "hiAlpha" ];
        
        if( hash.Contains( "loAlpha" ) )
            loAlpha = (float) hash[ "loAlpha" ];

        if( hash.Contains( "randomTime" ) )
            randomTime = (float) hash[ "randomTime" ];
        
        // Each fade runs animTime and the next starts cycleTime later, so a shorter cycle starts a
        // new fade before the last one ends.
        if( cycleTime < animTime && Stat.isDebug )
            Debug.LogWarning( "cycleTime < animTime for object " + gameObject.name, gameObject );
    }

    //========================
    
    protected override void OnInit()
    {
        _currState  = false;
        // _currState starts false, so the first switch goes to hiAlpha.
        _nextTime   = Time.time;
    }
    
    //========================

    protected override void OnUpdate()
    {
        // While the renderer is on but off-screen no switch happens, and a switch that fell due
        // meanwhile runs on the first visible frame. A disabled renderer does not stop the timer.
        if( renderer.enabled && ! renderer.isVisible )
            return;

        float currTime = Time.time;
        
        if( currTime >= _nextTime )
        {
            _currState = ! _currState;
            
            float alpha;
            
            if( _currState )
                alpha = hiAlpha;
            else
                alpha = loAlpha;

            Sprt.AnimateAlpha( gameObject, alpha, animTime, false, false );

            // With the defaults this is 2 + 0 * [0..1], a switch every 2 s, so one high-low cycle
            // takes 4 s.
            _nextTime = currTime + cycleTime + randomTime * Random.value;
        }
    }
    
    //========================

    protected override void OnKill()
    {
        CallbackAction(); 
    }
}
