using UnityEngine;

/// <summary>
/// Text drawn with a sprite font: one quad per character, its UVs taken from the glyph table
/// Load/Fonts/FontTable.dict (FontDict) of a 16x16 glyph atlas. A glyph is CharacterSize high and
/// its table width times CharacterSize wide. Lines are split at '\n'.
/// </summary>
public class SpriteTextMesh : MonoBehaviour
{
	static SpriteFontDecode _decode = SpriteFontDecode.Create();

	string _text = string.Empty;
	Color _vertexColor = Color.white;
	float _characterSize = 32f;
	TextAnchor _anchor = TextAnchor.MiddleCenter;
	TextAlignment _alignment = TextAlignment.Center;
	float _textWidth;
	bool _shareMesh;

	public string Text
	{
		get { return _text; }
		set { _text = value ?? string.Empty; ReCreateFast(); }
	}

	public Color VertexColor
	{
		get { return _vertexColor; }
		set { _vertexColor = value; }
	}

	public float CharacterSize
	{
		get { return _characterSize; }
		set { _characterSize = value; ReCreateFast(); }
	}

	public TextAnchor Anchor
	{
		get { return _anchor; }
		set { _anchor = value; ReCreateFast(); }
	}

	public TextAlignment Alignment
	{
		get { return _alignment; }
		set { _alignment = value; ReCreateFast(); }
	}

	/// <summary>
	/// Width of the longest line.
	/// </summary>
	public float TextWidth
	{
		get { return _textWidth; }
	}

	/// <summary>
	/// Makes sure the object has a mesh and a material, then builds the text.
	/// shareMesh: build into the shared mesh instead of an own copy.
	/// </summary>
	public void ReCreateWithMaterial(bool shareMesh)
	{
		_shareMesh = shareMesh;
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		if (mf == null)
			mf = gameObject.AddComponent<MeshFilter>();
		if (mf.sharedMesh == null)
			mf.sharedMesh = Mesh.CreateQuad();
		if (renderer == null)
			gameObject.AddComponent<MeshRenderer>();
		if (renderer.sharedMaterial == null)
			renderer.material = new Material();
		Build();
	}

	/// <summary>
	/// Rebuilds after a change of the text or of the size.
	/// </summary>
	public void ReCreateFast()
	{
		Build();
	}

	/// <summary>
	/// Rebuilds the glyph quads and their UVs.
	/// </summary>
	public void ReCreateSize()
	{
		Build();
	}

	void Build()
	{
		FontDict dict = FontDict.I();
		string[] lines = _text.Split('\n');
		float[] widths = new float[lines.Length];
		int count = 0;
		_textWidth = 0f;
		for (int l = 0; l < lines.Length; l++)
		{
			foreach (char ch in lines[l])
				widths[l] += _decode.GetFontWidth(dict, ch) * _characterSize;
			if (widths[l] > _textWidth)
				_textWidth = widths[l];
			count += lines[l].Length;
		}

		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		if (mf == null)
			return;
		Mesh mesh = _shareMesh ? mf.sharedMesh : mf.mesh;
		if (mesh == null)
			return;

		// The anchor places the text block around the pivot, the alignment each line in the block.
		// TextAnchor runs UpperLeft..LowerRight row by row, TextAlignment Left, Center, Right.
		float height = lines.Length * _characterSize;
		int anchor = (int)_anchor;
		float left = -_textWidth * (anchor % 3) * 0.5f;
		float top = height * (anchor / 3) * 0.5f;
		Vector3[] vertices = new Vector3[count * 4];
		Vector2[] uv = new Vector2[count * 4];
		int i = 0;
		for (int l = 0; l < lines.Length; l++)
		{
			float x = left + (_textWidth - widths[l]) * (int)_alignment * 0.5f;
			float y = top - (l + 1) * _characterSize;
			foreach (char ch in lines[l])
			{
				float w = _decode.GetFontWidth(dict, ch) * _characterSize;
				Rect r = _decode.GetSpriteUV(dict, ch);
				vertices[i] = new Vector3(x, y, 0f);
				vertices[i + 1] = new Vector3(x + w, y, 0f);
				vertices[i + 2] = new Vector3(x, y + _characterSize, 0f);
				vertices[i + 3] = new Vector3(x + w, y + _characterSize, 0f);
				uv[i] = new Vector2(r.xMin, r.yMin);
				uv[i + 1] = new Vector2(r.xMax, r.yMin);
				uv[i + 2] = new Vector2(r.xMin, r.yMax);
				uv[i + 3] = new Vector2(r.xMax, r.yMax);
				i += 4;
				x += w;
			}
		}
		mesh.vertices = vertices;
		mesh.uv = uv;
		Bounds bounds = mesh.bounds;
		bounds.center = new Vector3(left + _textWidth * 0.5f, top - height * 0.5f, 0f);
		bounds.size = new Vector3(_textWidth, _text.Length > 0 ? height : 0f, 0f);
		mesh.bounds = bounds;
	}
}
