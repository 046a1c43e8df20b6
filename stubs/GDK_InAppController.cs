// Stand-in for the store's billing: it answers unpaid, so nothing is granted and nothing is restored.
using UnityEngine;

public class GDK_InAppController
{
    public static readonly GDK_InAppController Instance = new GDK_InAppController();
    public void BuyInAppProduct(int index) => Debug.Log("Billing: product " + index + " was not paid");
    public void RestorePurchases() => Debug.Log("Billing: nothing to restore");
}
