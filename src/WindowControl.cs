/*
 * A window element that adds only a public constructor to BaseWindowControl.
 */
using UnityEngine;
using ObteRia;

public class WindowControl : BaseWindowControl
{
    /// <summary>
    /// конструктор.
    /// </summary>
    public WindowControl()
    {

    }
}
