using UnityEngine;

/// <summary>
/// Counts the stars shot in a round, up to a cap, and lets the weapon load buttons spend them.
/// </summary>
public class StarPickupAction : PickupAction
{
    /// <summary>
    /// Enough for one load of each weapon. At the cap no more stars spawn until some are spent.
    /// </summary>
    private int MAX_STAR_POINT = WeaponLogic.STAR_COUNT_FOR_MINIGUN_LOAD + WeaponLogic.STAR_COUNT_FOR_RPG_LOAD;

    private int starPoint;
    private WeaponLoadButton[] weaponLoadButtons;

    void Awake()
    {
        weaponLoadButtons = FindObjectsOfType<WeaponLoadButton>();
    }

    public override bool MaxCountPickedUp()
    {
        return starPoint >= MAX_STAR_POINT;
    }

    public override bool OnPickupHit()
    {
        // A star hit at the cap is not counted.
        if (starPoint < MAX_STAR_POINT)
        {
            starPoint++;
            NotifyStarPointChanged();
        }
        return true;
    }

    public override bool HasEnoughPickupPoint(int point)
    {
        return starPoint >= point;
    }

    public override bool ConsumePickupPoint(int point)
    {
        // Nothing is spent when the stars are short.
        if (!HasEnoughPickupPoint(point))
        {
            return false;
        }
        starPoint -= point;
        NotifyStarPointChanged();
        return true;
    }

    public override void Reset()
    {
        starPoint = 0;
        foreach (WeaponLoadButton weaponLoadButton in weaponLoadButtons)
        {
            weaponLoadButton.Reset();
        }
    }

    void NotifyStarPointChanged()
    {
        foreach (WeaponLoadButton weaponLoadButton in weaponLoadButtons)
        {
            weaponLoadButton.OnStarPointChanged(starPoint);
        }
    }
}
