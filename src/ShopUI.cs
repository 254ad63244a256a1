/*
 * Fills each price label with the store's price for its product id. If IAP is not initialized, the
 * labels keep their current text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopUI : MonoBehaviour {
    public IAPPriceText[]       iapPriceTextList;

    public void DisplayPriceText()
    {
        if( IAPManager.instance.IsInitialized() )
        {
            for(int i=0; i<iapPriceTextList.Length; ++i )
            {
                IAPPriceText priceText  = iapPriceTextList[i];
                string productId = priceText.productId;
                string detailPrice = IAPManager.instance.GetPrice(productId);
                // Each IAPPriceText must have a Text component on the same object.
                priceText.GetComponent<Text>().text = detailPrice;
            }
        }

    }
}
