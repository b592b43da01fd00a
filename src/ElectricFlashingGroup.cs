/*
 * Makes a group of sprites flicker at random intervals, like a faulty electric light. Update runs
 * while the first object is visible or its renderer is off. With the defaults it starts the
 * ElectricFlash coroutine and one of three spark sounds every 2 to 4 s. The coroutine alternates
 * the group between flashAlpha and full alpha, spawning a sparks instance on each full step, then
 * fades back to full. The _iFlashing flag keeps two flashes from overlapping. Stop ends the flash
 * and removes the component.
 */
using UnityEngine;
using System.Collections;

public class ElectricFlashingGroup : MonoBehaviour
{
    public float           minOnTime    = 2.0f;
    public float           flashAlpha   = 0.8f;
    public GameObject[]    objArray;
    public GameObject      prefabSparks;
    public Vector2         sparksPos    = Vector2.zero;
    public float           blinkTime    = 0.01f;
    
    private float          _nextTime;
    private bool           _iFlashing;
    
    //========================

    void Start()
    {
        // The default sparks are loaded here: the engine allows no loading from a field initializer.
        if( prefabSparks == null )
            prefabSparks = Resources.Load( "Particles/Sparks" ) as GameObject;
        
        _iFlashing = false;
        _nextTime = Time.time;
    }

    //========================

    public void Stop()
    {
        StopCoroutine( "ElectricFlash" );
        
        Destroy( this );
    }
    
    //========================
    
    void Update()
    {
        // Only the first object's renderer decides, so the array needs at least one element.
        if( objArray[ 0 ].renderer.enabled && ! objArray[ 0 ].renderer.isVisible )
            return;

        float currTime = Time.time;
        
        if( currTime >= _nextTime )
        {
            StartCoroutine( "ElectricFlash" );
            
            // Random.Range with ints excludes the upper bound, so type is 0, 1 or 2, one for each
            // sound.
            int type = Random.Range( 0, 3 );
            switch( type )
            {
                case 0:
                    SoundMgr.PlaySound( null, "ElectroSparks", false, false, 999.0f );
                    break;
                case 1:
                    SoundMgr.PlaySound( null, "ElectroSparks2", false, false, 999.0f );
                    break;
                case 2:
                    SoundMgr.PlaySound( null, "ElectroSparks3", false, false, 999.0f );
                    break;
            }
            
            // This is minOnTime + 2 * [0..1], so with the default of 2 s the next flash falls 2 to
            // 4 s later.
            _nextTime = currTime + minOnTime + 2.0f * Random.value;
        }
    }

    //========================
    
    IEnumerator ElectricFlash()
    {
        // A start while a flash is still running ends at once, so that call from Update is
        // dropped.
        if( ! _iFlashing )
        {
            _iFlashing = true;

            // Gives 3 to 12 steps, since the upper bound is excluded. Starting with state false, 3
            // steps give flashAlpha, full with sparks, flashAlpha, then the closing fade.
            int cnt = Random.Range( 3, 13 );
            
            bool state = false;
            
            for( int i = 0; i < cnt; i ++ )
            {
                if( state )
                {
                    AnimateGroup( true, 1.0f, 0.0f );
                    
                    GameObject sparks = Instantiate( prefabSparks ) as GameObject;
                    
                    if( sparks != null )
                    {
                        sparks.transform.parent = gameObject.transform;
                        sparks.transform.localPosition = (Vector3)sparksPos;
                    }
                }
                else
                {
                    AnimateGroup( true, flashAlpha, 0.0f );
                }
                
                yield return null;
                
                // Each step lasts one frame plus blinkTime to twice blinkTime.
                yield return new WaitForSeconds( blinkTime + blinkTime * Random.value );
                
                state = ! state;
            }
            
            // The steps switch instantly with a time of 0; only this return to full alpha fades,
            // over 0.2 s.
            AnimateGroup( true, 1.0f, 0.2f );
            
            _iFlashing = false;
        }
    }

    //========================
    
    void FlashGroup( bool state )
    {
        for( int i = 0; i < objArray.Length; i ++ )
        {
            objArray[ i ].renderer.enabled   = state;
        }
    }

    void AnimateGroup( bool state, float alpha, float time )
    {
        for( int i = 0; i < objArray.Length; i ++ )
        {
            Sprt.FadeShow( objArray[ i ], state, alpha, time, false, false );
        }
    }
}
