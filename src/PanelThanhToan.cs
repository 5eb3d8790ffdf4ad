/*
 * Drives a four-step purchase panel for course packages. On start it asks the server for the
 * package list of the saved user, fills the campaign texts and policy lines, and creates one
 * button per package while all package images download in parallel. Picking a package moves from
 * Step1 to Step2 and stores its ID, name and price. The payment method chosen next opens Step3 (an
 * order form sent through APIRequest.ApiBuyPackage), Step4 (bank details) or an in-app purchase.
 * The Escape key steps back through whichever step is visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class PanelThanhToan : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently woken panel is the one that popups such as PopUpThanhToan
    /// call back into.
    /// </summary>
    public static PanelThanhToan instance;
    public GameObject Step1;
    public GameObject Step2;
    public GameObject Step3;
    public GameObject Step4;
    public GameObject[] listGoiStep2;
    public InputField inputDangNhap;
    public InputField inputSoDienThoai;
    public InputField inputDiaChi;
    public TMP_Text textErrorStep3;
    public Sprite[] imgIcon;
    public GameObject btnGoiCuocPrefab;
    /// <summary>
    /// Server ID of the chosen package; it selects the in-app product and is sent with the order.
    /// </summary>
    private int mPackageId;
    public Sprite[] listIconThanhToan;
    public GameObject PopUpThanhToanPrefab;
    public GameObject NhapMaKichHoatPrefab;
    public TMP_Text textSDT;
    public Button btnXacNhan;
    public TMP_Text text1Step4;
    public TMP_Text text2Step4;
    private string mName;
    /// <summary>
    /// Price text of the chosen package with the đ sign removed, for example "199,000".
    /// </summary>
    private string mPrice;
    public TMP_Text nameCampain;
    public TMP_Text descriptionCampain;
    public Image image;
    public TMP_Text policy1;
    public TMP_Text policy2;
    public TMP_Text policy3;
    public GameObject GoiCuocParent;
    public GameObject uniWebview;
    public TMP_Text TextGoi;
    public GameObject COD;
    public GameObject ChuyenKhoan;
    public GameObject CoMaKH;
    /// <summary>
    /// Holds one sprite slot per package index; LoadImage fills the slots in whatever order the
    /// downloads finish.
    /// </summary>
    private Sprite[] _arrSprite;
    private List<GameObject> listObjGoiCuoc = new List<GameObject>();
    /// <summary>
    /// Counts finished package image downloads; delayGoiCuoc waits until it equals the package
    /// count.
    /// </summary>
    private int totalFileGoiCuoc;

    void Start()
    {
        // The ID is -1 when no user is saved, and it is still sent as "-1".
        int mUserID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);

        StartCoroutine(APIRequest.instance.ApiGetListPackage(mUserID.ToString(), CallbackListPackage));
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Step1 is checked first, so Escape there closes the whole panel. Step4 opens without
            // hiding Step2, so while both are visible Escape takes the Step2 branch.
            if (Step1.activeSelf == true)
            {
                OnClickBackStep(0);
            }
            else if (Step2.activeSelf)
            {
                OnClickBackStep(1);
            }

            else if (Step3.activeSelf)
            {
                OnClickBackStep(2);
            }

            else if (Step4.activeSelf)
            {
                OnClickOk();
            }
        }
    }

    /// <summary>
    /// A false callback leaves the panel empty. Only the first campaign entry is ever read.
    /// </summary>
    public void CallbackListPackage(bool callback)
    {
        if (callback == true)
        {
            nameCampain.text = APIRequest.instance.dataPackage.campain[0].name;
            descriptionCampain.text = APIRequest.instance.dataPackage.campain[0].description;
            for (int i = 0; i < APIRequest.instance.dataPackage.campain[0].policy.Count; i++)
            {
                if(!string.IsNullOrEmpty(APIRequest.instance.dataPackage.campain[0].policy[i].value))
                {
                    // Policy id 0 fills policy1 and id 1 fills policy2; any other id goes to
                    // policy3, so a later entry of that kind overwrites an earlier one.
                    if(APIRequest.instance.dataPackage.campain[0].policy[i].id == 0)
                    {
                        policy1.gameObject.SetActive(true);
                        policy1.text = APIRequest.instance.dataPackage.campain[0].policy[i].value;
                    }
                    else if(APIRequest.instance.dataPackage.campain[0].policy[i].id == 1)
                    {
                        policy2.gameObject.SetActive(true);
                        policy2.text = APIRequest.instance.dataPackage.campain[0].policy[i].value;
                    }
                    else
                    {
                        policy3.gameObject.SetActive(true);
                        policy3.text = APIRequest.instance.dataPackage.campain[0].policy[i].value;
                    }
                }
               
                
            }
            // The campaign image path is used as given, whereas package image paths get the
            // LocalPathUtils.domain prefix.
            if(!string.IsNullOrEmpty( APIRequest.instance.dataPackage.campain[0].image_path))
            {
                StartCoroutine(LoadImageCampain(APIRequest.instance.dataPackage.campain[0].image_path));
            }

            // The array is sized before any download starts, so every coroutine can write into its
            // own index.
            _arrSprite = new Sprite[APIRequest.instance.dataPackage.data.Count];
            for (int i = 0; i < APIRequest.instance.dataPackage.data.Count; i++)
            {
                StartCoroutine(LoadImage(_arrSprite, LocalPathUtils.domain + APIRequest.instance.dataPackage.data[i].imagePath, i));
                GameObject pPacakge = Instantiate(btnGoiCuocPrefab, GoiCuocParent.transform);
                listObjGoiCuoc.Add(pPacakge);
                pPacakge.GetComponent<GoiCuoc>().Title.text = APIRequest.instance.dataPackage.data[i].name;
                // The "0,0" format inserts the culture's group separator. For example, 199000
                // becomes "199,000đ" under a comma-grouping culture.
                pPacakge.GetComponent<GoiCuoc>().Price.text = APIRequest.instance.dataPackage.data[i].price.ToString("0,0") + "đ";
                pPacakge.GetComponent<GoiCuoc>().packageId = (int)APIRequest.instance.dataPackage.data[i].id;
                // Only the button at index 1, the second package, shows its TietKiemNhat marker.
                if (i == 1)
                {
                    pPacakge.GetComponent<GoiCuoc>().TietKiemNhat.gameObject.SetActive(true);
                }
                // The lambda captures this iteration's pPacakge, so each button reports its own
                // package. The title and price are read from the button's text at click time.
                pPacakge.GetComponent<GoiCuoc>().btnGoiCuoc.onClick.AddListener(() =>
                {
                    OnClickGoiHoc(pPacakge.GetComponent<GoiCuoc>().Title.text, pPacakge.GetComponent<GoiCuoc>().Price.text, pPacakge.GetComponent<GoiCuoc>().packageId);
                });
            }

            StartCoroutine(delayGoiCuoc());
        }
    }

    private IEnumerator delayGoiCuoc()
    {
        // The wait ends only once every LoadImage has incremented the counter, so the loop below
        // never reads an unfilled slot.
        yield return new WaitUntil(() => totalFileGoiCuoc == APIRequest.instance.dataPackage.data.Count);
        for (int i = 0; i < APIRequest.instance.dataPackage.data.Count; i++)
        {
            // Buttons and sprites were created in the same index order, so slot i belongs to
            // button i. Each button's first child holds its image.
            listObjGoiCuoc[i].transform.GetChild(0).GetComponent<Image>().sprite = _arrSprite[i];
            listObjGoiCuoc[i].transform.GetChild(0).GetComponent<Image>().SetNativeSize();
        }
    }

    IEnumerator LoadImageCampain(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            Texture2D t = new Texture2D(1, 1);
            www.LoadImageIntoTexture(t);
            // The sprite covers the whole texture, with its pivot at the centre.
            Sprite sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), Vector2.one / 2);
            image.sprite = sprite;
            sprite = null;
            t = null;
        }
    }


    public void OnClickGoiHoc(string name, string price, int id)
    {
        Step1.SetActive(false);
        Step2.SetActive(true);
        // Ids 1 and 2 get fixed study durations; any other id gets the third text.
        if (id == 1)
        {
            TextGoi.text = "Thời gian học: 3 tháng";
        }
        else if (id == 2)
        {
            TextGoi.text = "Thời gian học: 1 năm";
        }
        else
        {
            TextGoi.text = "Thời gian học: Trọn đời";
        }
        // The Step2 image is picked by id - 1, so id 2 shows the second package's image.
        Step2.transform.GetChild(1).GetChild(2).GetComponent<Image>().sprite = _arrSprite[id-1];
        Step2.transform.GetChild(1).GetChild(2).GetComponent<Image>().SetNativeSize();
        listGoiStep2[0].transform.GetChild(0).GetComponent<TMP_Text>().text = name;
        listGoiStep2[0].transform.GetChild(1).GetComponent<TMP_Text>().text = price;
        text1Step4.text = "Chuyển " + price;
        text2Step4.text = name + ": " + price;
        mPackageId = id;

        mName = name;
        // For example, "199,000đ" is stored as "199,000" for the analytics and order calls.
        mPrice = price.Replace("đ", "");
        UsingFirebaseAnalytic.instance.BeginCheckoutStep_2(name, "VND", price);
    }

    /// <summary>
    /// The step argument is the step being left. 0 destroys the panel, 1 returns to Step1, and 2
    /// returns to Step2, clears the form and refills the saved phone number.
    /// </summary>
    public void OnClickBackStep(int step)
    {
        switch (step)
        {
            case 0:
                Destroy(gameObject);
                break;
            case 1:
                Step1.SetActive(true);
                Step2.SetActive(false);
                break;
            case 2:
                Step2.SetActive(true);
                Step3.SetActive(false);
                inputDangNhap.text = "";
                inputDiaChi.text = "";
                if (APIRequest.instance.userInfo.info.phone != null)
                    inputSoDienThoai.text = APIRequest.instance.userInfo.info.phone;
                else
                    inputSoDienThoai.text = "";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Type 1 opens the Step3 form, 2 shows Step4 with bank details, 3 starts an in-app purchase, 4
    /// does nothing, and 5 returns to Step1 (PopUpThanhToan uses this after a success).
    /// </summary>
    public void OnClickPhuongThucThanhToan(int type)
    {
        switch (type)
        {
            case 1:
                if (APIRequest.instance.userInfo.info.phone != null)
                {
                    inputSoDienThoai.text = APIRequest.instance.userInfo.info.phone;
                    inputDangNhap.text = "";
                    inputDiaChi.text = "";
                    textErrorStep3.text = "";
                }
                else
                {
                    inputSoDienThoai.text = "";
                    inputDangNhap.text = "";
                    inputDiaChi.text = "";
                    textErrorStep3.text = "";
                }
                UsingFirebaseAnalytic.instance.BeginCheckoutStep_3(mName, "VND", mPrice, "COD" );
                Step2.SetActive(false);
                Step3.SetActive(true);
                break;

            case 2:
                if(APIRequest.instance.userInfo.info.phone != null)
                {
                    textSDT.text = "Số điện thoại: " + APIRequest.instance.userInfo.info.phone;
                }
                UsingFirebaseAnalytic.instance.BeginCheckoutStep_3(mName, "VND", mPrice, "BANK");
                Step4.SetActive(true);
                break;

            case 3:
                //IAP
               if(mPackageId == 1)
                {
                    IAPManager.instance.BuyPackage1();
                }
                else if (mPackageId == 2)
                {
                    IAPManager.instance.BuyPackage2();
                }
                else if (mPackageId == 3)
                {
                    IAPManager.instance.BuyPackage3();
                }
                else if (mPackageId == 0)
                {
                    IAPManager.instance.BuyPackage0();
                }
                UsingFirebaseAnalytic.instance.BeginCheckoutStep_3(mName, "VND", mPrice, "IAP");
                break;
            case 4:
                break;
            case 5: //confirm
                Step3.SetActive(false);
                Step2.SetActive(false);
                Step1.SetActive(true);
                break;
            default:
                break;
        }
    }
    public void OnClickOk()
    {
        Step4.SetActive(false);
    }

    public void OnClickXacNhanStep3()
    {
        // Fields are checked in order and the method stops at the first empty one, so only one
        // error message shows at a time.
        if (inputDangNhap.text == "")
        {
            textErrorStep3.text = "Vui lòng nhập họ tên";
            return;
        }
        if (inputSoDienThoai.text == "")
        {
            textErrorStep3.text = "Vui lòng nhập số điện thoại";
            return;
        }
        if (inputDiaChi.text == "")
        {
            textErrorStep3.text = "Vui lòng nhập địa chỉ";
            return;
        }
        // The order also carries the user's birthday and lesson statistics, taken from the cached
        // profile.
        int mUserID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
        string mToken = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string mBirthDay = APIRequest.instance.userInfo.users[0].birthday;
        int gsNumberLesson = 0;
        int gsNumberOfStar = 0;
        if (APIRequest.instance.profileUser.data != null)
        {
            gsNumberLesson = APIRequest.instance.profileUser.data.profileStatistical.lessonFinished.Count;
            // Integer division truncates: a pointAvg of 45 over 10 finished lessons sends 4 stars.
            // The > 0 check prevents division by zero.
            if (gsNumberLesson > 0)
                gsNumberOfStar = (int)(HomeManager.instance.pointAvg / APIRequest.instance.profileUser.data.profileStatistical.lessonFinished.Count);
        }
        UsingFirebaseAnalytic.instance.GenerateLead("COD", mName, "VND", mPrice);
        // The button stays disabled until CallBackBuyPackage runs, which prevents duplicate orders
        // while the request is pending.
        btnXacNhan.interactable = false;
        StartCoroutine(APIRequest.instance.ApiBuyPackage(inputDangNhap.text, inputSoDienThoai.text, inputDiaChi.text, mPackageId.ToString(), "1",
            mUserID.ToString(), mToken, mBirthDay, gsNumberLesson.ToString(), gsNumberOfStar.ToString(), "", CallBackBuyPackage));
    }

    void CallBackBuyPackage(bool callback)
    {
        // The button is re-enabled whatever the outcome, so the user can retry.
        btnXacNhan.interactable = true;
        if (callback == true)
        {
            // A resultCode of 1 means success; any other code shows the server's message under the
            // form.
            if (APIRequest.instance.buyPackage.resultCode == 1)
            {
                Debug.Log("BUY SUCSESS");
                ShowPopUpThanhToanThanhCong("Nhân viên Sollabex sẽ gọi cho bạn và xác nhận đơn hàng sau vài phút nữa!");
                textErrorStep3.text = "";
            }
            else
            {
                Debug.Log("BUY ERROR");
                textErrorStep3.text = APIRequest.instance.buyPackage.message;
            }
        }
        else
        {
            // A false callback is treated as a lost connection. The dialog's action does nothing
            // further.
            PopupManager.PopUpDialog("Thông báo", "Mất kết nối mạng, vui lòng kiểm tra lại!", "Đóng", "", "", PopupManager.DialogType.OkDialog, () =>
            {
                return;
            }, null);
        }
    }

    public void ShowPopUpThanhToanThanhCong(string pText)
    {
        // The popup is parented to this panel, so it is destroyed along with the panel. It uses
        // icon index 1 for success.
        GameObject mPopUp = Instantiate(PopUpThanhToanPrefab, gameObject.transform);
        mPopUp.GetComponent<PopUpThanhToan>().Icon.sprite = listIconThanhToan[1];
        mPopUp.GetComponent<PopUpThanhToan>().textTilte.text = "Thành công";
        mPopUp.GetComponent<PopUpThanhToan>().textContent.text = pText;
    }

    public void OnclikNhapMaKichHoat()
    {
        Instantiate(NhapMaKichHoatPrefab, gameObject.transform);
    }

    public void OnclickCallPhone()
    {
        HomeManager.instance.PhoneCall();
    }

    

    /// <summary>
    /// After loading, the sprite is stored in the given index and the shared counter is
    /// incremented, which is what releases delayGoiCuoc.
    /// </summary>
    IEnumerator LoadImage(Sprite[] ArrtSpr, string urlImg, int index)
    {

        using (WWW www = new WWW(urlImg))
        {
            yield return www;
            Texture2D t = new Texture2D(1, 1);
            www.LoadImageIntoTexture(t);
            Sprite sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), Vector2.one / 2);
            ArrtSpr[index] = sprite;
            totalFileGoiCuoc++;
        }
    }

}
