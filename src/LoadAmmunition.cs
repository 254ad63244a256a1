/*
 * Spends star coins to add a fixed batch of bullets to one weapon, animating the counts over
 * several frames. StartLoadAmmunition reads the saved balance and opens the shop if it is too low.
 * Otherwise it fixes the target bullet count and coin balance up front. Update then calls
 * AddingBullets every LOAD_INTERVAL seconds to step the on-screen numbers, and FinishLoadBullets
 * saves the targets once the shown bullet count reaches them.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadAmmunition : MonoBehaviour
{
    public  WeaponType      weaponType;
    public  int             ONE_TIME_SPEND_STARCOIN_COUNT;
    public  int             ONE_TIME_LOAD_BULLET_COUNT;

    public  Text            remainStarCoinText;
    public  Text            oneTimeSpendStarCoinText;
    public  Text            oneTimeLoadBulletCountText;
    public  Text            loadedBulletCountText;
    public  StarCoinSpendAnimation starCoinSpendAnimation;
    public  AudioSource     loadingSound;
    public  ImagePumpingScaleAnimation  weaponImageAnimation;
    public  Button          otherWeaponLoadButton;

    protected bool  startLoading;
    protected int   remainStarCoin;
    protected int   animatingBulletCount;
    protected int   targetBulletCount;
    protected int   targetStarCoin;

    private int         bulletAddCountPerOnceAnimation;
    private int         bulletStarCoinPrice;
    private float   loadTimer;

    private float   LOAD_INTERVAL   = 0.05f;
	// Use this for initialization
	void Start () 
    {
        // Integer division gives the coin price per bullet: 30 coins for 10 bullets is 3, and 31
        // for 10 is also 3. ONE_TIME_LOAD_BULLET_COUNT must be nonzero.
        bulletStarCoinPrice     = ONE_TIME_SPEND_STARCOIN_COUNT / ONE_TIME_LOAD_BULLET_COUNT;

        // Minigun loads step 5 bullets per tick and others step 1, so a 100-bullet minigun load
        // takes 20 ticks instead of 100.
        if( weaponType == WeaponType.Minigun ) {
            bulletAddCountPerOnceAnimation  = 5;
        }
        else {
            bulletAddCountPerOnceAnimation  = 1;
        }

        oneTimeSpendStarCoinText.text   = ONE_TIME_SPEND_STARCOIN_COUNT.ToString();
        oneTimeLoadBulletCountText.text = ONE_TIME_LOAD_BULLET_COUNT.ToString();

        animatingBulletCount    = WeaponManager.instance.GetRemainBulletCount(weaponType);
        UpdateLoadedBulletCountText();
    }

    void LoadSavedData()
    {
    }

    // Update is called once per frame
    void Update () 
    {
	    if( startLoading ) 
        {
            // The timer is reset before the step runs, so AddingBullets fires at most once per
            // frame, about once every LOAD_INTERVAL seconds.
            if( loadTimer <= 0 ) 
            {
                loadTimer   = LOAD_INTERVAL;
                AddingBullets();
            }

            loadTimer   -= Time.deltaTime;
        }
	}

    public void StartLoadAmmunition()
    {
        // Ignores repeat clicks so the targets are not recomputed while a load is animating.
        if( startLoading ) {
            return ;
        }

        remainStarCoin  = PrefUtil.GetInstance().GetTotalPoint();
        Debug.Log("remain " + remainStarCoin);

        if( remainStarCoin < ONE_TIME_SPEND_STARCOIN_COUNT ) {
            ShopManager manager = FindObjectOfType<ShopManager>();
            if( manager != null ) {
                manager.ShowShopMenu();
            }
            return ;
        }

        // Keeps the other weapon's load from starting until FinishLoadBullets turns this back on.
        otherWeaponLoadButton.enabled   = false;

        loadTimer           = LOAD_INTERVAL;
        animatingBulletCount   = WeaponManager.instance.GetRemainBulletCount(weaponType);
        // Targets come from saved values here; AddingBullets only moves the displayed numbers
        // toward them.
        targetBulletCount      = animatingBulletCount + ONE_TIME_LOAD_BULLET_COUNT; 
        targetStarCoin      = remainStarCoin - ONE_TIME_SPEND_STARCOIN_COUNT;
        startLoading        = true;

        loadingSound.Play();
        starCoinSpendAnimation.StartSpendCoinAnimation(loadedBulletCountText.transform.position);
    }

    void AddingBullets()
    {
        // The finish runs on the tick after the last add. With a step of 5 the shown count can
        // pass the target, but only targetBulletCount is saved.
        if( animatingBulletCount >= targetBulletCount ) {
            FinishLoadBullets();
            return ;
        }

        remainStarCoin  -= bulletStarCoinPrice * bulletAddCountPerOnceAnimation;
        remainStarCoinText.text = remainStarCoin.ToString();

        animatingBulletCount    += bulletAddCountPerOnceAnimation;
        UpdateLoadedBulletCountText();


        AnimateLoadAmmunitionEffect();
    }

    void FinishLoadBullets()
    {
        startLoading    = false;
        starCoinSpendAnimation.StopSpendCoinAnimation();
        loadingSound.Stop();

        // Only the precomputed targets are persisted, not the stepped display values, so the saved
        // balance drops by exactly ONE_TIME_SPEND_STARCOIN_COUNT.
        WeaponManager.instance.SetRemainBulletCount(weaponType, targetBulletCount);
        PrefUtil.GetInstance().SetOnceLoadAmmunition();
        PrefUtil.GetInstance().SetTotalPoint(targetStarCoin);
        PrefUtil.GetInstance().Save();

        otherWeaponLoadButton.enabled   = true;
    }

    void UpdateLoadedBulletCountText()
    {
        loadedBulletCountText.text  = animatingBulletCount.ToString();
    }

    void AnimateLoadAmmunitionEffect()
    {
        weaponImageAnimation.AnimateOnce(LOAD_INTERVAL, 1.05f);
    }
}
