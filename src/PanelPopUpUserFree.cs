/*
 * Picks between a one-button and a two-button layout. It records which variant was shown in
 * APIRequest.source_banner, which later purchase flows can read.
 */
using UnityEngine;

public class PanelPopUpUserFree : MonoBehaviour
{
    public GameObject BtnHocThuMienPhi;
    public GameObject BtnMuaGoiCuoc;

    public bool isShowBtnHocThuMienPhi;

    void Start()
    {
        if (isShowBtnHocThuMienPhi)
        {
            APIRequest.source_banner = "popup2button";
            BtnHocThuMienPhi.SetActive(true);
            BtnMuaGoiCuoc.SetActive(false);
        }
        else
        {
            APIRequest.source_banner = "popup1button";
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Only closes the popup.
    /// </summary>
    public void OnClickHocThuMienPhi()
    {

        Destroy(gameObject);
    }

    public void OnClickMuaGoiCuoc()
    {
        HomeManager.instance.OnClickButtonKhuyenMai(true);
        Destroy(gameObject);
    }
}
