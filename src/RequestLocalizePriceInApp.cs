using UnityEngine;
using System.Collections;

/// <summary>
/// Asks the store for the local price of every in-app product (the IAP table's product IDs) while
/// logging in. The prices are kept in PlayerPrefs under the product ID (InAppAndroidMng does it on
/// Android, this class on iOS); comGetPrice shows them and falls back to the table's US price.
/// Other platforms have no store, so nothing is asked.
/// </summary>
public class RequestLocalizePriceInApp : SingletonMonoBehaviour<RequestLocalizePriceInApp>
{
    /// <summary>
    /// Ends when the store has answered: on Android when the sku details came or failed, on iOS
    /// when each price has been read.
    /// </summary>
    public IEnumerator CallRequestLocalizePrice()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            InAppAndroidMng.Instance.Init();

            while (InAppAndroidMng.Instance.isSetup() == false)
            {
                yield return null;
            }

            InAppAndroidMng.Instance.GetSkuDetail();

            while (InAppAndroidMng.Instance.GetStateSkuDetail() == InAppAndroidMng.SkuDetailState.None)
            {
                yield return null;
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            int iCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPCount();
            for (int i = 0; i < iCount; i++)
            {
                string productID = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo(i).m_ProductID;

                // The native call only starts the request; the price is read once it has come.
                DefinePlugins.ProductPrice(productID);

                string price = DefinePlugins.GetProductPrice();
                while (string.IsNullOrEmpty(price))
                {
                    yield return null;
                    price = DefinePlugins.GetProductPrice();
                }

                PlayerPrefs.SetString(productID, price);
            }
        }

        yield return null;
    }
}
