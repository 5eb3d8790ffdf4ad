/*
 * Shows the signed-in account's name, id and VIP day count on the account screen and opens its
 * sub-panels. Start reads the user info already held by APIRequest and passes it to Initialize.
 * Each button handler either instantiates a prefab as a child of this panel or hands off to
 * HomeManager. Escape goes back only when the panel's child count is exactly 9. Each sub-panel
 * opened here adds a child and changes that count, so Escape does not leave the screen while one
 * is open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PanelAccountDetail : MonoBehaviour
{
	public Image avatar;
	public TMP_Text nameText;
	public TMP_Text idText;
	public TMP_Text daysVipText;
	public GameObject PanelDangKyMuaPrefab;
	public GameObject NhapMaKichHoatPrefab;
	public GameObject KetQuaHocTapPrefab;
	public GameObject profilePrefab;
	public GameObject userConfigPrefab;
	public GameObject notifyPanelPrefab;

	public GameObject btnNhapMaKichHoat;


	/// <summary>
	/// Set in Awake to the most recently awakened panel, so other code can reach it without holding
	/// a reference.
	/// </summary>
	public static PanelAccountDetail instance = null;
	// Start is called before the first frame update
	private void Awake()
	{
		instance = this;
	}
	void Start()
	{
		MainInfo mInfo = APIRequest.instance.userInfo.info;
		Initialize(mInfo.full_name, mInfo.id.ToString(), mInfo.days_vip.ToString());
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log(transform.childCount);
			if (transform.childCount == 9)
			{
				HomeManager.instance.OnClickBackInfoParent();
			}
		}
	}

	/// <summary>
	/// A null or empty name falls back to a fixed placeholder label. The id and day count are shown
	/// as given, with the count followed by a VIP suffix.
	/// </summary>
	public void Initialize(string _name, string _id, string _daysVip)
	{
		if (!string.IsNullOrEmpty(_name))
		{
			nameText.text = _name;
		}
		else
		{
			nameText.text = "Tên phụ huynh";
		}
		idText.text = _id;
		daysVipText.text = _daysVip + " ngày VIP";
	}

	public void OnClickDangKyMua()
	{
		Instantiate(PanelDangKyMuaPrefab, this.gameObject.transform);
		UsingFirebaseAnalytic.instance.BeginCheckoutStep_1();



	}
	public void OnclikNhapMaKichHoat()
	{
		Instantiate(NhapMaKichHoatPrefab, gameObject.transform);
	}

	public void OnClickKetQuaHocTap()
	{

		Instantiate(KetQuaHocTapPrefab, this.gameObject.transform);
	}

	public void OnClickShowProfile()
	{

		Instantiate(profilePrefab, this.gameObject.transform);
	}

	public void OnClickUserConfig()
	{
		Instantiate(userConfigPrefab, this.gameObject.transform);
	}
	public void ShowDirectUserConfig()
	{
		GameObject infoForm = Instantiate(userConfigPrefab, this.gameObject.transform);
		// Unlike OnClickUserConfig, this calls ShowUserInfo on the new form straight away.
		UserConfigForm form = infoForm.GetComponent<UserConfigForm>();
		form.ShowUserInfo();
	}

	public void OnClickGiaoVienPhuDao()
	{
		HomeManager.instance.KetNoiGiaoVien();
	}
	public void OnClickNotifyBtn()
	{
		Instantiate(notifyPanelPrefab, gameObject.transform);
	}
	
	public void OnClickCauHoiThuongGap()
	{
		HomeManager.instance.CauHoiThuongGap();
	}
}
