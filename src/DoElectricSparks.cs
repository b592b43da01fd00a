/*
 * Plays repeated bursts of a sparks particle effect under this object, each with a sound. OnParse
 * reads optional settings from the hash. OnInit creates the particle instance with emission off
 * and starts the DoAnimate coroutine. DoAnimate alternates animTime of emission with a randomized
 * pause until oneShot stops it after one burst or the component is found disabled, then calls
 * Kill. OnKill stops the coroutine and emission and hands the instance to WaitAndDestroy.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoElectricSparks : Do
{
    public bool oneShot;
    public float cycleTime = 1.5f;
    public float animTime = 0.6f;
    public float randomTime  = 1.0f;
    public Vector3 pos = Vector3.zero;

    GameObject _particles;

    //========================

    protected override void OnParse( System.Collections.Hashtable hash )
    {
        // Each value must be stored as the exact boxed type of its cast (float, bool or Vector3);
        // a boxed int or double makes the unboxing cast throw.
        if( hash.Contains( "cycleTime" ) )
            cycleTime = (float) hash[ "cycleTime" ];

        if( hash.Contains( "animTime" ) )
            animTime = (float) hash[ "animTime" ];
        
        if( hash.Contains( "oneShot" ) )
            oneShot = (bool) hash[ "oneShot" ];
        
        if( hash.Contains( "position" ) )
            pos = (Vector3) hash[ "position" ];

        if( hash.Contains( "randomTime" ) )
            randomTime = (float) hash[ "randomTime" ];
        
        // The pause between bursts is cycleTime minus animTime plus a random part, so a cycleTime
        // below animTime pushes the fixed part of that pause below zero. With oneShot there is no
        // pause, so no warning is given.
        if( !oneShot && cycleTime < animTime && Stat.isDebug )
            Debug.LogWarning( "cycleTime < animTime for object " + gameObject.name, gameObject );
    }

    //========================

    protected override void OnInit()
    {
        GameObject prefab = Resources.Load( "Particles/ElectricSparks" ) as GameObject;
        
        if( prefab == null && Stat.isDebug )
            Debug.LogError( "Not found prefab" );
                        
        _particles = Instantiate( prefab ) as GameObject;
        
        _particles.transform.parent = gameObject.transform;
        _particles.transform.localPosition = pos;
        
        // Emission stays off until DoAnimate begins the first burst.
        _particles.StopParticlesEmit();
        
        StartCoroutine( "DoAnimate" );
    }

    //========================
    
    IEnumerator DoAnimate()
    {
        yield return null;
                                
        while( enabled ) 
        {
            _particles.StartParticlesEmit();
            
            SoundMgr.PlaySound( null, "ElectroSparks", false, false, 999.0f );
            
            yield return new WaitForSeconds( animTime );
            
            _particles.StopParticlesEmit();
            
            if( oneShot )
                break;
            
            // With the defaults the pause is 1.5 - 0.6 + 1.0 * [0..1], so 0.9 to 1.9 s, and a new
            // burst starts every 1.5 to 2.5 s.
            yield return new WaitForSeconds( cycleTime - animTime + randomTime * Random.value );
        }
        
        Kill();
    }
    
    //========================

    protected override void OnKill()
    {
        StopCoroutine( "DoAnimate" );
        _particles.StopParticlesEmit();
        
        WaitAndDestroy wd = _particles.AddComponent< WaitAndDestroy >( );
        // waitTime takes the emitter's maxEnergy, the longest particle lifetime in seconds.
        wd.waitTime = _particles.particleEmitter.maxEnergy;
            
        CallbackAction();
    }
}
