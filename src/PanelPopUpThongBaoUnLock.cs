/*
 * Shows an unlock notice and logs its opening. Its second button sets the banner source, logs the
 * click, opens the parent info flow with index 1 and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelPopUpThongBaoUnLock : MonoBehaviour
{
    public GameObject popUp1;
    public GameObject popUp2;
    public Button buttonPopUp2;
    public Text textPopUp1;


    void Start()
    {
        UsingFirebaseAnalytic.instance.UnlockPopupOpen();
        buttonPopUp2.onClick.AddListener(OnClickButtonHocNgay);
    }

    void Update()
    {

    }

    public void OnClickPanelUnlock()
    {
        // Closing stops the effects and music before the popup is destroyed.
        SoundManager.instance.StopfxMusic();
        Destroy(gameObject);
    }

    private void OnClickButtonHocNgay()
    {
        APIRequest.source_banner = "popupCorona";
        UsingFirebaseAnalytic.instance.UnlockPopupClick();
        HomeManager.instance.OnClickInfoParent(1);
        Destroy(gameObject);
    }
}
