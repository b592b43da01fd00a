/*
 * Makes this object jitter vertically. After stepTime it lifts by a random amount, holds for
 * jumpTime, drops back to its start position and repeats. Most jumps are small, and after a random
 * run of ordinary jumps comes one big jump. OnDisable puts the object back at the position stored
 * in Start.
 */
using UnityEngine;

public class FramesJumping : MonoBehaviour
{
    public float stepTime = 0.05f;
    public float jumpTime = 0.05f;
    public float ordinaryJump = 1.0f;
    public float bigJump = 5.0f;
    public int ordinaryJumpNumber = 20;
    
    private GameObject _target;
    private float       _tmJump;
    private float       _tmBack;
    private Vector3     _oldPos;
    private int         _ordinaryJumpCount;
    
    //========================

    void OnDisable()
    {
        _target.transform.localPosition = _oldPos;
    }
    
    //========================
    
    void Start()
    {
        _target     = gameObject;
        _oldPos     = _target.transform.localPosition;
        // Random.Range with ints excludes the top, so with the default of 20 a run has 10 to 19
        // ordinary jumps before a big one.
        _ordinaryJumpCount = Random.Range( (int) ( ordinaryJumpNumber * 0.5f ), ordinaryJumpNumber );
        _tmJump     = Time.time + stepTime;
        _tmBack     = _tmJump + jumpTime;
    }

    //========================

    void Update()
    {
        // This is checked first, so a frame past both times returns the object instead of jumping
        // again.
        if( Time.time >= _tmBack )
        {
            _target.transform.localPosition = _oldPos;
            _tmJump = Time.time + stepTime;
            _tmBack = _tmJump + jumpTime;
        }
        else
        if( Time.time >= _tmJump )
        {
            float jump;
            
            if( _ordinaryJumpCount == 0 )
            {
                // Random.Range with floats includes both ends: 2.5 to 5 for the default big jump,
                // and 0.5 to 1 for an ordinary one.
                jump = Random.Range( bigJump * 0.5f, bigJump );
                _ordinaryJumpCount = Random.Range( (int) ( ordinaryJumpNumber * 0.5f ), ordinaryJumpNumber );
            }
            else
            {
                jump = Random.Range( ordinaryJump * 0.5f, ordinaryJump );
                _ordinaryJumpCount --;
            }
            
            _target.transform.localPosition = _oldPos + new Vector3( 0.0f, jump, 0.0f );
            // The jump is rolled once and held until _tmBack.
            _tmJump = _tmBack;
        }
    }
}
