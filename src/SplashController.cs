/*
 * Drives the splash screen. It fixes a portrait window size, can switch every API endpoint to the
 * test server, and then asks the server for the config. A successful config answer leads to a
 * token check for the stored user, and FirstScene opens when no user is stored. A waiting cycle is
 * shown from the token check until a scene finishes loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class SplashController : MonoBehaviour {
	public GameObject PanelBanner;
	public Transform CanvasTranform;
	/// <summary>
	/// The field is static, so it keeps its value across scene loads; once it is true, later banner
	/// waits end at once.
	/// </summary>
	public static bool isDoneBanner = false;
	public bool isTestAPI;
	private void Awake () {
		// The window height is the display height and the width is 9/16 of it in integer math:
		// 1080 gives 607.
		Screen.SetResolution(Display.main.systemHeight * 9 / 16, Display.main.systemHeight, false);
	}
	private void Start () {
		// SetURL runs first so the endpoint fields are switched before the config request starts.
		// The platform is sent as the enum name, not the lowercase form from GetPlatform.
		SetURL();
		StartCoroutine(APIRequest.instance.ApiGetConfig(SystemInfo.deviceUniqueIdentifier, PlayerPrefs.GetString("Gender", "0"), PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), CallbackGetConfig));
	}
	private void SetURL () {
		if (isTestAPI) {
			// Every endpoint below is built from mainURL, so mainURL is set first. With isTestAPI
			// off, the fields keep the values they already hold.
			LocalPathUtils.mainURL = "https://kid.example/api/";
			LocalPathUtils.domain = "https://static.example";
			LocalPathUtils.API_JSON_GAME = $"{LocalPathUtils.mainURL}exerciseinfo";
			LocalPathUtils.API_LIST_LEVEL = $"{LocalPathUtils.mainURL}product";
			LocalPathUtils.API_LIST_UNIT = $"{LocalPathUtils.mainURL}level";
			LocalPathUtils.API_LIST_PART = $"{LocalPathUtils.mainURL}lesson";
			LocalPathUtils.API_LIST_GAME = $"{LocalPathUtils.mainURL}part";
			LocalPathUtils.API_CREATE_NEW_USER = $"{LocalPathUtils.mainURL}createNewUser";
			LocalPathUtils.API_CHECK_EXIST_PHONE = $"{LocalPathUtils.mainURL}checkPhone";
			LocalPathUtils.API_UPDATE_USER_PHONE = $"{LocalPathUtils.mainURL}updateUserPhone";
			LocalPathUtils.API_LOGIN_BY_USERNAME_PASSWORD = $"{LocalPathUtils.mainURL}login";
			LocalPathUtils.API_LOGIN_BY_PHONE_NUMBERS = $"{LocalPathUtils.mainURL}loginByPhone";
			LocalPathUtils.API_LOGIN_BY_ACTIVE_CODE = $"{LocalPathUtils.mainURL}activeCode";
			LocalPathUtils.API_LIST_PACKAGE = $"{LocalPathUtils.mainURL}package";
			LocalPathUtils.API_BUY_PACKAGE = $"{LocalPathUtils.mainURL}orderPackage";
			LocalPathUtils.API_PROFILE_USER = $"{LocalPathUtils.mainURL}profile/info";
			LocalPathUtils.API_UP_POINT = $"{LocalPathUtils.mainURL}uppoint";
			LocalPathUtils.API_UP_MP3_TEST = $"{LocalPathUtils.mainURL}upmp3test";
			LocalPathUtils.API_UP_MP3 = $"{LocalPathUtils.mainURL}upmp3";
			LocalPathUtils.API_CHECK_PHONE = $"{LocalPathUtils.mainURL}checkPhone";
			LocalPathUtils.API_ACTIVE_CODE_UPDATE_INFO = $"{LocalPathUtils.mainURL}activeCodeUpdateInfo";
			LocalPathUtils.API_VALIDATE_TOKEN = $"{LocalPathUtils.mainURL}validateToken";
			LocalPathUtils.API_UPDATE_PROFILE_INFO = $"{LocalPathUtils.mainURL}updateProfileInfo";
			LocalPathUtils.API_UPDATE_USER_INFO = $"{LocalPathUtils.mainURL}updateUserInfo";
			LocalPathUtils.API_LESSON_REPORT = $"{LocalPathUtils.mainURL}lesson/report";
			LocalPathUtils.API_GET_CONFIG = $"{LocalPathUtils.mainURL}getConfig";
			LocalPathUtils.API_ADD_NOTIFY_TOKEN = $"{LocalPathUtils.mainURL}user/addfirebasetoken";
			LocalPathUtils.API_GET_ALL_NOTIFY = $"{LocalPathUtils.mainURL}notify/getall";
			LocalPathUtils.API_SAVE_LOG_REPORT = $"{LocalPathUtils.mainURL}saveLogReport";
			LocalPathUtils.API_GET_IMAGE_SHARE = $"{LocalPathUtils.mainURL}lastweekProfile";
			LocalPathUtils.API_GET_OTP = $"{LocalPathUtils.mainURL}getOtp";
			LocalPathUtils.API_CHECK_OTP = $"{LocalPathUtils.mainURL}checkOtp";
		}
	}
	void CheckExistUser()
	{
		WaitingCycle.WaitingForResponse();
		int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
		string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
		// Both a non-negative user ID and a non-empty token are needed; otherwise the user goes
		// straight to FirstScene.
		if (userId >= 0 && !string.IsNullOrEmpty(token))
		{
			StartCoroutine(APIRequest.instance.ApiValidateToken(userId, token, AfterRequest));
		}
		else
		{
			Debug.Log("Switch scene failed!");
			LoadScene("FirstScene");
		}
	}

	/// <summary>
	/// A valid token opens Home after the banner; a refused one opens Home without it, and Home
	/// sends the user without an account back to the first screen.
	/// </summary>
	private void AfterRequest(bool res, string message)
	{
		if (res)
		{
			Debug.Log(message);
			Debug.Log("Switch scene done!");
			StartCoroutine(LoadSceneAfterBanner("Home"));
		}
		else
		{
			Debug.Log("Validate user failed!");
			LoadScene("Home");
		}
	}

	private void CallbackGetConfig(bool callback)
	{
		// A failed config request changes no scene, so the splash stays.
		if (callback)
		{
			CheckExistUser();
		}
	}

	private void StartConfirmPhone(bool result)
	{
		if (result)
		{
			StartCoroutine(LoadSceneAfterBanner("Home"));

		}
	}

	private void LoadScene(string sceneName)
    {
		SceneManager.LoadSceneAsync(sceneName).completed += LoadSceneCompleted;
	}

	IEnumerator LoadSceneAfterBanner(string sceneName) 
	{
		// The banner is created under the canvas, and the load waits until isDoneBanner is set
		// elsewhere.
		Instantiate(PanelBanner,CanvasTranform);
		yield return new WaitUntil(() => isDoneBanner);
		SceneManager.LoadSceneAsync(sceneName).completed += LoadSceneCompleted;
	}

	void LoadSceneCompleted(AsyncOperation asyncOperation) {
		// Hides the waiting cycle started in CheckExistUser.
		WaitingCycle.HideCycle();
	}

	void Test()
    {
		// Frees assets that are no longer referenced and logs when the unload completes.
		Resources.UnloadUnusedAssets().completed += (AsyncOperation a) => {
			Debug.Log("Unload unused assets done!");
		};
    }

	private void UnLoadResourcesDone(AsyncOperation asyncOperation)
	{
		Debug.Log("Unload unused assets done!");
	}

	private string GetDeviceID() 
	{
		string result = "";
		// An unsupported identifier gives an empty string.
		if (SystemInfo.unsupportedIdentifier != SystemInfo.deviceUniqueIdentifier)
		{
			result = SystemInfo.deviceUniqueIdentifier;
			Debug.Log("deviceUniqueIdentifier: " + result);

		}
		else
		{
			Debug.Log("Value returned by SystemInfo string properties which are not supported on the current platform.");
		}

		return result;
	}

	private string GetOperatingSystem()
    {
		string result = SystemInfo.operatingSystem;
		Debug.Log("operatingSystem: " + result);

		return result;
    }

	private string GetDeviceModel()
	{
		string result = "";
		// The model is read only when the device identifier is supported; otherwise an empty
		// string is returned.
		if (SystemInfo.unsupportedIdentifier != SystemInfo.deviceUniqueIdentifier)
		{
			result = SystemInfo.deviceModel;
			Debug.Log("deviceModel: " + result);
		}
		else
		{
			Debug.Log("Value returned by SystemInfo string properties which are not supported on the current platform.");
		}

		return result;
	}

	private string GetPlatform()
    {
		// Only iPhone and Android get a name; any other platform gives an empty string.
		switch (Application.platform)
        {
			case RuntimePlatform.IPhonePlayer:
				{
					return "ios";
				}
			case RuntimePlatform.Android:
				{
					return "android";
				}
		}

		return "";
    }
}
