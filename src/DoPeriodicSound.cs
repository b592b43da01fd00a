/*
 * Plays a named sound on this object at intervals. OnInit makes the first play due at once. Each
 * OnUpdate past the due time plays the sound and sets the next time cycleTime plus a random share
 * of randomTime ahead. OnKill only runs the callback.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoPeriodicSound : Do
{
    public float cycleTime  = 2.0f;
    public float randomTime = 0.0f;
    public string soundName   = string.Empty;
    
    private float  _nextTime;
    
    //========================
    
    protected override void OnParse( Hashtable hash )
    {
        if( hash.Contains( "cycleTime" ) )
            cycleTime = (float) hash[ "cycleTime" ];
        
        if( hash.Contains( "soundName" ) )
            soundName = (string) hash[ "soundName" ];

        if( hash.Contains( "randomTime" ) )
            randomTime = (float) hash[ "randomTime" ];
    }

    //========================
    
    protected override void OnInit()
    {
        _nextTime   = Time.time;
    }
    
    //========================

    protected override void OnUpdate()
    {
        float currTime = Time.time;
        
        if( currTime >= _nextTime )
        {
            // An empty name keeps the timer running but plays nothing.
            if( !string.IsNullOrEmpty( soundName ) )
            {
                SoundMgr.PlaySound( gameObject, soundName, false, false, 999.0f );
            }
            
            // The defaults give a play every 2 s. With randomTime set to 1, each gap would be 2 to
            // 3 s.
            _nextTime = currTime + cycleTime + randomTime * Random.value;
        }
    }
    
    //========================

    protected override void OnKill()
    {
        CallbackAction();
    }
}
