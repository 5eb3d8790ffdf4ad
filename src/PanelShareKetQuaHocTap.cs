/*
 * Copies the avatar, name and six score texts from PanelKetQuaHocTap into a share card when
 * enabled. Sharing logs the stats, requests a share image for the stored user and profile ids, and
 * passes the returned path to the native share sheet.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelShareKetQuaHocTap : MonoBehaviour
{
    public Image iconAvatar;
    public TMP_Text name;
    public TMP_Text textDiemTuanBaiHoc;
    public TMP_Text textDiemTuanTuVung;
    public TMP_Text textDiemTuanMauCau;
    public TMP_Text textDiemTongBaiHoc;
    public TMP_Text textDiemTongTuVung;
    public TMP_Text textDiemTongMauCau;

    void OnEnable()
    {
        // The card keeps its own sprite when the source has none.
        if (PanelKetQuaHocTap.instance.imgAvarta.GetComponent<Image>().sprite != null)
        {
            iconAvatar.sprite = PanelKetQuaHocTap.instance.imgAvarta.GetComponent<Image>().sprite;
        }
        name.text = PanelKetQuaHocTap.instance.textName.text;
        textDiemTuanBaiHoc.text = PanelKetQuaHocTap.instance.textDiemTuanBaiHoc.text;
        textDiemTuanTuVung.text = PanelKetQuaHocTap.instance.textDiemTuanTuVung.text;
        textDiemTuanMauCau.text = PanelKetQuaHocTap.instance.textDiemTuanMauCau.text;
        textDiemTongBaiHoc.text = PanelKetQuaHocTap.instance.textDiemTongBaiHoc.text;
        textDiemTongTuVung.text = PanelKetQuaHocTap.instance.textDiemTongTuVung.text;
        textDiemTongMauCau.text = PanelKetQuaHocTap.instance.textDiemTongMauCau.text;
    }

    public void OnClickKhoeNgay()
    {
        // int.Parse and double.Parse throw FormatException if those UI texts are not plain
        // numbers, and the share request below would then not start.
        UsingFirebaseAnalytic.instance.StatisticalShare(PanelKetQuaHocTap.instance.LevelHienTai.text, int.Parse(PanelKetQuaHocTap.instance.textBaiHocHoanThanh.text), double.Parse(PanelKetQuaHocTap.instance.textDiemTrungBinh.text));
        // PlayerPrefs returns -1 when an id key is missing, so "-1" is sent in that case.
        StartCoroutine(APIRequest.instance.ApiGetImageShare(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString(), PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString(), Callback));
    }

    private void Callback(bool callback)
    {
        if (callback)
        {
            // On success, the image path is shared as text.
            new NativeShare().SetText(APIRequest.instance.dataShareImage.image_path).Share();
        }
        else
        {
            Debug.Log("AAAAAA");
        }
    }
}
