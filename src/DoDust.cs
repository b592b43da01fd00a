/*
 * Plays a one-shot dust burst from the Particles/DustShot1 prefab at a local position on its
 * GameObject for animTime seconds. OnParse reads "position", "animTime" and "size". OnInit parents
 * and scales a prefab instance, then starts DoAnimate, which emits, waits and calls Kill.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class DoDust : Do
{
    //-------------------
    GameObject _particles;
    public float animTime = 1.0f;
    public Vector2 size = Vector2.one;
    public Vector3 pos = Vector3.zero;

    //====================================================================
    protected override void OnParse(System.Collections.Hashtable hash)
    {
        if (hash.Contains("position"))
        {
            pos = (Vector3)hash["position"];
        }
        if (hash.Contains("animTime"))
        {
            animTime = (float)hash["animTime"];
        }
        if (hash.Contains("size"))
        {
            size = (Vector2)hash["size"];
        }
    }
    //--------------------------------------------------------------------
    protected override void OnInit()
    {
        GameObject particlesGO = Resources.Load("Particles/DustShot1") as GameObject;

        if (particlesGO != null)
        {
            _particles = (GameObject)Instantiate(particlesGO);
        }

        // Parented to this object, so pos and size are relative to it and the dust follows it.
        _particles.transform.parent = gameObject.transform;
        _particles.transform.localPosition = pos;
        _particles.transform.localScale = new Vector3(size.x, size.y, 1);

        StartCoroutine("DoAnimate");
    }
    //--------------------------------------------------------------------
    IEnumerator DoAnimate()
    {
        _particles.StartParticlesEmit();
      
        yield return new WaitForSeconds(animTime);

        Kill();
    }
    //--------------------------------------------------------------------
    protected override void OnKill()
    {
        StopCoroutine("DoAnimate");

        _particles.StopParticlesEmit(false);

        WaitAndDestroy wad = _particles.AddComponent<WaitAndDestroy>();
        // Emission has stopped, but particles already out may live up to maxEnergy seconds, the
        // emitter's longest particle lifetime, which becomes the wait handed to WaitAndDestroy.
        wad.waitTime = _particles.particleEmitter.maxEnergy;
        
        CallbackAction();
    }
    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
}
