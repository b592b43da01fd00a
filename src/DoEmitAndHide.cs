/*
 * Emits a named particle prefab once under this object for animTime seconds and then ends itself.
 * OnParse takes position, size, angle, duration and prefab name from the hash. OnInit loads the
 * prefab from Particles/, then places, scales and rotates the instance and starts DoAnimate.
 * DoAnimate starts emission, waits and calls Kill. OnKill stops emission and passes the instance
 * to WaitAndDestroy, or only runs the callback when no instance was made.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoEmitAndHide : Do
{
    public float angle = 0.0f;  // in degrees
    public string namePrefab;
    public float animTime = 1.0f;
    public Vector2 size = Vector2.one;
    public Vector3 pos = Vector3.zero;

    GameObject _particles;
    
    //========================

    protected override void OnParse( System.Collections.Hashtable hash )
    {            
        if( hash.Contains( "position" ) )
            pos = (Vector3) hash[ "position" ];
        
        if( hash.Contains( "size" ) )
            size = (Vector2) (Vector3) hash[ "size" ];
        
        if( hash.Contains( "animTime" ) )
            animTime = (float) hash[ "animTime" ];
        
        if( hash.Contains( "angle" ) )
            angle = (float) hash[ "angle" ];
        
        if( hash.Contains( "prefab" ) )
            namePrefab = (string) hash[ "prefab" ];
    }

    //========================

    protected override void OnInit()
    {
        // With no prefab name, or a prefab not found, nothing is created and no coroutine starts,
        // so this effect never kills itself.
        if(!string.IsNullOrEmpty( namePrefab ) )
        {
            GameObject prefab = Resources.Load( "Particles/" + namePrefab ) as GameObject;

            if( prefab != null )
            {
                _particles = Instantiate( prefab ) as GameObject;
            }
            else
            {
                if( Stat.isDebug )
                    Debug.LogError( "Prefab " + namePrefab + " not found!" );
                return;
            }
            
            _particles.transform.parent      = gameObject.transform;
            _particles.transform.localPosition = pos;
            
            // Size maps to the x and y scale; the z scale stays 1.
            _particles.transform.localScale        = new Vector3( size.x, size.y, 1.0f );
            // Only the z rotation is replaced, by angle in degrees; the prefab's own x and y
            // rotation are kept.
            _particles.transform.localEulerAngles = new Vector3( _particles.transform.localEulerAngles.x, _particles.transform.localEulerAngles.y, angle );

            StartCoroutine( "DoAnimate" );
        }
    }
    
    //========================
    
    IEnumerator DoAnimate()
    {
        _particles.StartParticlesEmit();
        
        yield return new WaitForSeconds( animTime );
        
        Kill();
    }

    //========================

    protected override void OnKill()
    {
        StopCoroutine( "DoAnimate" );
        // Without particles (no prefab) only the callback runs.
        if( _particles != null )
        {
            _particles.StopParticlesEmit();

            WaitAndDestroy wd = _particles.AddComponent< WaitAndDestroy >( );
            // waitTime takes the particles' maximum energy, their longest lifetime in seconds.
            wd.waitTime = _particles.GetParticlesMaxEnergy();
        }
        
        CallbackAction();
    }
}
