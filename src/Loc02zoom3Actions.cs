/*
 * Runs a four-digit combination lock whose drums each show one of 8 rows of a scale texture, with
 * the solution 0, 6, 2, 4. Awake starts a coroutine that cuts the scale strip out of a hidden
 * template object's texture, gives all four drums one material with that strip, then restores the
 * digits from saved config or rolls new random ones. A RotateHandle message advances one drum by a
 * step with a scrolling animation, saves the state and fires LocationSolved when every digit
 * matches. _digitsHash, keyed "0" to "3", is the shared state read by the check, the save and the
 * handles.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using ObteRia;

public class Loc02zoom3Actions : MonoBehaviour
{
	BaseWindowControl _windowControl = null;
	
	/// <summary>
	/// Index 1 holds collider_3 and index 2 holds collider_2, so handle numbers map through this
	/// order.
	/// </summary>
	GameObject[] _digits = null;
	
	public Texture2D shkalaTexture = null;
	public Material shkalaMaterial = null;
	
	Hashtable _digitsHash;
	
	/// <summary>
	/// True while a drum animates, so RotateHandle ignores that handle until RotateDigitState
	/// finishes.
	/// </summary>
	Dictionary<int, bool> _rollState;
	
	/// <summary>
	/// One column by eight rows, and the digit value is the row.
	/// </summary>
	readonly Vector2 _tileSize = new Vector2(1f, 8f);
	readonly int[] _solves = new int[] {0, 6, 2, 4};
	
	#region Methods
	void OnEnable()
	{
		Msg.AddListener(this.gameObject, "RotateHandle", RotateHandle);
	}

	void OnDisable()
	{
		Msg.RemoveListener(this.gameObject, "RotateHandle", RotateHandle);
	}

	public void Awake()
	{
		_windowControl = this.gameObject.GetComponent<BaseWindowControl>();
		CollectLockObjects();
	}
	#endregion
	

	#region Locks
	void CollectLockObjects()
	{
		StartCoroutine(CollectLockObjectsCor());
	}

	
	IEnumerator CollectLockObjectsCor()
	{
		_rollState = new Dictionary<int, bool>();
		for(int i = 0; i < 4; i++)
		{
			_rollState.Add(i, false);
		}
		
		GameObject goZshkala = BaseControl.FindChildGO(this.gameObject, "Zshkala", true);
		// The template is hidden and serves only as the texture source.
		goZshkala.active = false;
		
		_digits = new GameObject[4];
		
		_digits[0] = BaseControl.FindChildGO(this.gameObject, "collider_1", true);
		_digits[1] = BaseControl.FindChildGO(this.gameObject, "collider_3", true);
		_digits[2] = BaseControl.FindChildGO(this.gameObject, "collider_2", true);
		_digits[3] = BaseControl.FindChildGO(this.gameObject, "collider_4", true);
		
		yield return null;
		
		shkalaTexture = GetShkalaTexture(goZshkala);
		yield return null;
		// renderer.material gives drum 0 its own material instance, which the other three then
		// share.
		shkalaMaterial = _digits[0].renderer.material;
		shkalaMaterial.name = "ShkalaMaterial";
		shkalaMaterial.mainTexture = shkalaTexture;
		_digits[1].renderer.sharedMaterial = shkalaMaterial;
		_digits[2].renderer.sharedMaterial = shkalaMaterial;
		_digits[3].renderer.sharedMaterial = shkalaMaterial;
		
		// Runs here because it needs _digits, so digits are restored a few frames after Awake.
		SetFromConfig();
	}
	
	static Texture2D GetShkalaTexture(GameObject goZshkala)
	{
		// get min/max texture coordinates
		MeshFilter meshFilter = goZshkala.GetComponent<MeshFilter>();
		Mesh mesh  = meshFilter.sharedMesh;
		Vector2[] uvs = mesh.uv;
		Vector2 minTextureCoordinate = uvs[0];
		Vector2 maxTextureCoordinate = uvs[0];
		for (int i = 1; i < uvs.Length; ++i)
		{
		    if(uvs[i].x < minTextureCoordinate.x) minTextureCoordinate.x = uvs[i].x;
		    if(uvs[i].y < minTextureCoordinate.y) minTextureCoordinate.y = uvs[i].y;
		    if(uvs[i].x > maxTextureCoordinate.x) maxTextureCoordinate.x = uvs[i].x;
		    if(uvs[i].y > maxTextureCoordinate.y) maxTextureCoordinate.y = uvs[i].y;
		}
		
		// texture from the material
		Texture2D texture = goZshkala.renderer.sharedMaterial.mainTexture as Texture2D;
		// If the texture is not a Texture2D, null is returned and the drums get no texture.
		if(texture == null) 
			return null;
		
		// positions of the edges in the texture
		int startX= (int) (minTextureCoordinate.x*texture.width);
		// Trims 2 pixels from the bottom and 2 from the top, e.g. UV y 0.5 to 0.75 on a 256-pixel
		// texture gives startY 130 and sizeY 60.
		int startY= (int) (minTextureCoordinate.y*texture.height) + 2;

		int sizeX = (int) ((maxTextureCoordinate.x - minTextureCoordinate.x)*texture.width);
		int sizeY = (int) ((maxTextureCoordinate.y - minTextureCoordinate.y)*texture.height) - 4;

		// copying the pixels within the area specified from the texture
		Texture2D stripTexture = new Texture2D(sizeX, sizeY, TextureFormat.ARGB32, false);
		stripTexture.name = "ShkalaTexture";
		// GetPixels needs the source texture to be readable in Unity.
		Color[] colors  = texture.GetPixels(startX, startY, sizeX, sizeY);
		stripTexture.SetPixels(colors);
		stripTexture.Apply();

		return stripTexture;
	}
	
	void SetFromConfig()
	{
		if(!_windowControl.iConfig.Contains("Saved"))
			return;
		
		Hashtable ht = _windowControl.iConfig["Saved"] as Hashtable;
		if(ht == null)
			return;
		
		
		_digitsHash = ht["Digits"] as Hashtable;
		
		// A missing or non-Hashtable "Digits" entry makes a new random state, which is stored and
		// saved at once so the same puzzle comes back.
		if(_digitsHash == null)
		{
			RandomDigitState();
			
			if(ht.Contains("Digits"))
				ht["Digits"] = _digitsHash;
			else
				ht.Add("Digits", _digitsHash);
			
			// If we generate state, than we have to save it always.
			_windowControl.SaveConfig();
		}
		
		int digitState;
		for(int i = 0; i < 4; i++)
		{
			string key = i.ToString();
			
			// Missing keys leave that drum as it is, and the stored values must be boxed ints for
			// the cast.
			if(_digitsHash.Contains(key))
			{
				digitState = (int)_digitsHash[key];
				SetDigitState(i, digitState);
			}
		}
	}
	
	void RandomDigitState()
	{
		_digitsHash	= new Hashtable();
		
		for(int i = 0; i < 4; i++)
		{
			// Random.Range with int bounds excludes the maximum, giving 0 to 7.
			_digitsHash.Add(i.ToString(), Random.Range(0, 8));
		}
		
		// to avoid clic #2
		int counter = 0;
		while(true)
		{
			// Rerolls all four until the lock is unsolved and digit 1 is not 6; the counter only
			// logs and never ends the loop.
			if(!CheckSolve() && (int)_digitsHash["1"] != _solves[1])
				break;
			
			counter++;
			
			// ERROR
			if(counter > 3 && Stat.isDebug)
				Debug.LogError("Randomize iterations is too much = " + counter);
			
			for(int i = 0; i < 4; i++)
			{
				_digitsHash[i.ToString()] = Random.Range(0, 8);
			}
		}
	}
	
	void SetDigitState(int num, int digitState)
	{
		Sprt.Tile(_digits[num], _tileSize, new Vector2(0f, digitState));
	}
	
	
	
	IEnumerator RotateDigitState(int num, int digitState)
	{
		// From 7 the new state is 8, one row past the strip, so the roll continues in the same
		// direction; row 8 spans v -0.125 to 0 and row 0 spans 0.875 to 1, exactly one apart.
		yield return StartCoroutine(RolldownTile(_digits[num], _tileSize, new Vector2(0f, digitState), 0.3f, false));
		
		if(digitState >= _tileSize.y)
		{
			digitState = 0;
			SetDigitState(num, digitState);
		}
		
		_digitsHash[num.ToString()] = digitState;
		// Saved after every turn, before the solution check.
		_windowControl.SaveConfig();
		
		if(CheckSolve())
		{
			DoSolve();
		}
		
		// Released last, so a new turn waits until animation, save and check are done.
		_rollState[num] = false;
	}
	
	/// <summary>
	/// Computes the target UVs of the tile as a tiling call would, then scrolls the mesh's current
	/// UVs down in v each frame until they reach it.
	/// </summary>
	static IEnumerator RolldownTile(GameObject go, Vector2 atlasSize, Vector2 atlasPos, float time, bool cropping = true)
	{
		Material mat = go.renderer.sharedMaterial;
		
		Vector2   texel = new Vector2(1.0f / mat.mainTexture.width, 1.0f / mat.mainTexture.height);
		Mesh      m     = go.GetComponent< MeshFilter >().mesh;
		
		Vector2[] uvs    = m.uv;
		Vector3[] vertices = m.vertices;
		
		Vector2[] newuvs = new Vector2[vertices.Length];
		
		int index = 0;
		
		Vector2 sq    = new Vector2(1.0f / atlasSize.x, 1.0f / atlasSize.y);
		// Rows count from the top, e.g. size (1, 8) and position (0, 2) give v from 0.625 to 0.75.
		Vector2 coord = new Vector2(atlasPos.x / atlasSize.x, (atlasSize.y - atlasPos.y - 1.0f) / atlasSize.y);

		// Writes four corners in the order bottom-left, bottom-right, top-left, top-right, and
		// only the first four vertices are filled and animated.
		for(int y = 0; y < 2; y ++)
		{
			for(int x = 0; x < 2; x ++)
			{
				float u = coord.x + sq.x * x;
				float v = coord.y + sq.y * y;
				
				// Create padding (half of a pixel) so we don't draw the edges from other tiles on the atlas texture.
				// Padding will make we'll have hard edges if you use picture as transparency texture.
				// If you have going just simple texture padding is much better solution.
				// Default is cropping is TRUE.
				if(cropping)
				{
					switch(index)
					{
					case 0: u += texel.x; v += texel.y; break;
					case 1: u -= texel.x * 2.0f; v += texel.y; break;
					case 2: u += texel.x; v -= texel.y * 2.0f; break;
					case 3: u -= texel.x * 2.0f; v -= texel.y * 2.0f; break;
						default: break;
					}
				}
				
				newuvs[index] = new Vector2(u, v);
				index++;
			}
		}
		
		float newV = newuvs[0].y;
		// Splits the distance into 30 × time steps, e.g. 0.3 s gives 9 steps of about 0.0139 for
		// one row of 0.125.
		float stepV = (uvs[0].y - newV) / (30f * time); // 30 FPS
		
		while(true)
		{
			for(int i = 0; i < 4; i++)
				uvs[i].y -= stepV;
			
			m.uv = uvs;
			
			// Checked after each step, so the loop always moves at least once and stops on
			// reaching or passing the target.
			if(uvs[0].y <= (newV)) 
				break;
			
			yield return new WaitForSeconds(0.033333333F);
		}

		// Sets the exact target, which removes any overshoot from the last step.
		m.uv = newuvs;	// fit the uvs in end. Fix a possible error if calculate incorrect
	}
	#endregion
	
	#region Actions
	bool CheckSolve()
	{
		bool res = true;
		for(int i = 0; i < 4; i++)
		{
			if((int)_digitsHash[i.ToString()] != _solves[i])
			{
				res = false;
				break;
			}
		}
		
		return res;
	}
	
	void DoSolve()
	{
		// Hands the solved event to the window's action handling.
		_windowControl.CallAction("LocationSolved");
	}
	#endregion
	
	void RotateHandle(object paramHash)
	{
		int numHandle = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
		
		// Handles are numbered from 1, so 0 is ignored and the rest are shifted down to index
		// _digits.
		if(numHandle == 0)
			return;

		
		numHandle--;
		
		if(_rollState[numHandle])
			return;
		
		_rollState[numHandle] = true;
		// A value of 8 is wrapped to 0 in RotateDigitState after the animation.
		int newState = (int)_digitsHash[numHandle.ToString()] + 1;
		StartCoroutine(RotateDigitState(numHandle, newState));
	}
}
