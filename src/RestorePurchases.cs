/*
 * Keeps the restore-purchases button only on iPhone and macOS players, where Start leaves it
 * active. A click forwards to IAPManager.instance, which must already exist.
 */
using UnityEngine;

public class RestorePurchases : MonoBehaviour
{
    void Start()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer &&
            Application.platform != RuntimePlatform.OSXPlayer)
        {
            //Use buttom Restore purchase for IOS
            gameObject.SetActive(false);
        }
    }

    public void ClickRestorePurchaseButton()
    {
        IAPManager.instance.RestorePurchases();
    }
}
