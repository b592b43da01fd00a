/*
 * Skeleton of a Do effect with empty parse, init and update hooks; its only action is to run the
 * callback when killed.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class DoTemplate : Do
{

    //========================

    protected override void OnParse( Hashtable hash )
    {
    }

    //========================

    protected override void OnInit()
    {
    }

    //========================

    protected override void OnUpdate()
    {
    }

    //========================

    protected override void OnKill()
    {
        CallbackAction(); 
    }
}
