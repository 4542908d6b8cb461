/*
 * Wraps Unity IAP in a persistent singleton: Awake keeps the first instance across scenes and
 * destroys later copies, and Start registers every configured product and initializes purchasing
 * with this object as listener. On success the controller and extensions are stored statically and
 * a restore is attempted, which on iOS and macOS sets allowRetore so a later RestoreIAP call can
 * reapply owned products. Completed purchases are matched to productIAP by id and applied by type
 * as coins, ad removal or the special pack, saved in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class Purchaser : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Static, so the store connection outlives any one instance; IsInitialized needs both this and
    /// the extension provider.
    /// </summary>
    public static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    public static Purchaser Instance;

    /// <summary>
    /// Public key passed to the Android store configuration.
    /// </summary>
    public string AndroidKey;

    /// <summary>
    /// Matched by ID in ProcessPurchase and RestoreIAP; Count is the coin amount for Normal
    /// products.
    /// </summary>
    public List<ProductIAP> productIAP;
    /// <summary>
    /// Weapon indices from which the special pack picks one at random.
    /// </summary>
    public List<int> listWeaponIAP;
    public GameObject containWeapon;
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        } ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(AndroidKey);
        foreach (ProductIAP p in productIAP)
        {
            // Each store is given the same product id.
            builder.AddProduct(p.ID, p.productType, new IDs
            {
                {p.ID, AppleAppStore.Name },
                {p.ID, GooglePlay.Name },
                {p.ID, FacebookStore.Name },
                {p.ID, WinRT.Name },
                {p.ID, AmazonApps.Name },
                {p.ID, TizenStore.Name },
                {p.ID, SamsungApps.Name },
                {p.ID, XiaomiMiPay.Name },
                {p.ID, MoolahAppStore.Name},
                {p.ID, MacAppStore.Name},
            });
        }
        // Completes asynchronously through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }
    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    /// <summary>
    /// Only logs when the store is not ready or the product is unknown or unavailable; otherwise
    /// the outcome arrives later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// The restore callback only sets allowRetore; reapplying purchases is left to RestoreIAP.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                allowRetore = true;
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Every successful initialization immediately attempts a restore.
        RestorePurchases();
    }

    /// <summary>
    /// Cleared after one RestoreIAP pass, so each restore allows one reapplication.
    /// </summary>
    private bool allowRetore = false;
    /// <summary>
    /// Reapplies ad removal and the special pack when a receipt exists and the matching flag is
    /// still 0; coin products are never restored.
    /// </summary>
    public void RestoreIAP()
    {
        if (allowRetore == false)
        {
            return;
        }
        for (int i = 0; i < productIAP.Count; i++)
        {
            if (productIAP[i].Type == ModificationType.RemoveAds)

            {
                if (Purchased(productIAP[i].ID) && PlayerPrefs.GetInt(Modules.keyRemoveAd, 0) == 0)
                {
                    AddRemoveAds();
                }
            }
            else if (productIAP[i].Type == ModificationType.Special)

            {
                if (Purchased(productIAP[i].ID) && PlayerPrefs.GetInt(Modules.keySpecial, 0) == 0)
                {
                    AddSpecial();
                }
            }
        }
        allowRetore = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Every matching entry is applied, so duplicate IDs grant more than once; the result is always
    /// Complete, marking the transaction finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        foreach (ProductIAP p in productIAP)
        {
            if (String.Equals(args.purchasedProduct.definition.id, p.ID, StringComparison.Ordinal))
            {
                switch (p.Type)
                {
                    case ModificationType.Normal:
                        AddCoin(p.Count);
                        break;
                    case ModificationType.RemoveAds:
                        AddRemoveAds();
                        break;
                    case ModificationType.Special:
                        AddSpecial();

                        break;

                }
            }
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
    /// <summary>
    /// Relies on list order; asking for 150 with Normal products of 100 and 500 coins buys the 500
    /// one.
    /// </summary>
    public void AutoBuy(ProductType type, int quantity)
    {
        foreach (ProductIAP item in productIAP)
        {
            if (item.productType == type && item.Count >= quantity)
            {
                BuyProductID(item.ID);
                break;
            }
        }
    }
    /// <summary>
    /// Needs a CoinScript in the scene to refresh the coin display.
    /// </summary>
    public void AddCoin(int number)
    {
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 0) + number);
        FindObjectOfType<CoinScript>().cointest();
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Sets the pack flag, adds 2000 coins, then unlocks and selects one random weapon.
    /// </summary>
    public void AddSpecial()
    {
        PlayerPrefs.SetInt(Modules.keySpecial, 1);
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 0) + 2000);


        FindObjectOfType<CoinScript>().cointest();
        int _indexWeapon = listWeaponIAP[UnityEngine.Random.Range(0, listWeaponIAP.Count)];

        PlayerPrefs.SetInt("KnifeSel" + _indexWeapon, 1);
        PlayerPrefs.SetInt("KnifeSel", _indexWeapon);

        // Finds the button named after the weapon, hides its second child, copies its icon to the
        // preview four levels up and refreshes every sibling's selection state.
        foreach (Transform child in containWeapon.transform)
        {
            if (child.name == _indexWeapon.ToString())
            {
                child.GetChild(1).gameObject.SetActive(false);
                child.parent.parent.parent.parent.GetChild(2).GetComponent<Image>().sprite = child.GetChild(0).GetComponent<Image>().sprite;
                child.GetComponent<ButtonManager>().UpdateRotateKnife(child.GetChild(0), child.parent.parent.parent.parent.GetChild(2));
                FindObjectOfType<KnifeScript>().KnifeSpriteChange();
                for (int i = 0; i < child.parent.childCount; i++)
                {
                    child.parent.GetChild(i).GetComponent<KnifeSel>().Check();
                }
                break;
            }

        }

        PlayerPrefs.Save();
    }
    public void AddRemoveAds()
    {
        PlayerPrefs.SetInt(Modules.keyRemoveAd, 1);
        FindObjectOfType<AdController>().removeBannerAd();
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Uses the store receipt flag; false before initialization.
    /// </summary>
    public bool Purchased(string ID)
    {
        if (m_StoreController != null)
        {
            return m_StoreController.products.WithID(ID).hasReceipt;
        }
        else
        {
            return false;
        }

    }
}
/// <summary>
/// Inspector entry for one product: display name, store ID, product type, effect type and coin
/// Count.
/// </summary>
[Serializable]
public class ProductIAP
{
    public string Name;
    public string ID;
    public UnityEngine.Purchasing.ProductType productType;
    public ModificationType Type;
    public int Count;
}
