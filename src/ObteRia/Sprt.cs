using UnityEngine;

/// <summary>
/// Sprites: flat quads with a material. Colour, alpha and fades act on the renderer's material
/// (and on the vertex colour of a sprite text); an alpha of 0 switches the renderer off.
/// </summary>
public static class Sprt
{
	static Material _backMat;

	/// <summary>
	/// Dark translucent material for background planes.
	/// </summary>
	public static Material backMat
	{
		get
		{
			if (_backMat == null)
			{
				_backMat = new Material();
				_backMat.color = new Color(0f, 0f, 0f, 0.5f);
			}
			return _backMat;
		}
	}

	/// <summary>
	/// New sprite of the given size at pos; center is the offset of the quad from its pivot.
	/// </summary>
	public static GameObject Create(Vector3 pos, Vector2 size, Vector2 center = default(Vector2))
	{
		GameObject go = new GameObject("Sprite");
		Mesh mesh = Mesh.CreateQuad();
		Vector3[] vertices = mesh.vertices;
		for (int i = 0; i < vertices.Length; i++)
			vertices[i] = new Vector3(vertices[i].x * size.x + center.x, vertices[i].y * size.y + center.y, 0f);
		mesh.vertices = vertices;
		Bounds bounds = mesh.bounds;
		bounds.center = new Vector3(center.x, center.y, 0f);
		bounds.size = new Vector3(size.x, size.y, 0f);
		mesh.bounds = bounds;
		go.AddComponent<MeshFilter>().mesh = mesh;
		go.AddComponent<MeshRenderer>().material = new Material();
		go.transform.position = pos;
		return go;
	}

	/// <summary>
	/// New empty pivot at anchor (in the parent space of go); go becomes its child, so turning the
	/// anchor turns go about that point.
	/// </summary>
	public static GameObject CreateAnchor(GameObject go, Vector2 anchor)
	{
		GameObject anchorGO = new GameObject(go.name + "Anchor");
		anchorGO.transform.parent = go.transform.parent;
		anchorGO.transform.localPosition = new Vector3(anchor.x, anchor.y, go.transform.localPosition.z);
		go.transform.parent = anchorGO.transform;
		return anchorGO;
	}

	/// <summary>
	/// A plain visual copy of go (its mesh and material, no scripts or children) beside it, under the same parent.
	/// </summary>
	public static GameObject SafeCopy(GameObject go, bool sameParent)
	{
		GameObject copy = new GameObject(go.name);
		copy.AddComponent<MeshFilter>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh;
		Renderer r = copy.AddComponent<MeshRenderer>();
		r.sharedMaterial = go.renderer.sharedMaterial;
		r.enabled = go.renderer.enabled;
		copy.transform.parent = go.transform.parent;
		copy.transform.localPosition = go.transform.localPosition;
		copy.transform.rotation = go.transform.rotation;
		copy.transform.localScale = go.transform.localScale;
		return copy;
	}

	public static void Mat(GameObject go, Material mat)
	{
		go.renderer.material = mat;
	}

	/// <summary>
	/// Shows the tile atlasPos (column, row from the top) of an atlas of atlasSize tiles on a quad.
	/// Cropping keeps a pixel off the tile edges so neighbouring tiles do not bleed in.
	/// </summary>
	public static void Tile(GameObject go, Vector2 atlasSize, Vector2 atlasPos, bool cropping = true)
	{
		Texture tex = go.renderer.sharedMaterial != null ? go.renderer.sharedMaterial.mainTexture : null;
		Vector2 texel = tex != null ? new Vector2(1f / tex.width, 1f / tex.height) : Vector2.zero;
		Mesh mesh = go.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = new Vector2[mesh.vertices.Length];
		Vector2 sq = new Vector2(1f / atlasSize.x, 1f / atlasSize.y);
		Vector2 coord = new Vector2(atlasPos.x / atlasSize.x, (atlasSize.y - atlasPos.y - 1f) / atlasSize.y);
		int index = 0;
		for (int y = 0; y < 2; y++)
		{
			for (int x = 0; x < 2; x++)
			{
				float u = coord.x + sq.x * x;
				float v = coord.y + sq.y * y;
				if (cropping)
				{
					u += x == 0 ? texel.x : -texel.x * 2f;
					v += y == 0 ? texel.y : -texel.y * 2f;
				}
				uvs[index++] = new Vector2(u, v);
			}
		}
		mesh.uv = uvs;
	}

	/// <summary>
	/// Shows tile number index (row by row) of the atlas.
	/// </summary>
	public static void Tile(GameObject go, Vector2 atlasSize, int index, bool cropping)
	{
		int columns = (int)atlasSize.x;
		Tile(go, atlasSize, new Vector2(index % columns, index / columns), cropping);
	}

	public static Vector3 ReplaceZ(this Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	public static Vector3 ReplaceZ(this Vector3 v, Vector3 zFrom)
	{
		return new Vector3(v.x, v.y, zFrom.z);
	}

	/// <summary>
	/// Sets the colour (alpha included).
	/// </summary>
	public static void SetColor(GameObject go, Color color, bool withChildren = false)
	{
		if (go == null)
			return;
		if (go.renderer != null)
			go.renderer.material.color = color;
		SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
		if (stm != null)
			stm.VertexColor = color;
	}

	public static float GetAlpha(GameObject go)
	{
		SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
		if (stm != null)
			return stm.VertexColor.a;
		return go.renderer != null ? go.renderer.material.color.a : 0f;
	}

	/// <summary>
	/// Sets the alpha at once (0 hides).
	/// </summary>
	public static void Alpha(GameObject go, float alpha)
	{
		Fade(go, alpha, alpha, 0f);
	}

	/// <summary>
	/// Fades the alpha from one value to another over time seconds.
	/// </summary>
	public static void Alpha(GameObject go, float from, float to, float time, bool withChildren = false)
	{
		Fade(go, from, to, time);
	}

	/// <summary>
	/// Fades from the current alpha to alpha over time seconds.
	/// </summary>
	public static void AnimateAlpha(GameObject go, float alpha, float time, bool withChildren, bool force)
	{
		if (go != null)
			Fade(go, GetAlpha(go), alpha, time);
	}

	/// <summary>
	/// Shows (alpha 0 to alpha) or hides (alpha to 0) over time seconds; a time of 0 acts at once.
	/// </summary>
	public static void FadeShow(this GameObject go, bool show, float alpha, float time, bool withChildren = false, bool force = false)
	{
		if (show)
			Fade(go, 0f, alpha, time);
		else
			Fade(go, alpha, 0f, time);
	}

	static void Fade(GameObject go, float from, float to, float time)
	{
		if (go == null)
			return;
		Fader fader = go.GetComponent<Fader>();
		if (time <= 0f)
		{
			if (fader != null)
				fader.enabled = false;
			SetAlpha(go, to);
			return;
		}
		if (fader == null)
			fader = go.AddComponent<Fader>();
		fader.Run(from, to, time);
	}

	static void SetAlpha(GameObject go, float alpha)
	{
		Renderer r = go.renderer;
		if (r != null)
		{
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
			r.enabled = alpha > 0f;
		}
		SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
		if (stm != null)
		{
			Color c = stm.VertexColor;
			c.a = alpha;
			stm.VertexColor = c;
		}
	}

	/// <summary>
	/// Runs one alpha fade over game time.
	/// </summary>
	public class Fader : MonoBehaviour
	{
		float _from;
		float _to;
		float _time;
		float _start;

		public void Run(float from, float to, float time)
		{
			_from = from;
			_to = to;
			_time = time;
			_start = Time.time;
			enabled = true;
			SetAlpha(gameObject, from);
		}

		void Update()
		{
			float t = (Time.time - _start) / _time;
			if (t >= 1f)
			{
				enabled = false;
				t = 1f;
			}
			SetAlpha(gameObject, _from + (_to - _from) * t);
		}
	}
}
