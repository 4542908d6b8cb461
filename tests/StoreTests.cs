/*
 * Drives in-app purchases through the product buttons and Purchaser, and checks prices, failed and
 * paid purchases, and restores. Prices come from the catalogue written by TestGame.Start, so a
 * product left out of it shows "????". StandInStore.paysForTests decides the outcome. Left unset,
 * the purchases here fail and log OnPurchaseFailed lines. Once set, each grants its product
 * through the prefs and the scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Reads the price label of the named product button.
    /// </summary>
    static string Price(string button) => TestGame.Get<ProductButton>(button).price.text;

    [Fact]
    public void PricesAndUnpaidPurchases()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        // Only two products are priced, so the 5000-coin button shows "????".
        TestGame.Start("Coins=10", platform: "IPhonePlayer", catalogue: new[] { "com.game.coins1000;$0.99", "com.game.removeads;$1.99" });
        Assert.Equal(("Cost: $0.99", "Cost: $1.99", "Cost: ????"), (Price("BuyCoins1000"), Price("BuyRemoveAds"), Price("BuyCoins5000")));
        TestGame.Get<ProductButton>("BuyCoins1000").OnClick();
        TestGame.Get<ProductButton>("BuySpecial").OnClick();
        // With payments off, the two button clicks and the AutoBuy call each log a failure, naming
        // coins1000, special and coins5000 between them.
        TestGame.Get<Purchaser>("Purchaser").AutoBuy(ProductType.Consumable, 2000);
        EngineHost.Frame(0.1f);
        // On IPhonePlayer, RestoreIAP reports that it continues, and the prefs stay at 10 coins
        // with neither product granted.
        TestGame.Get<Purchaser>("Purchaser").RestoreIAP();
        Assert.Contains("RestorePurchases continuing: True", output.ToString());
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.game.coins1000'", output.ToString());
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.game.special'", output.ToString());
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.game.coins5000'", output.ToString());
        Assert.Equal((10, 0, 0), (PlayerPrefs.GetInt("Coins"), PlayerPrefs.GetInt("RemoveAd"), PlayerPrefs.GetInt("SpecialPack")));
    }

    [Fact]
    public void PaidPurchasesGrantTheirProducts()
    {
        TestGame.Start("Coins=10", ads: "Admob");
        var output = new StringWriter();
        Console.SetOut(output);
        StandInStore.paysForTests = true;
        TestGame.Get<ProductButton>("BuyCoins1000").OnClick();
        TestGame.Get<ProductButton>("BuyRemoveAds").OnClick();
        TestGame.Get<ProductButton>("BuySpecial").OnClick();
        EngineHost.Frame(0.1f);
        // Coins go 10 + 1000 + 2000 = 3010, so the special pack adds 2000 coins on top of the 1000
        // pack. Removing ads also removes the AdMob banner.
        Assert.Equal("3010", TestGame.Get<Text>("Coins").text);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("RemoveAd"), PlayerPrefs.GetInt("SpecialPack")));
        Assert.Contains("AdMob: banner banner-android removed", output.ToString());

        // The special pack unlocks and selects one weapon out of 3, 4 and 5. Its lock child hides
        // and only its button shows the selected mark, while weapon 1 stays locked. The preview
        // and the knife use that weapon's sprite, and the preview takes the button's rotation.
        int weapon = PlayerPrefs.GetInt("KnifeSel");
        Assert.Contains(weapon, new[] { 3, 4, 5 });
        Assert.Equal(1, PlayerPrefs.GetInt("KnifeSel" + weapon));
        Transform button = Scene.Find(weapon.ToString()).transform;
        Assert.False(button.GetChild(1).gameObject.activeSelf);
        Assert.Equal(new[] { weapon.ToString() }, button.parent.Cast<Transform>().Where(b => b.GetComponent<KnifeSel>().selectedMark.activeSelf).Select(b => b.name));
        Assert.True(Scene.Find("1").transform.GetChild(1).gameObject.activeSelf);
        Transform preview = Scene.Find("Preview").transform;
        Assert.Equal("Weapon" + weapon, preview.GetComponent<Image>().sprite.name);
        Assert.Equal(button.GetChild(0).localEulerAngles.z, preview.localEulerAngles.z);
        Assert.Equal("Weapon" + weapon, TestGame.Get<SpriteRenderer>("Knife").sprite.name);
    }

    [Fact]
    public void AppleRestoreGrantsPaidProductsOnce()
    {
        TestGame.Start(platform: "IPhonePlayer");
        StandInStore.paysForTests = true;
        Purchaser purchaser = TestGame.Get<Purchaser>("Purchaser");
        purchaser.BuyProductID("com.game.removeads");
        purchaser.BuyProductID("com.game.special");
        EngineHost.Frame(0.1f);
        // The prefs are cleared by hand so that the restore can be seen granting both products
        // again. The total of 4000 coins means the special pack's 2000 coins came twice.
        PlayerPrefs.SetInt("RemoveAd", 0);
        PlayerPrefs.SetInt("SpecialPack", 0);
        purchaser.RestoreIAP();
        Assert.Equal((1, 1, 4000), (PlayerPrefs.GetInt("RemoveAd"), PlayerPrefs.GetInt("SpecialPack"), PlayerPrefs.GetInt("Coins")));
        // A second restore grants nothing, so RemoveAd stays 0.
        PlayerPrefs.SetInt("RemoveAd", 0);
        purchaser.RestoreIAP();
        Assert.Equal(0, PlayerPrefs.GetInt("RemoveAd"));
    }
}
