using UnityEngine;

/// <summary>
/// The server addresses and the local file paths. Every endpoint is built from mainURL, and media
/// paths that the server sends (such as "/media/bg.png") are relative to domain.
/// SplashController.SetURL assigns the same addresses again when isTestAPI is set.
/// </summary>
public static class LocalPathUtils
{
    public static string mainURL = "https://kid.example/api/";
    public static string domain = "https://static.example";

    public static string API_JSON_GAME = $"{mainURL}exerciseinfo";
    public static string API_LIST_LEVEL = $"{mainURL}product";
    public static string API_LIST_UNIT = $"{mainURL}level";
    public static string API_LIST_PART = $"{mainURL}lesson";
    public static string API_LIST_GAME = $"{mainURL}part";
    public static string API_CREATE_NEW_USER = $"{mainURL}createNewUser";
    public static string API_CHECK_EXIST_PHONE = $"{mainURL}checkPhone";
    public static string API_UPDATE_USER_PHONE = $"{mainURL}updateUserPhone";
    public static string API_LOGIN_BY_USERNAME_PASSWORD = $"{mainURL}login";
    public static string API_LOGIN_BY_PHONE_NUMBERS = $"{mainURL}loginByPhone";
    public static string API_LOGIN_BY_ACTIVE_CODE = $"{mainURL}activeCode";
    public static string API_LIST_PACKAGE = $"{mainURL}package";
    public static string API_BUY_PACKAGE = $"{mainURL}orderPackage";
    public static string API_PROFILE_USER = $"{mainURL}profile/info";
    public static string API_UP_POINT = $"{mainURL}uppoint";
    public static string API_UP_MP3_TEST = $"{mainURL}upmp3test";
    public static string API_UP_MP3 = $"{mainURL}upmp3";
    public static string API_CHECK_PHONE = $"{mainURL}checkPhone";
    public static string API_ACTIVE_CODE_UPDATE_INFO = $"{mainURL}activeCodeUpdateInfo";
    public static string API_VALIDATE_TOKEN = $"{mainURL}validateToken";
    public static string API_UPDATE_PROFILE_INFO = $"{mainURL}updateProfileInfo";
    public static string API_UPDATE_USER_INFO = $"{mainURL}updateUserInfo";
    public static string API_LESSON_REPORT = $"{mainURL}lesson/report";
    public static string API_GET_CONFIG = $"{mainURL}getConfig";
    public static string API_ADD_NOTIFY_TOKEN = $"{mainURL}user/addfirebasetoken";
    public static string API_GET_ALL_NOTIFY = $"{mainURL}notify/getall";
    public static string API_SAVE_LOG_REPORT = $"{mainURL}saveLogReport";
    public static string API_GET_IMAGE_SHARE = $"{mainURL}lastweekProfile";
    public static string API_GET_OTP = $"{mainURL}getOtp";
    public static string API_CHECK_OTP = $"{mainURL}checkOtp";

    /// <summary>The full address of a media path that the server sent.</summary>
    public static string GetURLString(string path)
    {
        return domain + path;
    }

    /// <summary>
    /// Where an exercise's video is downloaded to: persistentDataPath/VideoGame/&lt;id&gt;.mp4.
    /// </summary>
    public static string GetVideoInGame(string exerciseId)
    {
        return $"{Application.persistentDataPath}/VideoGame/{exerciseId}.mp4";
    }

    /// <summary>
    /// Where the avatar picked for a profile is kept until the profile is saved:
    /// persistentDataPath/&lt;profileId&gt;.png, the file EditForm reads back.
    /// </summary>
    public static string GetTempImagePathForProfile(string profileId)
    {
        return $"{Application.persistentDataPath}/{profileId}.png";
    }
}
