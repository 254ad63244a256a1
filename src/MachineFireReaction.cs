/*
 * Recoil nudge: moves the object one unit along world +z in 0.1 seconds, then eases it back to
 * where it was when called.
 */
using UnityEngine;

public class MachineFireReaction : MonoBehaviour
{

    public void FireReaction()
    {
        Vector3 revisePos = transform.position;
        Vector3 backPos = new Vector3(transform.position.x, transform.position.y, transform.position.z + 1);

        LeanTween.move(this.gameObject, backPos, 0.1f).setEaseOutQuad().setOnComplete(() =>
        {
            LeanTween.move(this.gameObject, revisePos, 0.1f).setEaseInQuad();
        });

    }
   

}
