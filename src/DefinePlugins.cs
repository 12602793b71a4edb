using UnityEngine;
using System.Runtime.InteropServices;
using Prime31;
using DefineBuddy;

/// <summary>
/// Thin wrappers over native iOS store and Game Center calls; every wrapper checks the platform
/// first so editor and other builds never reach the native symbols.
/// </summary>
public class DefinePlugins
{
    //////////////////////////////////////////////////////////////////////////////////////////////////////////
    //
    // Native Game Center functions callable directly on this class.
    //

    public delegate void completionVerification_handler( string param );

    /// <summary>
    /// Native symbols resolved from the app binary; calling one off iOS would fail, hence the
    /// platform guards below.
    /// </summary>
    [DllImport("__Internal")]
    static extern private void _authenticateGameCenterPlayer( completionVerification_handler handler );

    /// <summary>
    /// Numeric values must match the ints returned by _StateCurrentInApp, since the result is cast
    /// directly.
    /// </summary>
    public enum IAPType
    {
        None,           // 0
        Purchaing,      // 1
        Complete,       // 2
        Restored,       // 3
        Failed          // 4
    }

    [DllImport("__Internal")]
    static extern private void _BuyInApp(string productID);

    [DllImport("__Internal")]
    static extern private void _ProductPrice(string productID);

    [DllImport("__Internal")]
    static extern private void _BuyInAppEnd();

    [DllImport("__Internal")]
    static extern private int _StateCurrentInApp();
    
    [DllImport("__Internal")]
    static extern private string _GetReceipt();

    [DllImport("__Internal")]
    static extern private string _GetProductPrice();

    /// <summary>
    /// Does nothing off iOS, so the handler is never invoked there.
    /// </summary>
    public static void authenticateGameCenterPlayer( completionVerification_handler handler )
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("Start authentication");

            _authenticateGameCenterPlayer( handler );
        }
    }

    /// <summary>
    /// Returns true only when the request was handed to native code; the purchase result arrives
    /// later and is read with StateCurrentInApp.
    /// </summary>
    public static bool BuyInApp(string productID)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _BuyInApp(productID);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only starts the price request; the price is read afterwards with GetProductPrice.
    /// </summary>
    public static bool ProductPrice(string productID)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _ProductPrice(productID);
            return true;
        }

        return false;
    }
    // BuyInAppEnd
    public static bool BuyInAppEnd()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _BuyInAppEnd();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Off iOS this always reports None.
    /// </summary>
    public static IAPType StateCurrentInApp()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return (IAPType)_StateCurrentInApp();
        }

        return IAPType.None;
    }

    /// <summary>
    /// Returns an empty string off iOS, so callers cannot tell "no receipt" from "not iOS" by the
    /// value alone.
    /// </summary>
    public static string GetReceipt()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            DebugLog.m("Start Get Receipt ");
            return _GetReceipt();
        }

        return string.Empty;
    }

    public static string GetProductPrice()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            DebugLog.m("Start Get Price ");
            return _GetProductPrice();
        }

        return string.Empty;
    }
}
