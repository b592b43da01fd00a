/*
 * Fades this object out from its current alpha over animateTime seconds, then destroys the whole
 * GameObject. The fade starts on its own in Start.
 */
using UnityEngine;
using System.Collections;

public class FadeAndDestroy : MonoBehaviour
{
    public float animateTime = 1.0f;
    private float _currentAlpha;

    //========================

    void Start()
    {
        StartCoroutine( "Do" );
    }

    //========================
        
    IEnumerator Do()
    {
        _currentAlpha = Sprt.GetAlpha( gameObject );
        
        Sprt.FadeShow( gameObject, false, _currentAlpha, animateTime, true, true );
        
        yield return new WaitForSeconds( animateTime );
        
        Destroy( gameObject );
    }
}
