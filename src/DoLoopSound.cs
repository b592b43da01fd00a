/*
 * Plays one named sound on this object when initialized, looped by default. For a one-shot sound,
 * a WaitPlaySound coroutine is started that calls Kill. OnKill stops that coroutine, stops the
 * object's sound and runs the callback.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoLoopSound : Do
{
    public string       soundName    = string.Empty;
    public bool         loop         = true;
    public float        volume       = 999.0f;
    
    //========================

    protected override void OnParse( Hashtable hash )
    {    
        if( hash.Contains( "soundName" ) ) soundName = (string) hash[ "soundName" ];
                                                     
        if( hash.Contains( "loop" ) ) loop = (bool) hash[ "loop" ];
        
        if( hash.Contains( "volume" ) ) volume = (float)hash[ "volume" ];
    }

    //========================
    
    protected override void OnInit()
    {
        // With an empty name nothing plays and no coroutine starts, so a non-looping instance
        // never calls Kill on its own.
        if( !string.IsNullOrEmpty( soundName ) )
        {
            SoundMgr.PlaySound( gameObject, soundName, loop, true, volume );
            
            if( !loop )
				StartCoroutine( "WaitPlaySound" );
        }
    }

    //========================
    
    IEnumerator WaitPlaySound()
    {
		AudioSource snd = gameObject.audio;
		
        while( snd != null )
			yield return null;
 
		Kill();
    }
    
    //========================

    protected override void OnKill()
    {
		// The coroutine is only started for one-shot sounds, so it is only stopped in that case.
		if( !loop )
			StopCoroutine( "WaitPlaySound" );

		// The sound is stopped whether it loops or not.
		SoundMgr.StopSound( gameObject );

        CallbackAction();
    }
}
