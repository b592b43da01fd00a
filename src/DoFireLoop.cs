/*
 * Keeps a looping fire particle effect and a fire sound running on this object from OnInit until
 * OnKill. OnParse reads optional size, emission, scale and position values. OnInit loads the fixed
 * prefab, applies those values to the instance's legacy particle emitter and transform, then
 * starts emission and a looping sound tied to the instance. OnKill stops both and hands the
 * instance to WaitAndDestroy. Nothing changes between those two calls.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoFireLoop : Do
{
    public float scaleX = 2.0f;
    public float scaleY = 2.0f;
    public float minSize = 30.0f;
    public float maxSize = 40.0f;
    public float minEmission = 20.0f;
    public float maxEmission = 25.0f;
    public Vector3 pos = Vector3.zero;

    GameObject     _particles;

    //========================

    protected override void OnParse( System.Collections.Hashtable hash )
    {
        // The emitter picks each particle's size between minSize and maxSize, and its emission
        // rate per second between minEmission and maxEmission.
        if( hash.Contains( "minSize" ) )
            minSize = (float) hash[ "minSize" ];

        if( hash.Contains( "maxSize" ) )
            maxSize = (float) hash[ "maxSize" ];
        
        if( hash.Contains( "minEmission" ) )
            minEmission = (float) hash[ "minEmission" ];

        if( hash.Contains( "maxEmission" ) )
            maxEmission = (float) hash[ "maxEmission" ];
        
        if( hash.Contains( "scaleX" ) )
            scaleX = (float) hash[ "scaleX" ];

        if( hash.Contains( "scaleY" ) )
            scaleY = (float) hash[ "scaleY" ];

        if( hash.Contains( "position" ) )
            pos = (Vector3) hash[ "position" ];
    }

    //========================

    protected override void OnInit()
    {
        GameObject prefab = Resources.Load( "Particles/AnimFire3" ) as GameObject;
            
        if( prefab == null )
        {
            if( Stat.isDebug )
                Debug.LogError( "Not found prefab" );
            
            // _particles stays null here, which OnKill checks for.
            return; 
        }
        
        _particles = Instantiate( prefab ) as GameObject;
        
        _particles.transform.parent = gameObject.transform;
        _particles.transform.localPosition = pos;

        _particles.particleEmitter.minSize = minSize;
        _particles.particleEmitter.maxSize = maxSize;
        _particles.particleEmitter.minEmission = minEmission;
        _particles.particleEmitter.maxEmission = maxEmission;
        // Scale is applied in x and y only; z stays 1.
        _particles.transform.localScale = new Vector3( scaleX, scaleY, 1.0f );
        
        _particles.StartParticlesEmit();
        
        SoundMgr.PlaySound( _particles, "FireLoop", true, true, 999.0f );
    }

    //========================

    protected override void OnKill()
    {
        // Without the prefab there is nothing to put out, but the callback still runs.
        if( _particles != null )
        {
            _particles.StopParticlesEmit();
            // The sound was started on the instance, so it is stopped through that same object.
            SoundMgr.StopSound( _particles );

            WaitAndDestroy wd = _particles.AddComponent< WaitAndDestroy >( );
            wd.waitTime = _particles.particleEmitter.maxEnergy;
        }

        CallbackAction();
    }
}
