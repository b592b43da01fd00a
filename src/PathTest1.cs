/*
 * Moves this object along a named iTweenPath, and iTween's pingPong loop runs it back and forth
 * indefinitely. The tween is named MovePath so MoveStop can cancel it.
 */
using UnityEngine;

public class PathTest1 : MonoBehaviour 
{
    public float moveTime = 1f;
    public string pathName;

    private GameObject _tweenTarget;

    // Use this for initialization
    void Start()
    {
        _tweenTarget = gameObject;

        if (!string.IsNullOrEmpty(pathName))
        {
            Move();
        }
    }

    private void Move()
    {
        iTween.MoveTo(_tweenTarget, iTween.Hash("name", "MovePath", "time", moveTime, "islocal", false, "path", iTweenPath.GetPath(pathName), "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
    }

    private void MoveStop()
    {
        iTween.StopByName(_tweenTarget, "MovePath");
    }
}
