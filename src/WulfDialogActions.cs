/*
 * Dialog actions for the Wulf portrait: collects its brow, eye and mouth child objects into
 * persAnim and plays talking for a given time. Each part list starts with a null entry, so index 0
 * refers to that entry and the Wulf objects follow from index 1.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class WulfDialogActions : BaseDialogActions
{
    public void Awake()
    {
        Init();
    }
    //--------------------------------------------------------
    protected override void CollectAnimationPart()
    {
        persAnim.brows.Add(null);
        persAnim.brows.Add(BaseControl.FindChildGO(gameObject, "Wulf/brovi1"));
        persAnim.brows.Add(BaseControl.FindChildGO(gameObject, "Wulf/brovi2"));

        persAnim.eyes.Add(null);
        persAnim.eyes.Add(BaseControl.FindChildGO(gameObject, "Wulf/morganie"));

        persAnim.mouth.Add(null);
        persAnim.mouth.Add(BaseControl.FindChildGO(gameObject, "Wulf/rot"));

        SetPersAnim(persAnim, 0, 0, 0, 1);
    }
    //--------------------------------------------------------
    protected override IEnumerator MessageCor(float tm)
    {
        yield return new WaitForSeconds(0.2f);

        // Checked after each wait, so a component disabled in the meantime does not go on to talk
        // or reset the mouth.
        if (!this.enabled)
            yield break;

        yield return StartCoroutine("TalkCor", tm);

        if (!this.enabled)
            yield break;

        SetAnimPart(persAnim.mouth, 0);
    }
    //--------------------------------------------------------
    protected override void StopAll(object paramHash)
    {
        base.StopAll(paramHash);
        SetAnimPart(persAnim.mouth, 0);
        SetAnimPart(persAnim.brows, 0);
        SetAnimPart(persAnim.eyes, 0);
    }
}
