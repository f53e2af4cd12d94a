using SmartLocalization;
using UnityEngine;

public class WalletElement : MonoBehaviour
{
    private AndroidJavaObject aObj;
    private string walletElement;
    public WalletElement(string walletElement)
    {
#if UNITY_ANDROID
        aObj = new AndroidJavaObject("com.vmax.unity.plugin.android.WalletElementPlugin", walletElement);
        this.walletElement = walletElement;
#endif
    }
    public void setWalletListener()
    {
#if UNITY_ANDROID
        aObj.Call("setWalletListener");
#endif
    }

    public void setCallbackHandlerName(string callbackHandlerName)
    {
#if UNITY_ANDROID
        aObj.Call("setCallbackHandlerName", callbackHandlerName);
#endif
    }

    public void getTotalVirtualCurrency()
    {
#if UNITY_ANDROID
        aObj.Call("getTotalVirtualCurrency");
#endif
    }

    public void awardVirtualCurrency(string currency)
    {
#if UNITY_ANDROID
        aObj.Call("awardVirtualCurrency", currency);
#endif
    }

    public void spendVirtualCurrency(string currency)
    {
#if UNITY_ANDROID
        aObj.Call("spendVirtualCurrency", currency);
#endif
    }

    public void setCurrencyIcon(string drawableIconName)
    {
#if UNITY_ANDROID
        aObj.Call("setCurrencyIcon", drawableIconName);
#endif
    }
}
