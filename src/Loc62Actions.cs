/*
 * Inherits MGActions behaviour, setting only timeBeforeLocationSolved to half a second.
 */
using UnityEngine;
using ObteRia;

public class Loc62Actions : MGActions
{
    protected override void DoAwake()
	{
        timeBeforeLocationSolved = 0.5f;
	}
}
