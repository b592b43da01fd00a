/*
 * Moves this object back and forth along a named iTweenPath. Start calls Move("to") when pathName
 * is set. Each tween's oncomplete calls Move again on this object with the other direction, so
 * MoveTo and MoveFrom alternate indefinitely.
 */
using UnityEngine;

public class PathTest : MonoBehaviour 
{
    public float moveTime = 1f;
    public string pathName;

    private GameObject _tweenTarget;

	// Use this for initialization
	void Start () 
    {
        _tweenTarget = gameObject;

        if (!string.IsNullOrEmpty(pathName))
        {
            Move("to");
        }
	}

    private void Move(string direct)
    {
        switch (direct)
        {
            case "to":
                // The shared tween name "MovePath" is what MoveStop uses to cancel the running
                // tween.
                iTween.MoveTo(_tweenTarget, iTween.Hash("name", "MovePath", "time", moveTime, "islocal", false, "path", iTweenPath.GetPath(pathName), "easetype", iTween.EaseType.linear, "oncomplete", "Move", "oncompleteparams", "from"));
                break;
            case "from":
                iTween.MoveFrom(_tweenTarget, iTween.Hash("name", "MovePath", "time", moveTime, "islocal", false, "path", iTweenPath.GetPath(pathName), "easetype", iTween.EaseType.linear, "oncomplete", "Move", "oncompleteparams", "to"));
                break;
        }
    }

    private void MoveStop()
    {
        iTween.StopByName(_tweenTarget, "MovePath");
    }
}
