/*
 * Scrolls this renderer's main texture horizontally. OnInit swaps in a copy of the texture set to
 * repeat. OnUpdate moves the offset while the renderer is on and visible. OnKill destroys the copy
 * and puts the original texture back.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoTextureScroll : Do
{
    public float scrollSpeed = 0.02f;

    Texture _oldTexture;

    //========================

    protected override void OnParse( Hashtable hash )
    {
        if( hash.Contains( "scrollSpeed" ) )
            scrollSpeed = (float) hash[ "scrollSpeed" ];
    }

    //========================

    protected override void OnInit()
    {
        _oldTexture = renderer.material.mainTexture;
        
        // The wrap mode is changed on a copy, so the original texture is left as it was.
        Texture newTexture = (Texture) Instantiate( _oldTexture );
        
        newTexture.wrapMode = TextureWrapMode.Repeat;
        
        renderer.material.mainTexture = newTexture;
    }

    //========================

    protected override void OnUpdate()
    {
        if( renderer.enabled && renderer.isVisible )
        {
            Vector2 vOffs = renderer.material.GetTextureOffset( "_MainTex" );
            
            // At the default 0.02 per second, the texture moves one full width every 50 s; Repeat
            // wrapping fills the uncovered part.
            vOffs.x += Time.deltaTime * scrollSpeed;
            
            renderer.material.SetTextureOffset( "_MainTex", vOffs );
        }
    }

    //========================

    protected override void OnKill()
    {
        // The scrolled copy goes with the effect.
        Destroy( renderer.material.mainTexture );
        renderer.material.mainTexture = _oldTexture;
        
        CallbackAction();
    }
}
