// Stand-in for the Android native plugin's in-app billing classes (Stan's Assets style; the plugin and Google Play billing cannot
// be had here): every purchase answers unpaid on a later frame, the inventory is empty. Only a test may make a purchase pay.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class GooglePurchaseTemplate
{
    public string SKU { get; }
    public string OriginalJson { get; }
    internal GooglePurchaseTemplate(string sku, string originalJson) { SKU = sku; OriginalJson = originalJson; }
}

public class GoogleProductTemplate
{
    public string Title { get; }
    internal GoogleProductTemplate(string title) { Title = title; }
}

public class AndroidInventory
{
    public List<GooglePurchaseTemplate> Purchases { get; } = new List<GooglePurchaseTemplate>();
    public List<GoogleProductTemplate> Products { get; } = new List<GoogleProductTemplate>();
}

public class BillingResult
{
    internal const int Ok = 0, BillingUnavailable = 3;
    public int Response { get; }
    public string Message { get; }
    public GooglePurchaseTemplate Purchase { get; }
    public bool IsSuccess => Response == Ok;
    internal BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) { Response = response; Message = message; Purchase = purchase; }
    public override string ToString() => "BillingResult(Response " + Response + ", " + (IsSuccess ? "success" : "failure") + ")";
}

public class AndroidInAppPurchaseManager
{
    const string Unavailable = "Billing service unavailable on device";
    static AndroidInAppPurchaseManager client;
    static bool nextPurchasePays;
    public static AndroidInAppPurchaseManager Client => client ?? (client = new AndroidInAppPurchaseManager());
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    static AndroidInAppPurchaseManager()
    {
        Host.OnReset(() => { client = null; nextPurchasePays = false; ActionBillingSetupFinished = null; ActionProductPurchased = null; ActionRetrieveProducsFinished = null; });
    }

    // Not plugin API: a test's own hook. With true, the next Purchase pays; game code and the host never call it.
    public static void TestSetPurchaseResult(bool success) => nextPurchasePays = success;

    public AndroidInventory Inventory { get; } = new AndroidInventory();

    // The Play store's billing service is reached (the setup succeeds); what it then answers is above and below.
    public void Connect() => ServiceReplies.Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult(BillingResult.Ok, "Setup successful")));

    public void RetrieveProducDetails() => ServiceReplies.Later(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(BillingResult.BillingUnavailable, Unavailable)));

    public void Purchase(string sku)
    {
        bool pays = nextPurchasePays;
        nextPurchasePays = false;
        ServiceReplies.Later(() =>
        {
            BillingResult result;
            if (pays)
            {
                var json = JsonConvert.SerializeObject(new { productId = sku, purchaseState = 0 });
                var purchase = new GooglePurchaseTemplate(sku, json);
                Inventory.Purchases.Add(purchase);
                result = new BillingResult(BillingResult.Ok, "Purchase successful", purchase);
            }
            else result = new BillingResult(BillingResult.BillingUnavailable, Unavailable, new GooglePurchaseTemplate(sku, ""));
            ActionProductPurchased?.Invoke(result);
        });
    }
}
