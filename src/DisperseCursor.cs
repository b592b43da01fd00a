/*
 * Dissolves the textured object it sits on into one particle per visible pixel of its sprite,
 * scatters the particles, draws them back and then shows the object again. Start sizes a particle
 * prefab to the mesh's world footprint, caches the sprite's pixels from its UV rectangle and hides
 * the renderer. It then runs EmitParticles beside its own tween timeline. The pixel cache and its
 * size are static, so later instances reuse the first instance's pixels whatever their own texture
 * is.
 */
using UnityEngine;
using System.Collections;

public class DisperseCursor : MonoBehaviour
{
    private GameObject disperseParticle;
    //-----------------------------------------------
    public float proctime = 3;
    public float tweentime = 1;

    float velocityScale = 30;
    static Color[] pixs;
    static int height;
    static int width;

    IEnumerator Start()
    {
        disperseParticle = Resources.Load("Particles/DisperseCursor") as GameObject;
        disperseParticle = (GameObject)Instantiate(disperseParticle);
        disperseParticle.transform.position = gameObject.transform.position;
        MeshFilter mf = gameObject.GetComponent<MeshFilter>();
        Vector3 bdsize = mf.mesh.bounds.size;
        // Mesh bounds times world scale gives the sprite's world size, which EmitParticles divides
        // by the pixel count to space the particles.
        disperseParticle.transform.localScale = Vector3.Scale(gameObject.transform.lossyScale, bdsize);
        if (pixs == null)
        {
            GetPixels(gameObject);
        }
        gameObject.renderer.enabled = false;
        StartCoroutine(EmitParticles(disperseParticle));
        yield return new WaitForSeconds(proctime - tweentime);
        float passTime = tweentime;
        for (int i = 0; i < 10; i++)
        {
            passTime *= 0.5f;
            Vector3 pos = gameObject.transform.position;
            iTween.MoveTo(disperseParticle, iTween.Hash("name", "CursorTween", "position", pos, "easetype", iTween.EaseType.linear, "time", passTime));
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
        // World units per pixel: a 64-unit-wide system over a 32-pixel-wide sprite gives 2. anch
        // then subtracts half the size, so x runs from -32 for the first column to 30 for the
        // last.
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
                    pe.Emit(pos, Random.insideUnitCircle * velocityScale,1, proctime, pixs[i]);
                }
            }
        }       
        // After half of proctime every particle's velocity is negated, so those still alive head
        // back the way they came. They were emitted with proctime energy, so they expire at the
        // end of the second half.
        yield return new WaitForSeconds(proctime * 0.5f);
        Particle[] parts = pe.particles;
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].velocity = -parts[i].velocity;
        }
        pe.particles = parts;
        yield return new WaitForSeconds(proctime * 0.5f - 0.1f);
        gameObject.renderer.enabled = true;
        
    }

    void GetPixels(GameObject obj)
    {
        Texture2D tex = obj.renderer.material.mainTexture as Texture2D;
        MeshFilter mf = obj.GetComponent<MeshFilter>();
        Vector2[] uvs = mf.sharedMesh.uv;

        // Finds the UV bounding box, starting from inverted extremes so the first UV sets both.
        // Example: UVs from 0.25 to 0.5 on a 256-pixel-wide texture give width round(0.25 * 256) =
        // 64 and a read starting at pixel column 64.
        Vector2 min = new Vector2(1, 1);
        Vector2 max = new Vector2(0, 0);
        for (int i = 0; i < uvs.Length; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                if (uvs[i][j] < min[j])
                {
                    min[j] = uvs[i][j];
                }
                if (uvs[i][j] > max[j])
                {
                    max[j] = uvs[i][j];
                }
            }
        }
        width = Mathf.RoundToInt((max.x - min.x) * tex.width);
        height = Mathf.RoundToInt((max.y - min.y) * tex.height);
        pixs = tex.GetPixels((int)(min.x * tex.width), (int)(min.y * tex.height), width, height, 0);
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
