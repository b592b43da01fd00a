using UnityEngine;

/// <summary>
/// Destroys its GameObject waitTime seconds after it starts.
/// </summary>
public class WaitAndDestroy : MonoBehaviour
{
	public float waitTime;

	void Start()
	{
		Destroy(gameObject, waitTime);
	}
}

/// <summary>
/// Makes the mesh swim: every vertex drifts to a new random point within swimRadius of its own
/// place every stepTime seconds. The mesh gets its shape back when the component goes.
/// </summary>
public class VertexSwiming : MonoBehaviour
{
	public float stepTime = 0.2f;
	public float swimRadius = 5f;

	Mesh _mesh;
	Vector3[] _origin;
	Vector3[] _from;
	Vector3[] _to;
	float _stepStart;

	void Start()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null)
			return;
		_mesh = mf.mesh;
		_origin = _mesh.vertices;
		_to = _mesh.vertices;
		NextStep();
	}

	void Update()
	{
		if (_mesh == null)
			return;
		float t = (Time.time - _stepStart) / stepTime;
		if (t >= 1f)
		{
			NextStep();
			t = 0f;
		}
		Vector3[] vertices = new Vector3[_origin.Length];
		for (int i = 0; i < vertices.Length; i++)
			vertices[i] = Vector3.Lerp(_from[i], _to[i], t);
		_mesh.vertices = vertices;
	}

	void NextStep()
	{
		_from = _to;
		_to = new Vector3[_origin.Length];
		for (int i = 0; i < _to.Length; i++)
			_to[i] = _origin[i] + (Vector3)(Random.insideUnitCircle * swimRadius);
		_stepStart = Time.time;
	}

	void OnDestroy()
	{
		if (_mesh != null)
			_mesh.vertices = _origin;
	}
}

/// <summary>
/// Grows the x scale from startScale to the object's own x scale over scaleTime seconds.
/// </summary>
public class ScaleXFrom : MonoBehaviour
{
	public float startScale;
	public float scaleTime;

	float _endScale;
	float _start;

	void Start()
	{
		_endScale = transform.localScale.x;
		_start = Time.time;
		SetScaleX(startScale);
	}

	void Update()
	{
		float t = scaleTime > 0f ? (Time.time - _start) / scaleTime : 1f;
		if (t >= 1f)
		{
			t = 1f;
			enabled = false;
		}
		SetScaleX(startScale + (_endScale - startScale) * t);
	}

	void SetScaleX(float x)
	{
		Vector3 scale = transform.localScale;
		scale.x = x;
		transform.localScale = scale;
	}
}
