/*
 * Acts as a singleton MonoBehaviour that persists across scenes, talks to the backend over HTTP
 * and keeps the last parsed reply of each request in a public field for other scripts to read.
 * Each request method is a coroutine that the caller must run with StartCoroutine. Most post an
 * empty form and pass their arguments as request headers, a few put them in the form body, and one
 * uses GET. On a transport or HTTP error the method logs it and, where a callback exists, reports
 * false; otherwise Newtonsoft.Json parses the body into the matching field, and the account
 * methods also store user id, profile id and token in PlayerPrefs. At start it fetches four game
 * descriptions and, for each, may download its video to local storage.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
public class APIRequest : MonoBehaviour
{
    /// <summary>
    /// Set by the first APIRequest to run Awake. Other scripts reach the shared fields and
    /// coroutines through it, so it is null until that Awake has run.
    /// </summary>
    public static APIRequest instance;
    /// <summary>
    /// Each of these fields holds the most recent parsed reply of one request method. That method
    /// replaces the field, never merges into it, so its contents are only current once the method's
    /// callback has reported true.
    /// </summary>
    public DataHome dataHome;
    public DataUnit dataUnit;
    public DataPart dataPart;
    public DataConfig dataConfig;
    public DataPackage dataPackage;
    public BuyPackage buyPackage;
    public DataPartDetail dataListGame;
    public ProfileUser profileUser;
    public DataShareImage dataShareImage;
    public LessonReport lessonReport;
    public UserInfo userInfo;
    public UpPoint upPoint;
    public ProfileData profileData;
    public UserData userData;
    /// <summary>
    /// Replaced by ApiGetTuDongAm, which takes no callback. The field changes only when that
    /// coroutine's request succeeds and keeps its previous value on failure.
    /// </summary>
    public TuDongAm jsonTuDongAm;
    /// <summary>
    /// Has no initializer, so it stays null until ApiGetAllNotifies first gets a successful HTTP
    /// reply.
    /// </summary>
    public List<NotifyData> notifyDatas;
    /// <summary>
    /// Game descriptions keyed by exercise id as decimal text, e.g. exercise 516 is stored under
    /// "516". ApiGetGameInfo adds an entry only when the key is absent, so the first reply for an
    /// id is the one kept.
    /// </summary>
    public Dictionary<string, DataGame> dicData = new Dictionary<string, DataGame>();
    /// <summary>
    /// Replaced as a whole by ApiGetBanner with the parsed banners array.
    /// </summary>
    public List<DataBanner> dataBanner = new List<DataBanner>();

    /// <summary>
    /// Cleared in Start, so each run begins with false whatever value the Inspector holds.
    /// </summary>
    public bool isShowPanelThanhToan;
    public static string source_banner;

    void Awake ()
    {
        // The first instance becomes the singleton and survives scene loads. A later copy removes
        // only this component with Destroy(this) and leaves its GameObject in place, so instance
        // keeps pointing at the first one.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else {
            Destroy(this);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        isShowPanelThanhToan = false;
        // The four game-info requests run as independent coroutines, so their replies, and the
        // video downloads they trigger, can finish in any order. Each hands its exercise id to
        // CallbackApiGetGameInfo, and empty user and lesson ids are sent.
        StartCoroutine(ApiGetGameInfo(516, "", "", CallbackApiGetGameInfo));
        StartCoroutine(ApiGetGameInfo(517, "", "", CallbackApiGetGameInfo));
        StartCoroutine(ApiGetGameInfo(518, "", "", CallbackApiGetGameInfo));
        StartCoroutine(ApiGetGameInfo(519, "", "", CallbackApiGetGameInfo));
    }


    /// <summary>
    /// Continues the start-up chain. A successful ApiGetGameInfo reply has already placed the id in
    /// dicData, and it leads to LoadVideoPlayer with the id as text, e.g. 518 becomes "518". A
    /// failed reply stops the chain for that id.
    /// </summary>
    public void CallbackApiGetGameInfo(int exerciseid, bool callback) {
        if (callback) {
            StartCoroutine(LoadVideoPlayer(exerciseid + ""));
        }
    }

    /// <summary>
    /// Downloads the video of one of the four start-up exercises to local storage; any other id
    /// ends the coroutine at once. It reads dicData[exerciseid], so the id must already be cached,
    /// which the success path of ApiGetGameInfo ensures before it calls back.
    /// </summary>
    IEnumerator LoadVideoPlayer(string exerciseid) {
        if (exerciseid == "516" || exerciseid == "517" || exerciseid == "518" || exerciseid == "519") {
            // For exercise 517 the target is persistentDataPath/VideoGame1/517.mp4, a location
            // that is kept between app launches.
            string localPath = string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, "VideoGame1", exerciseid, "mp4");
            // Compares the server's video path with the string stored under "pathVideo" plus the
            // id, or "" when that key is absent. Only a mismatch starts a download, so an
            // unchanged path skips the network. This method does not write that key itself.
            if (dicData[exerciseid].data.video != PlayerPrefs.GetString("pathVideo" + exerciseid,"")) {
                using UnityWebRequest www = UnityWebRequest.Get(LocalPathUtils.domain + dicData[exerciseid].data.video);
                // The request URL is LocalPathUtils.domain followed by the path taken from the
                // game data. The folder must exist before the handler writes the file, so it is
                // created first; CreateDirectory does nothing when the folder is already there.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(localPath));
                // The handler gets a 65536-byte buffer that it reuses while it writes the body to
                // localPath, so the whole video is never held in memory. It replaces the request's
                // default download handler.
                var toFile = new ToFileDownloadHandler(new byte[65536], localPath, exerciseid, true, false);
                www.downloadHandler = toFile;
                yield return www.SendWebRequest();
                // On failure it waits five seconds, cancels the file handler and starts a new run
                // of this coroutine for the same id, so attempts repeat every five seconds while
                // errors continue.
                if (www.isNetworkError || www.isHttpError) {
                    yield return new WaitForSeconds(5f);
                    toFile.Cancel();
                    StartCoroutine(LoadVideoPlayer(exerciseid));
                    Debug.Log(www.error);
                    Debug.Log("ERROROROOROROR");
                }
            }
        }
    }

    /// <summary>
    /// Fetches the description of one exercise and caches it in dicData. Exercise, lesson and user
    /// ids travel as headers, and empty strings are sent when the caller has none, as Start does.
    /// The callback gets the id back, so one handler can serve several requests running at once.
    /// </summary>
    public IEnumerator ApiGetGameInfo(int exerciseid, string userId, string lessonId, System.Action<int, bool> callback) {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_JSON_GAME, form))
        {
            www.SetRequestHeader("exerciseid", exerciseid.ToString());
            www.SetRequestHeader("lessonid", lessonId + "");
            www.SetRequestHeader("userid", userId + "");
            yield return www.SendWebRequest();

            // isNetworkError covers connection-level failures and isHttpError any status of 400 or
            // above. Either one skips parsing; the same check opens every request method below.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(exerciseid, false);
            }
            else {
                DataGame dataGame = new DataGame();
                dataGame = JsonConvert.DeserializeObject<DataGame>(www.downloadHandler.text);
                // An existing entry is never overwritten, yet the callback still reports true, so
                // a repeated call for an id keeps the first cached reply.
                if(!dicData.ContainsKey(exerciseid.ToString())) {
                    dicData.Add(exerciseid.ToString(), dataGame);
                } 
                                
                callback(exerciseid, true);                             
            }   
        }  
    }

    /// <summary>
    /// Loads the level list into dataHome. The request itself is an empty POST with no headers.
    /// dataHome is reset to a fresh object before the body is examined, so a reader sees either the
    /// empty object or the new reply.
    /// </summary>
    public IEnumerator ApiGetListLevel(string gender, string subtitle, string platform, System.Action<bool> callback) {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_LEVEL, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else {
                dataHome = new DataHome();
                string json = www.downloadHandler.text;
                Debug.Log("DataLevel:" + json);
                // A body of exactly "{}" counts as no data. dataHome stays the empty object
                // created above, a message is logged and the callback is not invoked in that case.
                if (json != "{}")
                {
                    dataHome = JsonConvert.DeserializeObject<DataHome>(json);
                    callback(true);
                }
                else
                {
                    Debug.Log("DU LIEU TRANG");
                }
            }   
        }     

    }


    /// <summary>
    /// Posts listDA in the "word" header and stores the reply as a map from each key to a TrueFalse
    /// value in jsonTuDongAm.tuDongAmIspeak. Errors are only logged and leave the previous
    /// jsonTuDongAm untouched.
    /// </summary>
    public IEnumerator ApiGetTuDongAm(string listDA)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post("https://api.learnapp.example/api/wordsInfo", form))
        {

            www.SetRequestHeader("word", listDA);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                jsonTuDongAm = new TuDongAm();
                jsonTuDongAm.tuDongAmIspeak = new Dictionary<string, TrueFalse>();
                string json = www.downloadHandler.text;
                Debug.Log("tu dong am:" + json);
                jsonTuDongAm.tuDongAmIspeak = JsonConvert.DeserializeObject<Dictionary<string, TrueFalse>>(json);
            }
        }

    }

    /// <summary>
    /// Loads the units and lessons of one level into dataUnit, sending level id, gender, subtitle
    /// and platform as headers. The level id goes back to the callback on both outcomes, so the
    /// caller knows which level the result belongs to.
    /// </summary>
    public IEnumerator ApiGetListUnitAndLesson(int idLevel, string gender, string subtitle, string platform, System.Action<bool, int> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_UNIT, form))
        {

            www.SetRequestHeader("id", idLevel.ToString());
            www.SetRequestHeader("gender", gender);
            www.SetRequestHeader("subtitle", subtitle);
            www.SetRequestHeader("platform", platform);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, idLevel);
            }
            else
            {
                dataUnit = new DataUnit();
                string json = www.downloadHandler.text;
                Debug.Log("DataUnit:" + json);
                dataUnit = JsonConvert.DeserializeObject<DataUnit>(json);
                callback(true, idLevel);
            }
        }

    }

    /// <summary>
    /// Loads the parts of one lesson into dataPart, sending the lesson id with gender, subtitle and
    /// platform as headers.
    /// </summary>
    public IEnumerator ApiGetListPart(int idLesson, string gender, string subtitle, string platform, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PART, form))
        {

            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", gender);
            www.SetRequestHeader("subtitle", subtitle);
            www.SetRequestHeader("platform", platform);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                dataPart = new DataPart();
                string json = www.downloadHandler.text;
                Debug.Log("DataLesson:" + json);
                dataPart = JsonConvert.DeserializeObject<DataPart>(json);

                callback(true);
            }
        }

    }


    /// <summary>
    /// Loads the game list of one part into dataListGame, a DataPartDetail; only the part id is
    /// sent.
    /// </summary>
    public IEnumerator ApiGetListGame(int idPart, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_GAME, form))
        {

            www.SetRequestHeader("id", idPart.ToString());
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                dataListGame = new DataPartDetail();
                string json = www.downloadHandler.text;
                Debug.Log("ListGame:" + json);
                dataListGame = JsonConvert.DeserializeObject<DataPartDetail>(json);

                callback(true);
            }
        }

    }

    /// <summary>
    /// Registers a new user for this device; devideName is sent under the header name modelName and
    /// level as its decimal text. A successful HTTP reply is parsed twice: first as ResponseMessage
    /// to read resultCode, then, only when that is 1, as UserInfo. Any other resultCode reports
    /// false without touching userInfo or PlayerPrefs.
    /// </summary>
    public IEnumerator ApiCreateNewUser(string birthday, string deviceid, int level, string devideName, string os, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_CREATE_NEW_USER, form))
        {
            www.SetRequestHeader("birthday", birthday);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("level", level + "");
            www.SetRequestHeader("modelName", devideName);
            www.SetRequestHeader("os", os);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                ResponseMessage msg = new ResponseMessage();
                string dataString = www.downloadHandler.text;
                msg = JsonConvert.DeserializeObject<ResponseMessage>(dataString);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(dataString);
                    // Stores the session: the user id from info, the profile id from the first
                    // users entry and the token from the first access_token entry, so both arrays
                    // must hold at least one element. The same three writes recur in every account
                    // method below, and the last one to succeed decides the stored values.
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    Debug.Log("Create new user id: " + userInfo.info.id);
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
        }
    }

    /// <summary>
    /// Links a phone number to a user; isVerified is sent as its decimal text, e.g. 1 becomes "1".
    /// The third callback value is 0 on success and on transport failure, and comes from phoneVip
    /// only on a rejected reply.
    /// </summary>
    public IEnumerator ApiUpdateUserPhone(int userID, string phoneNumbers, string token, string deviceType, string versionApp, int isVerified, System.Action<bool, string,int> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_USER_PHONE, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("userid", userID + "");
            www.SetRequestHeader("token", token);
            www.SetRequestHeader("devicetype", deviceType);
            www.SetRequestHeader("version", versionApp);
            www.SetRequestHeader("verified", isVerified + "");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "", 0);
            }
            else {

                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, msg.message, 0);
                }
                else {
                    // phoneVip arrives as text, so "12" yields 12. An empty or missing value skips
                    // parsing, and non-numeric text leaves 0 because TryParse sets its output to 0
                    // when it fails.
                    int vipPhone = 0;
                    if(!string.IsNullOrEmpty(msg.phoneVip))
                    {
                        int.TryParse(msg.phoneVip,out vipPhone);
                    }
                    callback(false, msg.message, vipPhone);
                }
            }

        }
    }

    /// <summary>
    /// Logs in with user name, password and device id sent as headers. On resultCode 1 the session
    /// is stored as in ApiCreateNewUser. The server message reaches the callback on both outcomes,
    /// and an empty string is passed on transport failure.
    /// </summary>
    public IEnumerator ApiLoginByUserNameAndPassword(string userName, string password, string deviceID, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_USERNAME_PASSWORD, form))
        {
            www.SetRequestHeader("username", userName);
            www.SetRequestHeader("password", password);
            www.SetRequestHeader("deviceid", deviceID);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {

                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    Debug.Log("DataUserInfo" + userInfo.info.id);
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }

        }
    }

    /// <summary>
    /// Logs in with only a phone number and a device id. The callback runs before the success log
    /// line, so anything the callback changes is already done when the id is logged.
    /// </summary>
    public IEnumerator ApiLoginByPhoneNumbers(string phoneNumbers, string deviceID, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_PHONE_NUMBERS, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("deviceid", deviceID);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else {

                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, msg.message);
                    Debug.Log("DataUserInfo" + userInfo.info.id);
                }
                else {
                    callback(false, msg.message);
                }
            }

        }
    }

    /// <summary>
    /// Logs in with an activation code and the device id, plus a user id when the caller has one.
    /// </summary>
    public IEnumerator ApiLoginByActiveCode(string code, string deviceID, int userID, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_ACTIVE_CODE, form))
        {
            www.SetRequestHeader("code", code);
            www.SetRequestHeader("deviceid", deviceID);
            // A user id of 0 or below is sent as an empty header, e.g. 0 becomes "" and 42 becomes
            // "42".
            string stringUserID = userID > 0 ? userID + "" : "";
            www.SetRequestHeader("userid", stringUserID);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {

                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                // Only the HTTP status code is logged here, not the body.
                Debug.Log("ActiveCode:" + www.responseCode);
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    Debug.Log("DataUserInfo" + userInfo.info.id);
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }

        }
    }


    /// <summary>
    /// Loads the packages for a user id into dataPackage.
    /// </summary>
    public IEnumerator ApiGetListPackage(string userid, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PACKAGE, form))
        {
             www.SetRequestHeader("userid", userid);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                dataPackage = new DataPackage();
                string json = www.downloadHandler.text;
                Debug.Log("ListPackage:" + json);
                dataPackage = JsonConvert.DeserializeObject<DataPackage>(json);

                callback(true);
            }
        }
    }


    /// <summary>
    /// Submits a package purchase. Unlike most methods here, every value goes into the form body,
    /// and numberLessoned is sent under the name learnedDays. The callback reports true for any
    /// successful HTTP reply without reading a result code, and the parsed reply is left in
    /// buyPackage for the caller to check.
    /// </summary>
    public IEnumerator ApiBuyPackage(string name, string phone, string address, string packageid, string type, string userId, string token, string birthDay, string numberLessoned, string avgPoint, string transactionId, System.Action<bool> callback)
    {
        Debug.Log("Name:" + name + "Phone:" + phone + "address:" + address + "packageid:" + packageid);
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        form.AddField("phone", phone);
        form.AddField("address", address);
        form.AddField("packageid", packageid);
        form.AddField("type", type);
        form.AddField("userid", userId);
        form.AddField("token", token);
        form.AddField("birthDay", birthDay);
        form.AddField("learnedDays", numberLessoned);
        form.AddField("avgPoint", avgPoint);
        form.AddField("transactionId", transactionId);

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_BUY_PACKAGE, form))
        {

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                Debug.Log("BUY PACKAGE:" + www.downloadHandler.text);
                buyPackage = JsonConvert.DeserializeObject<BuyPackage>(www.downloadHandler.text);

                callback(true);
            }
        }
    }
    /// <summary>
    /// Uploads a score for one part. All identifiers and the point value travel as text headers,
    /// and the json argument is sent whole in the "steps" header. Only resultCode 1 counts as
    /// success, and the reply is not kept beyond its message.
    /// </summary>
    public IEnumerator ApiUpPoint(string profileid, string token, string levelid, string unitid, string lessonid, string partid, string point, string json, string userid, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UP_POINT, form))
        {
            www.SetRequestHeader("profileid", profileid);
            www.SetRequestHeader("token", token);
            www.SetRequestHeader("levelid", levelid);
            www.SetRequestHeader("unitid", unitid);
            www.SetRequestHeader("lessonid", lessonid);
            www.SetRequestHeader("partid", partid);
            www.SetRequestHeader("point", point);
            www.SetRequestHeader("steps", json);
            www.SetRequestHeader("userid", userid);

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {
                ResponseMessage msg = new ResponseMessage();
                msg = JsonConvert.DeserializeObject<ResponseMessage>(www.downloadHandler.text);
                if (msg.resultCode == 1)
                {
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }
        }
    }

    /// <summary>
    /// Checks a phone number with the server. The callback's flag is resultCode == 1, and its text
    /// is the server message, or empty on transport failure.
    /// </summary>
    public IEnumerator ApiCheckPhone(string phoneNumbers, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_CHECK_PHONE, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {
                ResponseMessage msg = new ResponseMessage();
                msg = JsonConvert.DeserializeObject<ResponseMessage>(www.downloadHandler.text);
                if (msg.resultCode == 1)
                {
                    callback(true, msg.message);
                }
                else
                {
                    callback(false, msg.message);
                }
            }

        }
    }

    /// <summary>
    /// Sends phone, user id and token as form fields instead of headers. Success replaces userInfo
    /// and the stored session in the same way as the login methods.
    /// </summary>
    public IEnumerator ApiActiveCodeUpdateInfo(string phone, int userID, string token, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("phone", phone);
        form.AddField("userid", userID + "");
        form.AddField("token", token);

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_ACTIVE_CODE_UPDATE_INFO, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else {

                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                Debug.Log("Active update:" + www.responseCode);
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }

        }
    }

    /// <summary>
    /// Loads one profile into profileUser using the profile id and token headers.
    /// </summary>
    public IEnumerator ApiProfileUser(string profileid, string token, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_PROFILE_USER, form))
        {
            www.SetRequestHeader("profileid", profileid);
            www.SetRequestHeader("token", token);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                profileUser = new ProfileUser();
                string json = www.downloadHandler.text;
                Debug.Log("Profile User:" + json);
                profileUser = JsonConvert.DeserializeObject<ProfileUser>(json);
                callback(true);
            }
        }

    }

    /// <summary>
    /// Uses GET rather than POST, with user and profile ids as headers. The callback fires with
    /// true only when the parsed resultCode is 1. Any other code returns without calling it, while
    /// a transport error calls it with false.
    /// </summary>
    public IEnumerator ApiGetImageShare(string userid, string profileid, System.Action<bool> callback)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(LocalPathUtils.API_GET_IMAGE_SHARE))
        {
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("profileid", profileid);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                dataShareImage = new DataShareImage();
                string json = www.downloadHandler.text;
                Debug.Log("DataShareImage:" + json);
                dataShareImage = JsonConvert.DeserializeObject<DataShareImage>(json);

                if (dataShareImage.resultCode == 1)
                {
                    callback(true);
                }
            }
        }

    }

    /// <summary>
    /// Posts user, device and lesson ids to the log-report endpoint. It takes no callback and only
    /// logs the outcome, so callers cannot wait on its result.
    /// </summary>
    public IEnumerator ApiSaveLogReport(string userid, string deviceid, string lessonid)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_LOG_REPORT, form))
        {
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("lessonid", lessonid);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);

            }
            else
            {
                string json = www.downloadHandler.text;
                Debug.Log("SaveLogReport:" + json);
            }
        }

    }
    /// <summary>
    /// Builds an InfoPerRound from a content string and its point value; it makes no request.
    /// </summary>
    public InfoPerRound CreateInfoPerRound(string contentString, int point)
    {
        InfoPerRound infoPerRound = new InfoPerRound();
        infoPerRound.content = contentString;
        infoPerRound.point = point;
        return infoPerRound;
    }


    /// <summary>
    /// Checks a user id and token against the server. The request is aborted after 30 seconds, and
    /// any failure goes to the error branch with false. A valid token refreshes userInfo and the
    /// stored session from the reply.
    /// </summary>
    public IEnumerator ApiValidateToken(int userID, string token, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_VALIDATE_TOKEN, form))
        {
            www.SetRequestHeader("userid", userID + "");
            www.SetRequestHeader("token", token);
            www.timeout = 30;

            yield return www.SendWebRequest();

            Debug.Log(www.responseCode);

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {

                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    Debug.Log("DataUserInfo" + userInfo.info.id);
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }

        }
    }

    public IEnumerator ApiUpdateProfileInfo(string fullName, string birthday, int gender, byte[] bytes, int profileID, string token, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("fullname", fullName);
        form.AddField("birthday", birthday);
        form.AddField("gender", gender + "");
        form.AddField("profileid", profileID);
        form.AddField("token", token);
        if (bytes.Length > 0)
        {
            form.AddBinaryData("image", bytes);
        }

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_PROFILE_INFO, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, www.error);
            }
            else
            {
                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }
        }
    }

    /// <summary>
    /// Changes one user attribute per call, chosen by typeInput: 0 full name, 1 phone, 2 user name,
    /// 3 email, 4 address, 5 password. For example, typeInput 3 adds only the email field beside
    /// userid and token. Only the argument that matches typeInput is read, and a value outside 0 to
    /// 5 sends just userid and token.
    /// </summary>
    public IEnumerator ApiUpdateUserInfo(int userID, string token, int typeInput, System.Action<bool, string> callback, string phoneNumbers = null, string fullName = null, string address = null, string email = null, string password = null, string userName = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", userID + "");
        form.AddField("token", token);
        switch (typeInput)
        {
            case 0:
                form.AddField("fullname", fullName);
                break;
            case 1:
                form.AddField("phone", phoneNumbers);
                break;
            case 2:
                form.AddField("username", userName);
                break;
            case 3:
                form.AddField("email", email);
                break;
            case 4:
                form.AddField("address", address);
                break;
            case 5:
                form.AddField("password", password);
                break;


        }

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_USER_INFO, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, www.error);
            }
            else
            {
                ResponseMessage msg = new ResponseMessage();
                string json = www.downloadHandler.text;
                msg = JsonConvert.DeserializeObject<ResponseMessage>(json);
                // The result code and message are logged before branching, on both outcomes.
                Debug.Log(msg.resultCode);
                Debug.Log(msg.message);
                if (msg.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(json);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }
        }
    }

    public IEnumerator ApiLessonReport(string profileid, string token, string lessonid, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LESSON_REPORT, form))
        {
            www.SetRequestHeader("profileid", profileid);
            www.SetRequestHeader("token", token);
            www.SetRequestHeader("lessonid", lessonid);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                lessonReport = new LessonReport();
                string json = www.downloadHandler.text;
                Debug.Log("Lesson Report:" + json);
                lessonReport = JsonConvert.DeserializeObject<LessonReport>(json);
                callback(true);
            }
        }

    }

    /// <summary>
    /// Reads banners from the config endpoint without sending headers. The body must be an object
    /// whose data member holds a banners array. The top level becomes a dictionary, its data value
    /// is turned back into JSON text and parsed again, and banners is then parsed into the list. A
    /// missing data or banners key throws KeyNotFoundException, and the callback is not reached.
    /// </summary>
    public IEnumerator ApiGetBanner(System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_CONFIG, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(www.downloadHandler.text);
                var replyData = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["data"].ToString());
                dataBanner = JsonConvert.DeserializeObject<List<DataBanner>>(replyData["banners"].ToString());
                callback(true);
            }
        }
    }

    /// <summary>
    /// Calls the same endpoint as ApiGetBanner, but sends device, gender, subtitle and platform
    /// headers and parses the whole reply into dataConfig. The platform value goes under the header
    /// name platformAction.
    /// </summary>
    public IEnumerator ApiGetConfig(string deviceid, string gender, string subtitle, string platform, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_CONFIG, form))
        {
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("gender", gender);
            www.SetRequestHeader("subtitle", subtitle);
            www.SetRequestHeader("platformAction", platform);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                dataConfig = new DataConfig();
                string json = www.downloadHandler.text;
                Debug.Log("Data Config:" + json);
                dataConfig = JsonConvert.DeserializeObject<DataConfig>(json);
                callback(true);
            }
        }
    }

    /// <summary>
    /// Registers a notification token for a user. The token is sent in the "token" header with the
    /// user id and device OS, and the callback flag is resultCode == 1.
    /// </summary>
    public IEnumerator ApiAddNotifyToken(int userID, string firebaseToken, string deviceOS, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_ADD_NOTIFY_TOKEN, form))
        {
            www.SetRequestHeader("userid", userID + "");
            www.SetRequestHeader("token", firebaseToken);
            www.SetRequestHeader("deviceos", deviceOS);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {

                ResponseMessage msg = new ResponseMessage();
                msg = JsonConvert.DeserializeObject<ResponseMessage>(www.downloadHandler.text);
                if (msg.resultCode == 1)
                {
                    callback(true, msg.message);
                }
                else {
                    callback(false, msg.message);
                }
            }

        }
    }

    /// <summary>
    /// Loads notifications for a user, and the optional id header is sent only when id is not
    /// empty. The callback gives false both on transport failure and when the parsed list is empty.
    /// In the second case notifyDatas is still replaced with that empty list.
    /// </summary>
    public IEnumerator ApiGetAllNotifies(string userID, System.Action<bool> callback, string id = null)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_ALL_NOTIFY, form))
        {
            www.SetRequestHeader("userid", userID);
            if (!string.IsNullOrEmpty(id))
            {
                www.SetRequestHeader("id", id);
            }
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false);
            }
            else
            {
                notifyDatas = new List<NotifyData>();
                string json = www.downloadHandler.text;
                notifyDatas = JsonConvert.DeserializeObject<List<NotifyData>>(json);
                if (notifyDatas.Count > 0)
                {
                    callback(true);
                }
                else
                {
                    callback(false);

                }
            }

        }
    }

    /// <summary>
    /// Requests a one-time code for a phone number. The server's resultCode and message are logged,
    /// and the message reaches the callback on both outcomes.
    /// </summary>
    public IEnumerator ApiGetOTP(string phoneNumbers, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_OTP, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {
                ResponseMessage msg = new ResponseMessage();
                msg = JsonConvert.DeserializeObject<ResponseMessage>(www.downloadHandler.text);
                if (msg.resultCode == 1)
                {
                    Debug.Log("GetOTP " + msg.resultCode + " " + msg.message);
                    callback(true, msg.message);
                }
                else
                {
                    Debug.Log("GetOTP " + msg.resultCode + " " + msg.message);
                    callback(false, msg.message);
                }
            }
        }
    }

    /// <summary>
    /// Sends the phone number and the otp value as headers for checking. resultCode 1 means
    /// accepted, and the server's message is logged and passed to the callback either way.
    /// </summary>
    public IEnumerator ApiCheckOTP(string phoneNumbers, string otp, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_CHECK_OTP, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("otp", otp);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callback(false, "");
            }
            else
            {
                ResponseMessage msg = new ResponseMessage();
                msg = JsonConvert.DeserializeObject<ResponseMessage>(www.downloadHandler.text);
                if (msg.resultCode == 1)
                {
                    Debug.Log("CheckOTP " + msg.resultCode + " " + msg.message);
                    callback(true, msg.message);
                }
                else
                {
                    Debug.Log("CheckOTP " + msg.resultCode + " " + msg.message);
                    callback(false, msg.message);
                }
            }

        }
    }
}
