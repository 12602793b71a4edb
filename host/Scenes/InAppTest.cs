// "InAppTest": the billing test screen (no code loads it; `load InAppTest`). InAppDialog draws its
// buttons with OnGUI (`button "Item Shop (getSkuDetails)"`, `button getPurchases`, `button Consume`)
// and hears the billing plugin through the INABSListener object; it asks for the products of the
// in-app table. The billing stand-in answers unpaid.
using UnityEngine;

public static class InAppTestScene
{
    public const string NAME = "InAppTest";

    public static void Build()
    {
        GameObject listener = Make.Root("INABSListener");
        listener.AddComponent<INABSListener>();

        GameObject go = Make.Root("InAppDialog");
        InAppDialog dialog = go.AddComponent<InAppDialog>();
        dialog.products = new string[DataTableManager.Instance.GetIAPCount()];
        for (int i = 0; i < dialog.products.Length; i++)
            dialog.products[i] = DataTableManager.Instance.GetIAPInfo(i).m_ProductID;
        dialog.subscritions = new string[0];

        Make.Activate(listener, go);
    }
}
