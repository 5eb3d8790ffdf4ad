/*
 * Plays a gift-box animation that reveals a sticker reward. When the sticker is tapped, it flies
 * to the sticker button and the panel closes. Start picks one of two paths by
 * HomeManager.instance.indexStickerFake. Above 2, the sticker is a prefab given HomeManager's
 * sticker URL; otherwise it is ImageFake showing a local girl or boy sprite. The local path first
 * asks for a character once, stores the choice in PlayerPrefs and sends it to the server as the
 * profile's gender. Both paths set pSticker, which the reveal animation and DelayTime1 then move.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelAddSticker : MonoBehaviour
{
	public GameObject Nap;
	public GameObject HopQua;
	public GameObject StickerPrefab;
	public GameObject HopParrent;
	/// <summary>
	/// The object that is revealed and later flown to the button: either a prefab instance or
	/// ImageFake.
	/// </summary>
	private GameObject pSticker;
	public GameObject btnSticker;
	/// <summary>
	/// Indexed directly by indexStickerFake, and used only when that index is 2 or less. With a
	/// non-negative index, each array therefore needs at least three sprites.
	/// </summary>
	public Sprite[] listGirl;
	public Sprite[] listBoy;

	public GameObject GroupChon1;
	public GameObject ImageFake;
	public GameObject ChosseGril;
	public GameObject ChosseBoy;

	void Start()
	{
		StartCoroutine(DelayTime());
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Reveal timeline: the box scales to 1 over 1 s. After 1.5 s this object's AudioSource drops
	/// to 0.3 while the gift sound plays. The box wobbles ±5 degrees in five 0.1 s steps, then
	/// settles for 0.5 s. The lid rises to y 10 and is hidden 1 s later. The sticker then rises to
	/// y 1.5 over 2 s. In all, about 5.5 s pass before the bobbing loop starts.
	/// </summary>
	IEnumerator DelayTime()
	{
		if (HomeManager.instance.indexStickerFake>2)
		{
			
				HopQua.SetActive(true);
			
				btnSticker.SetActive(true);

				pSticker = Instantiate(StickerPrefab, HopParrent.transform);
				pSticker.GetComponent<Sticker1>().urlImg = HomeManager.instance.urlSticker;
				SoundManager.instance.PlayFxSound("zoom_in_sfx");
				HopQua.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
				yield return new WaitForSeconds(1.5f);

				gameObject.GetComponent<AudioSource>().volume = 0.3f;
				SoundManager.instance.PlayFxSound("open_gift");

				HopQua.transform.DORotate(new Vector3(0f, 0f, 5f), 0.1f, RotateMode.Fast);
				yield return new WaitForSeconds(0.1f);
				HopQua.transform.DORotate(new Vector3(0f, 0f, -5f), 0.1f, RotateMode.Fast);
				yield return new WaitForSeconds(0.1f);
				HopQua.transform.DORotate(new Vector3(0f, 0f, 5f), 0.1f, RotateMode.Fast);
				yield return new WaitForSeconds(0.1f);
				HopQua.transform.DORotate(new Vector3(0f, 0f, -5f), 0.1f, RotateMode.Fast);
				yield return new WaitForSeconds(0.1f);

				HopQua.transform.DORotate(new Vector3(0f, 0f, 5f), 0.1f, RotateMode.Fast);
				yield return new WaitForSeconds(0.1f);

				HopQua.transform.DORotate(new Vector3(0f, 0f, 0f), 0.1f, RotateMode.Fast);
				yield return new WaitForSeconds(0.5f);

				Nap.transform.DOMoveY(10f, 0.5f, false);
				yield return new WaitForSeconds(1f);

				Nap.SetActive(false);

				pSticker.transform.DOMoveY(1.5f, 1.5f, false);
				yield return new WaitForSeconds(2f);

				gameObject.GetComponent<AudioSource>().volume = 1f;

				pSticker.transform.DOMoveY(1.6f, 0.5f, false).SetLoops(-1, LoopType.Yoyo);

				pSticker.GetComponent<Button>().onClick.AddListener(() =>
				{
					OnClickSticker();
				});
				pSticker.transform.GetChild(0).gameObject.SetActive(true);
			
		}
		else
		{
			ImageFake.SetActive(true);
			// A stored 0 means no character has been chosen yet. The choice group is shown, and
			// the flow continues when a button calls ChooseCharacterSticker.
			if (PlayerPrefs.GetInt("ChooseDoneCharacter", 0) == 0)
			{
				GroupChon1.SetActive(true);
			}
			else
			{

				GroupChon1.SetActive(false);

				btnSticker.SetActive(true);
				HopQua.SetActive(true);

				// A stored 0 selects the girl sprites and any other value selects the boy sprites,
				// matching what ChooseCharacterSticker saves.
				if (PlayerPrefs.GetInt("ChooseCharacter", 0) == 0)
				{
					ImageFake.GetComponent<Image>().sprite = listGirl[HomeManager.instance.indexStickerFake];
				}
				else
				{
					ImageFake.GetComponent<Image>().sprite = listBoy[HomeManager.instance.indexStickerFake];

					Debug.Log("ShowListGirl");
				}
				pSticker = ImageFake ;
				
				// DelayTime2 replaces this listener with its own once the sticker is out, so it is
				// not doubled.
				pSticker.GetComponent<Button>().onClick.AddListener(() =>
				{
					OnClickSticker();
				});
				StartCoroutine(DelayTime2());
			}
		}
	}
	/// <summary>
	/// Same reveal timeline as the prefab path in DelayTime, applied to ImageFake once a character
	/// is known.
	/// </summary>
	IEnumerator DelayTime2()
	{
		HopQua.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
		yield return new WaitForSeconds(1.5f);

		gameObject.GetComponent<AudioSource>().volume = 0.3f;
		SoundManager.instance.PlayFxSound("open_gift");

		HopQua.transform.DORotate(new Vector3(0f, 0f, 5f), 0.1f, RotateMode.Fast);
		yield return new WaitForSeconds(0.1f);
		HopQua.transform.DORotate(new Vector3(0f, 0f, -5f), 0.1f, RotateMode.Fast);
		yield return new WaitForSeconds(0.1f);
		HopQua.transform.DORotate(new Vector3(0f, 0f, 5f), 0.1f, RotateMode.Fast);
		yield return new WaitForSeconds(0.1f);
		HopQua.transform.DORotate(new Vector3(0f, 0f, -5f), 0.1f, RotateMode.Fast);
		yield return new WaitForSeconds(0.1f);

		HopQua.transform.DORotate(new Vector3(0f, 0f, 5f), 0.1f, RotateMode.Fast);
		yield return new WaitForSeconds(0.1f);

		HopQua.transform.DORotate(new Vector3(0f, 0f, 0f), 0.1f, RotateMode.Fast);
		yield return new WaitForSeconds(0.5f);

		Nap.transform.DOMoveY(10f, 0.5f, false);
		yield return new WaitForSeconds(1f);

		Nap.SetActive(false);

		pSticker.transform.DOMoveY(1.5f, 1.5f, false);
		yield return new WaitForSeconds(2f);

		gameObject.GetComponent<AudioSource>().volume = 1f;

		pSticker.transform.DOMoveY(1.6f, 0.5f, false).SetLoops(-1, LoopType.Yoyo);

		// The caller has added the same listener already: it is replaced, not doubled.
		pSticker.GetComponent<Button>().onClick.RemoveAllListeners();
		pSticker.GetComponent<Button>().onClick.AddListener(() =>
		{
			OnClickSticker();
		});
		pSticker.transform.GetChild(0).gameObject.SetActive(true);
	}

	public void ChooseCharacterSticker(int choose)
	{
		btnSticker.SetActive(true);
		HopQua.SetActive(true);

		// Saved before anything else, so later openings of the panel skip the choice group.
		PlayerPrefs.SetInt("ChooseDoneCharacter", 1);

		if (choose == 0)
		{
			PlayerPrefs.SetInt("ChooseCharacter", choose);
			UpdateGender(0);
			ImageFake.GetComponent<Image>().sprite = listGirl[HomeManager.instance.indexStickerFake];
			
		}
		else
		{
			UpdateGender(1);
			PlayerPrefs.SetInt("ChooseCharacter", choose);
			ImageFake.GetComponent<Image>().sprite = listBoy[HomeManager.instance.indexStickerFake];
		}
		
		pSticker = ImageFake;
		
		pSticker.GetComponent<Button>().onClick.AddListener(() =>
		{
			OnClickSticker();
		});

		GroupChon1.SetActive(false);
		StartCoroutine(DelayTime2());
	}
	public void UpdateGender(int choose)
	{
		int _profileID = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1);
		string _token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");

		// Sends the first user's current name and birthday unchanged, the chosen value as gender,
		// an empty byte array, and the stored profile id and token. If nothing is stored, the id
		// is -1 and the token is empty. The result is only logged by Callbackgender.
		StartCoroutine(APIRequest.instance.ApiUpdateProfileInfo(APIRequest.instance.userInfo.users[0].profile_name, APIRequest.instance.userInfo.users[0].birthday, choose,
	   new byte[] { }, _profileID, _token, Callbackgender));
	}
	public void Callbackgender(bool isDone,string message)
	{
		if(isDone==true)
		{
			Debug.Log("UPDATE THANH CONG GENDER");
		}
		else
		{
			Debug.Log("UPDATE KHONG THANH CONG GENDER");
		}
	}
	public void OnClickSticker()
	{
		StartCoroutine(DelayTime1());
	}

	IEnumerator DelayTime1()
	{
		// Stops the endless bobbing and any other tween on the sticker, so the move to the button
		// is not fought.
		DOTween.Kill(pSticker.transform);
		pSticker.transform.GetChild(0).gameObject.SetActive(false);
		pSticker.transform.DOMove(btnSticker.transform.position, 1f);
		// Spins 180 degrees every 0.1 s without end, while the sticker moves to the button and
		// shrinks to 0 over 1 s.
		pSticker.transform.DORotate(new Vector3(0f, 0f, 180f), 0.1f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental);
		pSticker.transform.DOScale(0f, 1f);
		yield return new WaitForSeconds(1.5f);
		transform.DOScale(0f, 0.5f);
		yield return new WaitForSeconds(0.5f);
		// HomeManager is told only after both shrink steps (1.5 s plus 0.5 s); the panel then
		// destroys itself.
		HomeManager.instance.OnClickButtonSticker();
		Destroy(gameObject);
	}
}
