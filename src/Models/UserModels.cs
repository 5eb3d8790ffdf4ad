using System.Collections.Generic;

/// <summary>
/// The reply head every account call answers with: resultCode 1 is success, anything else is a
/// failure described by message. phoneVip comes with updateUserPhone's failure.
/// </summary>
[System.Serializable]
public class ResponseMessage
{
    public int resultCode;
    public string message;
    public string phoneVip;
}

/// <summary>
/// The account reply of sign-up, the logins, token check and profile edits: the user, the
/// user's profiles and the session tokens.
/// </summary>
[System.Serializable]
public class UserInfo
{
    public MainInfo info;
    public List<ProfileInfo> users;
    public List<Profile> access_token;
}

[System.Serializable]
public class MainInfo
{
    public int id;
    public string full_name;
    public string phone;
    public string attach_phone;
    public int days_vip;
    public string active_state;
    public string is_voucher;
}

/// <summary>A child profile of the user.</summary>
[System.Serializable]
public class ProfileInfo
{
    public int id;
    public string profile_name;
    public string birthday;
    public int gender;
    public string avatar;
    public string created_at;
}

/// <summary>A session token entry.</summary>
[System.Serializable]
public class Profile
{
    public string token;
}

[System.Serializable]
public class UserData
{
    public string phone;
}

/// <summary>The profile as the edit screens show it.</summary>
[System.Serializable]
public class ProfileData
{
    public string profileid;
    public string token;
    public string avatarPath;
    public string name;
    public string birthday;
    public int gender;
}
