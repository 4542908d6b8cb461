/*
 * Shows a store product's localized price on a button and buys it on click. On enable it looks up
 * Name in the purchaser's product list and, once the store is initialized and reports a non-empty
 * price, fills the price text; until then it retries every second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductButton : MonoBehaviour
{
    public string Name = null;
    public Text price = null;
    string productID = null;
    void OnEnable()
    {
        ReloadCost();
    }
    public bool UpdateData(string productName)
    {
        bool _resuilt = false;
        if (Purchaser.Instance == null)
        {
            return false;
        }
        foreach (ProductIAP pIAP in Purchaser.Instance.productIAP)
        {
            if (pIAP.Name == productName)
            {
                Name = productName;
                if (Purchaser.Instance.IsInitialized() && price != null)
                {
                    price.text = "Cost: ????";
                    string _cost = Purchaser.m_StoreController.products.WithID(pIAP.ID).metadata.localizedPriceString;
                    if (_cost != string.Empty)
                    {
                        price.text = "Cost: " + _cost;
                        _resuilt = true;
                    }

                }
                productID = pIAP.ID;
                break;
            }
        }
        return _resuilt;
    }
    void ReloadCost()
    {
        if (!UpdateData(Name))
        {
            // Retries until UpdateData succeeds, including while Purchaser.Instance is absent or
            // Name matches no product.
            Invoke("ReloadCost", 1.0f);
        }

    }
    public void OnClick()
    {
        // productID is set only after a matching product was found, so earlier clicks do nothing.
        if (Purchaser.Instance != null && !string.IsNullOrEmpty(productID))
        {
            Purchaser.Instance.BuyProductID(productID);
            if (transform.GetComponent<AudioSource>() != null)
            {
                transform.GetComponent<AudioSource>().Play();
            }
        }

    }
}
