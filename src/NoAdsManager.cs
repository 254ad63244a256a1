/*
 * Handles the no-ads purchase and restore buttons. It registers as the IAP listener and as the
 * message panel's listener. Before each message the current boss is hidden, and
 * OnMessagePanelClosed shows it again. The two click flags mean purchase or restore results only
 * show a message when this screen asked for them.
 */
using UnityEngine;
public class NoAdsManager : MonoBehaviour, IAPListener, MessagePanelListener
{
    /// <summary>
    /// Set when the user starts a purchase here, so OnPurchased can tell a requested purchase from
    /// one reported without a click.
    /// </summary>
    private bool                buyNoAdsClicked;
    private bool                restoreClieked;

    public MessagePanel         messagePanel;
    public LevelPageView        levelPageView;
    public NoAdsButton          noAdsButton;
    public RestoreButton        restoreButton;

    void Start()
    {
        IAPManager.instance.SetIAPListener(this);
        messagePanel.SetMessagePanelListener(this);
    }

    public void BuyNoAds()
    {
        if (IAPManager.instance.IsInitialized())
        {
            buyNoAdsClicked = true;

            IAPManager.instance.BuyNoAds();
        }
        else
        {
            ShowTryLaterMessage();
        }
    }

    private void ShowTryLaterMessage()
    {
        levelPageView.ShowCurrentBoss(false);
        // The second argument is the text used when no localized entry is found.
        string message  = LocalizationManager.instance.GetLocalizedText("iap_not_available", "It is not avaiable temporally. \n Please try again later.");
        string ok       = LocalizationManager.instance.GetLocalizedText("ok", "OK");

        MessagePanel.Builder builder = messagePanel.GetBuilder();

        builder.SetPositiveButton(ok, null).SetMessage(message).Show();
    }

    public void OnPurchased( string productId )
    {
        if( productId == IAPManager.NO_ADS ) 
        {
            // Saves the same flag NoAdsButton and RestoreButton check in Awake, so both stay
            // removed on later loads.
            PrefUtil.GetInstance().SetChallengeTheBossTicketPurchased();

            if( noAdsButton != null ) {
                noAdsButton.gameObject.SetActive(false);
            }

            if( restoreButton != null ) {
                restoreButton.gameObject.SetActive(false);
            }

            // A purchase reported without a click here still hides the buttons but shows no
            // message.
            if( buyNoAdsClicked || restoreClieked ) {
                levelPageView.ShowCurrentBoss(false);
                string message  = LocalizationManager.instance.GetLocalizedText("iap_no_ads_purchased", "No Ads will be displayed. \nPlease just enjoy your game.");
                string ok       = LocalizationManager.instance.GetLocalizedText("ok", "OK");

                MessagePanel.Builder builder = messagePanel.GetBuilder();

                builder.SetPositiveButton(ok, null).SetMessage(message).Show();
            }
        }
    }

    public void OnPurchaseFailed()
    {
        ShowTryLaterMessage();
    }

    public void OnMessagePanelClosed()
    {
        levelPageView.ShowCurrentBoss(true);
    }

    public void Restore()
    {
        restoreClieked  = true;
        IAPManager.instance.RestorePurchases();
    }

    public void OnRestoreFailed()
    {
        // The flag is cleared so a later failure that this screen did not request shows nothing.
        if( restoreClieked ) {
            restoreClieked  = false;

            levelPageView.ShowCurrentBoss(false);
            string message  = LocalizationManager.instance.GetLocalizedText("restore_failed", "You have no purchase history. If not please try later");
            string ok       = LocalizationManager.instance.GetLocalizedText("ok", "OK");

            MessagePanel.Builder builder = messagePanel.GetBuilder();

            builder.SetPositiveButton(ok, null).SetMessage(message).Show();
        }
    }
}
