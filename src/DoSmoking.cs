/*
 * Animates a smoking gesture: a hand anchor tilts, a smoke puff appears, the hand holds, returns,
 * and the cycle repeats. OnParse defaults both the anchor and the puff position to this object's
 * world position, then takes overrides from the hash. OnInit creates the anchor with
 * Sprt.CreateAnchor, loads the puff prefab and starts DoAnimate, which repeats while the component
 * is enabled. OnKill stops the coroutine and runs the callback.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoSmoking : Do
{
    public Vector2     handAnchor;
    public Vector2     smokePos;
    public float pauseTime = 7.0f;
    public float randomTime = 2.0f;
    public float smokeTime = 1.5f;
    public float handAngle = -20.0f;
    
    private GameObject _handAnchorGO;
    private GameObject _cigarPuffPrefab;
    private GameObject _cigarPuff;
    
    //========================

    protected override void OnParse( System.Collections.Hashtable hash )
    {
        // Set before the keys are read, so any key given overrides it; the cast drops z.
        handAnchor = (Vector2)gameObject.transform.position;
        smokePos = handAnchor;

        if( hash.Contains( "pauseTime" ) )
            pauseTime  = (float) hash[ "pauseTime" ];

        if( hash.Contains( "randomTime" ) )
            randomTime = (float) hash[ "randomTime" ];
        
        if( hash.Contains( "smokeTime" ) )
            smokeTime = (float) hash[ "smokeTime" ];

        if( hash.Contains( "handAngle" ) )
            handAngle = (float) hash[ "handAngle" ];

        // This key needs a boxed Vector2; a boxed Vector3 would make the unboxing cast throw.
        if( hash.Contains( "handAnchor" ) )
            handAnchor = (Vector2)hash[ "handAnchor" ];
        
        if( hash.Contains( "smokePos" ) )
            smokePos = (Vector2)hash[ "smokePos" ];
    }

    //========================

    protected override void OnInit()
    {
        _handAnchorGO = Sprt.CreateAnchor( gameObject, handAnchor );

        _cigarPuffPrefab = Resources.Load( "Particles/CigarPuffMini" ) as GameObject;
            
        if( _cigarPuffPrefab == null && Stat.isDebug )
            Debug.LogError( "Not found prefab [Particles/CigarPuffMini]" );

        StartCoroutine( "DoAnimate" );
    }

    //========================
    
    IEnumerator DoAnimate()
    {
        yield return null;
                                
        while( enabled ) 
        {
            // Both tweens are named and take 0.3 s with linear easing; handAngle is the target z
            // rotation in degrees.
            iTween.RotateTo( _handAnchorGO, iTween.Hash( "name", "SmokingOut", "z", handAngle, "easetype", iTween.EaseType.linear, "time", 0.3f ) );
            
            _cigarPuff = Instantiate( _cigarPuffPrefab ) as GameObject;
            
            if( _cigarPuff != null )
            {
                // The puff goes under the anchor's parent rather than the anchor, so it does not
                // turn with the hand.
                _cigarPuff.transform.parent = _handAnchorGO.transform.parent;
                _cigarPuff.transform.localPosition = (Vector3)smokePos;
            }

            // With the defaults this is 7 + 2 * [0..1], so the hand stays tilted 7 to 9 s. It then
            // rests for smokeTime (1.5 s), which makes a cycle of 8.5 to 10.5 s.
            yield return new WaitForSeconds( pauseTime + randomTime * Random.value );
            
            iTween.RotateTo( _handAnchorGO,  iTween.Hash( "name", "SmokingIn", "z", 0, "easetype", iTween.EaseType.linear, "time", 0.3f ) );
            
            yield return new WaitForSeconds( smokeTime );
        }
    }

    //========================

    protected override void OnKill()
    {
        StopCoroutine( "DoAnimate" );
        
        CallbackAction();
    }
}
