using UnityEngine;

/// <summary>
/// Logs mouse up, down, enter and exit on this object; Unity sends these only when the object has a
/// collider.
/// </summary>
public class CubeMouse : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnMouseUp()
    {
        Debug.Log("OnMouseUp");
    }

    private void OnMouseDown()
    {
        Debug.Log("OnMouseDown");
    }

    private  void OnMouseEnter()
    {
        Debug.Log("OnMouseEnter");
    }

    private void OnMouseExit()
    {
        Debug.Log("OnMouseExit");
    }
}
