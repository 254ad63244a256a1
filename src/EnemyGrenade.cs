/*
 * Enemy-thrown grenade that reacts only to objects on the PlayerWall layer; on such a hit it
 * destroys itself and then reports its power to the scene's Player as a hit.
 */
using UnityEngine;

public class EnemyGrenade : Grenade
{
    protected LayerMask bulletWallMask;

    Player player;

    public override void CreateCollidableMask()
    {
        // masks the hitlines are to collide against
        collidableMask = LayerMask.GetMask(new string[] { "PlayerWall" });
        bulletWallMask = LayerMask.GetMask(new string[] { "BulletWall" });
        // The Player is looked up once here, so ImpactPlayer does nothing if none existed at that
        // moment.
        player = FindObjectOfType<Player>();
    }

    public override void CheckHit(GameObject other)
    {
        if (Util.IsInLayer(other.gameObject, collidableMask))
        {
            DestroyThisGrenade();
            ImpactPlayer();
        }
    }

    void ImpactPlayer()
    {
        if (player != null)
        {
            player.CheckHitOrHidden(power, true, false);
        }
    }
}
