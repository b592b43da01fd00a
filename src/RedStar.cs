/*
 * Plays a one-time star effect and then destroys its object. Start grows the object from nearly
 * zero to full scale while fading it in, and starts a slow spin about z. It then shrinks and fades
 * the object out over the same time and destroys the GameObject. OnDisable stops its tweens.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class RedStar : Do
{
    private float _animateTime = 1.0f;
    
    //========================

    protected override void OnParse( Hashtable hash )
    {  
        // The value must be a boxed float. It sets the length of each phase, and the spin lasts
        // three times as long.
        if( hash.Contains( "time" ) ) _animateTime = (float) hash[ "time" ];
    }

    //========================

    void OnDisable()
    {
        iTween.Stop( gameObject );
    }

    //========================
    
    IEnumerator Start()
    {
        transform.localScale = new Vector3( 0.001f, 0.001f, 1.0f );
        renderer.enabled     = false;
        
        Hashtable bScale = iTween.Hash( "scale", new Vector3( 1.0f, 1.0f, 1.0f ), "easetype", iTween.EaseType.easeOutCubic, "time", _animateTime );
        // The spin is given 3 * _animateTime, but the object is destroyed after 2 * _animateTime,
        // so only two thirds of the spin's time passes.
        Hashtable rotAdd = iTween.Hash( "z", -210.0f, "easetype", iTween.EaseType.easeInOutQuad, "time", _animateTime * 3 );
        Hashtable eScale = iTween.Hash( "scale", new Vector3( 0.001f, 0.001f, 1.0f ), "easetype", iTween.EaseType.easeInCubic, "time", _animateTime );
        
        renderer.enabled     = true;
        Sprt.Alpha( gameObject, 0.0f, 1.0f, _animateTime, false );
        
        iTween.ScaleTo( gameObject, bScale );
        iTween.RotateAdd( gameObject, rotAdd );

        yield return new WaitForSeconds( _animateTime );

        iTween.ScaleTo( gameObject, eScale );
        Sprt.Alpha( gameObject, 1.0f, 0.0f, _animateTime, false );
        
        yield return new WaitForSeconds( _animateTime );
        
        renderer.enabled = false;
        
        Destroy( gameObject );
    }
}
