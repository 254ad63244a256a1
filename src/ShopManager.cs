/*
 * Runs the coin shop. It opens the menu when IAP is ready, starts purchases and rewarded ads, and
 * credits the results. Purchase and ad callbacks add coins to the saved balance, save it, and
 * update the balance text. After a short delay, StartPurchaseEffect plays the particle effect and
 * counts the balance up from prevStarCoin to chargedStarCoin. No-ads purchases only hide the
 * button and set a flag.
 */
using System;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ShopManager : BackButtonHandleBehavior, IAPListener, ADListener
{
    public ShopUI               shopMenu;
    public Text                 remainStarCoinText;
    public ParticleSystem       purchaseEffect;
    public StarCoinChargeAnimation  starCoinChargeAnimation;
    public MessagePanel         messagePanel;
    public GameObject           noAdsButton;
    public AudioSource          clickAudio;

    /// <summary>
    /// prevStarCoin and chargedStarCoin hold the balance before and after the latest credit, for
    /// StartPurchaseEffect to animate between.
    /// </summary>
    private int                 prevStarCoin;
    private int                 chargedStarCoin;
    private bool                tryBuyNoAds;
    private float               BUTTON_SOUND_DURATION   = 0.3f;

    // Use this for initialization
    void Start() 
    {
        LoadSavedData();

        IAPManager.instance.SetIAPListener(this);

        if( PrefUtil.GetInstance().IsNoAdsPurchased() ) {
            noAdsButton.SetActive(false);
        }
        else {
            noAdsButton.SetActive(true);
        }
    }

    public override bool HandleBackButton()
    {
        // Back always counts as handled: it closes the open menu, or else loads the main menu
        // scene.
        if( shopMenu.gameObject.activeSelf ) {
            HideMenu();

            return true;
        }
        else {
            LevelUtil.instance.LoadScene("A1_MainMenu", null);

            return true;
        }
    }

    private void LoadSavedData()
    {
        int remainCoin  = PrefUtil.GetInstance().GetTotalPoint();
        remainStarCoinText.text     = remainCoin.ToString();
    }

    public void ShowShopMenu()
    {
        if (IAPManager.instance.IsInitialized())
        {
            shopMenu.gameObject.SetActive(true);
            shopMenu.DisplayPriceText();
        }
        else
        {
            string message  = LocalizationManager.instance.GetLocalizedText("iap_not_available", "Purchase is not avaiable temporally. \n Please try again later.");
            string ok       = LocalizationManager.instance.GetLocalizedText("ok", "OK");

            MessagePanel.Builder builder = messagePanel.GetBuilder();

            builder.SetPositiveButton(ok, null).SetMessage(message).Show();
        }
    }

    public void HideMenu()
    {
        shopMenu.gameObject.SetActive(false);
    }

    public void OnClickBuyStarCoin100()
    {
        clickAudio.Play();
        // Starts the purchase by name after BUTTON_SOUND_DURATION so the click sound plays first.
        Invoke("BuyStarCoin100", BUTTON_SOUND_DURATION);
    }

    public void OnClickBuyStarCoin200()
    {
        clickAudio.Play();
        Invoke("BuyStarCoin200", BUTTON_SOUND_DURATION);
    }

    public void OnClickBuyStarCoin300()
    {
        clickAudio.Play();
        Invoke("BuyStarCoin300", BUTTON_SOUND_DURATION);
    }

    public void OnClickBuyNoAds()
    {
        clickAudio.Play();
        Invoke("BuyNoAds", BUTTON_SOUND_DURATION);
    }

    public void BuyStarCoin100()
    {
        IAPManager.instance.BuyStarCoin100();
    }
    public void BuyStarCoin200()
    {
        IAPManager.instance.BuyStarCoin200();
    }
    public void BuyStarCoin300()
    {
        IAPManager.instance.BuyStarCoin300();
    }

    public void BuyNoAds()
    {
        // Lets OnNoAdsPurchased show a confirmation only for a purchase started from this shop.
        tryBuyNoAds = true;
        IAPManager.instance.BuyNoAds();
    }

    public void OnPurchased( string productId )
    {
        if( productId == IAPManager.NO_ADS ) {
            OnNoAdsPurchased();
            return ;
        }

        int remainCoin  = PrefUtil.GetInstance().GetTotalPoint();
        prevStarCoin       = remainCoin;

        // A product id that matches none of these adds nothing, so the balance is unchanged and
        // the effect is skipped.
        if( productId == IAPManager.STAR_COIN_100 ) {
            remainCoin  += IAPManager.REAL_VALUE_START_COIN_100;
        }
        else if( productId == IAPManager.STAR_COIN_200 ) {
            remainCoin  += IAPManager.REAL_VALUE_START_COIN_200;
        }
        else if( productId == IAPManager.STAR_COIN_300 ) {
            remainCoin  += IAPManager.REAL_VALUE_START_COIN_300;
        }
        PrefUtil.GetInstance().SetTotalPoint(remainCoin);
        PrefUtil.GetInstance().Save();

        HideMenu();
        remainStarCoinText.text     = remainCoin.ToString();
        chargedStarCoin             = remainCoin;
        // Plays the effect only when coins were actually added.
        if( prevStarCoin < chargedStarCoin ) {
            Invoke("StartPurchaseEffect", 0.2f);
        }
    }

    public void OnPurchaseFailed()
    {

    }

    private void StartPurchaseEffect()
    {
        purchaseEffect.gameObject.SetActive(true);
        purchaseEffect.Play();

        Invoke("HidePurchaseEffect", 2.0f);

        starCoinChargeAnimation.StartChargeAnimation(prevStarCoin, chargedStarCoin);
    }

    private void HidePurchaseEffect()
    {
        purchaseEffect.Stop();
        purchaseEffect.gameObject.SetActive(false);
    }

    private void OnNoAdsPurchased()
    {
        noAdsButton.SetActive(false);

        // Only the first report sets the flag. A report without a click in this shop is recorded
        // silently.
        if( !PrefUtil.GetInstance().IsNoAdsPurchased() ) {
            PrefUtil.GetInstance().SetNoAdsPurchased();

            if( tryBuyNoAds ) {
                string message  = LocalizationManager.instance.GetLocalizedText("iap_no_ads_purchased", "No Ads will be displayed. \nPlease just enjoy your game.");
                string ok       = LocalizationManager.instance.GetLocalizedText("ok", "OK");

                MessagePanel.Builder builder = messagePanel.GetBuilder();

                builder.SetPositiveButton(ok, null).SetMessage(message).Show();
            }
        }
    }

    public void ShowRewardAd()
    {
        // When no ad is ready, shows a message instead and does not start the ad.
        if (!Advertisement.IsReady())
        {
            string message  = LocalizationManager.instance.GetLocalizedText("ad_not_available", "Advertisement is not avaiable temporally. \n Please try again later.");
            message         = message.Replace(" ", " ");
            string ok       = LocalizationManager.instance.GetLocalizedText("ok", "OK");

            MessagePanel.Builder builder = messagePanel.GetBuilder();

            builder.SetPositiveButton(ok, null).SetMessage(message).Show();

            return;
        }
        // Passes this shop as the ADListener, so the result comes back to OnAdResult.
        LevelUtil.instance.GetAdManager().ShowAd(false, this);
    }

    public void ShowNormalAd()
    {
    }

    public void OnAdResult( ShowResult result )
    {
        // Only a finished ad adds coins. For example, a balance of 250 becomes 350, and the effect
        // counts from 250 to 350.
        if( result == ShowResult.Finished ) {
            int remainCoin  = PrefUtil.GetInstance().GetTotalPoint();
            prevStarCoin       = remainCoin;

            remainCoin  += 100;
            PrefUtil.GetInstance().SetTotalPoint(remainCoin);
            PrefUtil.GetInstance().Save();

            chargedStarCoin             = remainCoin;
            remainStarCoinText.text     = remainCoin.ToString();
        }

        // The menu closes whether or not the ad finished.
        HideMenu();

        // Only a finished ad's grant starts the effect.
        if( result == ShowResult.Finished && prevStarCoin < chargedStarCoin ) {
            Invoke("StartPurchaseEffect", 0.2f);
        }
    }

    public void OnRestoreFailed()
    {
        
    }
}
