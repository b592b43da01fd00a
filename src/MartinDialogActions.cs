/*
 * Drives this dialog character's face. CollectAnimationPart fills the base lists with a null first
 * entry, then the found brow, eye and mouth children. Speaking waits 0.2 s, runs TalkCor, then
 * resets the mouth to index 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ObteRia;

public class MartinDialogActions : BaseDialogActions
{
    public void Awake()
    {
        Init();
    }

    protected override void CollectAnimationPart()
    {
        persAnim.brows.Add(null);
        persAnim.brows.Add(FindChildGO(this.gameObject, "brovi1"));
        persAnim.brows.Add(FindChildGO(this.gameObject, "brovi2"));

        persAnim.eyes.Add(null);
        persAnim.eyes.Add(FindChildGO(this.gameObject, "glaza"));

        persAnim.mouth.Add(null);
        persAnim.mouth.Add(FindChildGO(this.gameObject, "rot"));

        SetPersAnim(persAnim, 0, 0, 0, 1);
    }

    protected override IEnumerator MessageCor(float tm)
    {
        yield return new WaitForSeconds(0.2f);

        // Stops before touching the face parts if the component was disabled during a wait.
        if (!this.enabled) yield break;

        yield return StartCoroutine("TalkCor", tm);

        if (!this.enabled) yield break;

        SetAnimPart(persAnim.mouth, 0);
    }

    /// <summary>
    /// After the base stop, mouth, brows and eyes all return to index 0.
    /// </summary>
    protected override void StopAll(object paramHash)
    {
        base.StopAll(paramHash);

        SetAnimPart(persAnim.mouth, 0);
        SetAnimPart(persAnim.brows, 0);
        SetAnimPart(persAnim.eyes, 0);
    }

}
