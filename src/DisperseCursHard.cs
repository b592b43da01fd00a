/*
 * Breaks the hard cursor image into one coloured particle per visible pixel, scatters the
 * particles, draws them back, then removes the effect. Start instantiates the particle prefab and,
 * the first time only, loads the pixel cache from Cursors/HardCurs. It then places the system over
 * Cur.worldPos, hides the system cursor and starts EmitParticles alongside its own timeline.
 * EmitParticles reverses the particles halfway through proctime and shows the cursor again just
 * before they expire. Meanwhile Start spends the last tweentime seconds pulling the system toward
 * this object.
 */
using UnityEngine;
using System.Collections;

public class DisperseCursHard : MonoBehaviour
{
    private GameObject disperseParticle;
    //-----------------------------------------------
    public float proctime = 3;
    public float tweentime = 1;
    
    float velocityScale = 30;
    /// <summary>
    /// Shared by all instances and filled by the first one. Rows run bottom to top, as
    /// Texture2D.GetPixels returns them, so a pixel is found at y * width + x.
    /// </summary>
    static Color[] pixs;
    static int height;
    static int width;
    
    IEnumerator Start()
    {
        disperseParticle = Resources.Load("Particles/DisperseCursor") as GameObject;
        disperseParticle = Instantiate(disperseParticle) as GameObject;
        if (pixs == null)
        {
            GetPixels();
        }
        // Every instance scales its own particle system to the cursor's pixel size.
        disperseParticle.transform.localScale = Vector3.Scale(gameObject.transform.lossyScale, new Vector3(width, height, 1));
        // Shifts by half the size so Cur.worldPos becomes the top-left corner: a 32 by 32 cursor
        // at (100, 200) is centred at (116, 184, 1).
        disperseParticle.transform.position = new Vector3(Cur.worldPos.x + width * 0.5f, Cur.worldPos.y - height * 0.5f, 1);
        Screen.showCursor = false;
        StartCoroutine(EmitParticles(disperseParticle));
        yield return new WaitForSeconds(proctime - tweentime);
        float passTime = tweentime;
        // With the default tweentime of 1 the steps last 0.5, 0.25, ... seconds, about 0.999 s in
        // all. Each step re-reads this object's position, so the system chases it if it moves.
        for(int i=0; i<10; i++)
        {
            passTime *= 0.5f;
            Vector3 pos = gameObject.transform.position;
            iTween.MoveTo(disperseParticle, iTween.Hash("name", "CursorTween", "position", pos, "easetype", iTween.EaseType.linear, "time",passTime));
            yield return new WaitForSeconds(passTime);
            iTween.StopByName(disperseParticle, "CursorTween");
        }
        Destroy(disperseParticle);
        Destroy(this);
    }

    IEnumerator EmitParticles(GameObject partSys)
    {
        ParticleEmitter pe = partSys.GetComponent<ParticleEmitter>();
        Vector3 anch = Vector3.zero;//param
        float scaleX = partSys.transform.lossyScale.x / width;
        float scaleY = partSys.transform.lossyScale.y / height;
        anch -= (partSys.transform.lossyScale * 0.5f);
        Vector3 pos;
        pos.z = anch.z;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int i = (y * width + x);
                if (pixs[i].a > 0)
                {
                    pos.x = anch.x + x * scaleX;
                    pos.y = anch.y + y * scaleY;
                    pe.Emit(pos, Random.insideUnitCircle * velocityScale, 1, proctime, pixs[i]);
                }
            }
        }
        yield return new WaitForSeconds(proctime * 0.5f);
        Particle[] parts = pe.particles;
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].velocity = -parts[i].velocity;
        }
        pe.particles = parts;
        yield return new WaitForSeconds(proctime * 0.5f - 0.1f);
        // Runs 0.1 s before the particles' proctime lifetime ends, so the cursor reappears just as
        // they vanish.
        Screen.showCursor = true;
    }

    void GetPixels()
    {
        Texture2D tex = Resources.Load("Cursors/HardCurs") as Texture2D;
        height = tex.height;
        width = tex.width;
        pixs = tex.GetPixels(0, 0, width, height, 0);
    }

    void SavePixels()
    {
        Texture2D texg = new Texture2D(width, height, TextureFormat.ARGB32, false);
        texg.SetPixels(pixs);
        texg.Apply(false);
        byte[] bytes = texg.EncodeToPNG();
        System.IO.File.WriteAllBytes(Application.dataPath + "/../" + this.gameObject.name + ".png", bytes);
    }
}
