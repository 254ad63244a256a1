/*
 * Enemy rocket that turns to face its target on each physics step and ends on impact. A hit on the
 * PlayerWall layer destroys it and damages the Player. A hit on the BulletWall layer only destroys
 * it, and only while enemy-object collision is enabled.
 */
using UnityEngine;

public class EnemyRocketHead : RocketHead
{
    protected LayerMask bulletWallMask;

    Player player;

    bool canCollideWithEnemyObject = true;

    public override void Awake()
    {
        base.Awake();
        player = FindObjectOfType<Player>();
    }

    public override void CreateCollidableMask()
    {
        // masks the hitlines are to collide against
        collidableMask = LayerMask.GetMask(new string[] { "PlayerWall" });
        bulletWallMask = LayerMask.GetMask(new string[] { "BulletWall" });
    }

    public void SetCallidableWithEnemyObject(bool canCollide)
    {
        // The default is true; false lets the rocket pass through BulletWall objects.
        this.canCollideWithEnemyObject = canCollide;
    }

    public override void FixedUpdate()
    {
        // Only re-aims; base.FixedUpdate is not called here.
        transform.LookAt(targetPosition);
    }

    public override void CheckHit(GameObject other)
    {
        if (Util.IsInLayer(other.gameObject, collidableMask))
        {
            DestroyThisRocket();
            ImpactPlayer();
        }
        else if(canCollideWithEnemyObject && Util.IsInLayer(other.gameObject, bulletWallMask)){
            DestroyThisRocket();
        }
    }

    void ImpactPlayer()
    {
        if (player != null)
        {
            player.CheckHitOrHidden(power, true, isHeavyRocket);
        }
    }
}
