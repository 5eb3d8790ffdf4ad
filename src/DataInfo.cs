/// <summary>
/// The PlayerPrefs keys under which the signed-in account is kept between runs: the user id, the
/// current profile id and the session token that the server handed out.
/// </summary>
public static class DataInfo
{
    public const string KEY_USER_ID = "KEY_USER_ID";
    public const string KEY_PROFILE_ID = "KEY_PROFILE_ID";
    public const string KEY_TOKEN = "KEY_TOKEN";
}
