// Stand-in for the game's server: the endpoints under /api/ that APIRequest calls, each reading
// the request as APIRequest sends it (headers or form fields) and answering from course.json and
// the state kept in memory. resultCode 1 is success; a failure carries resultCode 0 and a message
// as the real server would word it. Not part of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed partial class GameServer
    {
        sealed class User
        {
            public int id;
            public string username, password, full_name = "", phone = "", email = "", address = "";
            public string deviceid, level;
            public DateTime vipUntil = DateTime.MinValue;
            public DateTime created = DateTime.Now;
            /// <summary>Set by an activation code: the phone the code came with, and its kind.</summary>
            public string attach_phone;
            public bool voucher;
            public readonly List<int> profiles = new List<int>();
            public readonly List<string> pushTokens = new List<string>();
        }

        sealed class Profile
        {
            public int id, userId, gender;
            public string name = "", birthday = "", avatar = "";
            public DateTime created = DateTime.Now;
        }

        sealed class Points
        {
            public int profileId, levelId, unitId, lessonId, partId;
            public float point;
            public JObject steps;
            public DateTime time;
        }

        readonly Dictionary<int, User> users = new Dictionary<int, User>();
        readonly Dictionary<int, Profile> profiles = new Dictionary<int, Profile>();
        readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
        readonly Dictionary<string, (string code, DateTime expires)> otps = new Dictionary<string, (string, DateTime)>();
        readonly HashSet<string> verifiedPhones = new HashSet<string>();
        readonly HashSet<string> usedCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly List<Points> points = new List<Points>();
        readonly List<JObject> orders = new List<JObject>();
        readonly List<JObject> logs = new List<JObject>();
        readonly Dictionary<string, byte[]> stored = new Dictionary<string, byte[]>();
        readonly Random random = new Random();
        int nextUser = 1001, nextProfile = 5001, nextOrder = 1, nextUpload = 1;

        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

        /// <summary>The last OTP "texted" to a phone (also printed on the console), or null.</summary>
        public string LastOtp(string phone)
        {
            lock (gate) return otps.TryGetValue(phone ?? "", out var o) ? o.code : null;
        }

        /// <summary>What the server holds for a user: its account reply, with the level it was
        /// created on in info.</summary>
        public JObject Held(int userId)
        {
            lock (gate)
            {
                JObject reply = Account(users[userId], "", "");
                reply["info"]["level"] = users[userId].level;
                return reply;
            }
        }

        /// <summary>The accounts listed under "users" in course.json.</summary>
        void Seed()
        {
            foreach (JObject u in Course["users"] ?? new JArray())
            {
                User user = NewUser((string)u["deviceid"] ?? "");
                user.username = (string)u["username"];
                user.password = (string)u["password"];
                user.full_name = (string)u["full_name"] ?? "";
                user.phone = (string)u["phone"] ?? "";
                user.email = (string)u["email"] ?? "";
                user.address = (string)u["address"] ?? "";
                int days = (int?)u["days_vip"] ?? 0;
                if (days > 0) user.vipUntil = DateTime.Today.AddDays(days);
                foreach (JObject p in u["profiles"] ?? new JArray())
                    NewProfile(user, (string)p["profile_name"] ?? "", (string)p["birthday"] ?? "", (int?)p["gender"] ?? 0);
            }
        }

        /// <summary>The reply to one API call, or null for an unknown endpoint (HTTP 404).</summary>
        JToken Answer(string endpoint, Request r)
        {
            switch (endpoint)
            {
                case "exerciseinfo": return ExerciseInfo(r);
                case "product": return Product();
                case "level": return Level(r);
                case "lesson": return Lesson(r);
                case "part": return Part(r);
                case "createNewUser": return CreateNewUser(r);
                case "checkPhone": return CheckPhone(r);
                case "updateUserPhone": return UpdateUserPhone(r);
                case "login": return Login(r);
                case "loginByPhone": return LoginByPhone(r);
                case "activeCode": return ActiveCode(r);
                case "activeCodeUpdateInfo": return ActiveCodeUpdateInfo(r);
                case "validateToken": return ValidateToken(r);
                case "updateProfileInfo": return UpdateProfileInfo(r);
                case "updateUserInfo": return UpdateUserInfo(r);
                case "package": return Package();
                case "orderPackage": return OrderPackage(r);
                case "profile/info": return ProfileInfo(r);
                case "uppoint": return UpPoint(r);
                case "upmp3test": case "upmp3": return UpMp3(r);
                case "lesson/report": return LessonReport(r);
                case "getConfig": return Config();
                case "user/addfirebasetoken": return AddFirebaseToken(r);
                case "notify/getall": return Notifications(r);
                case "saveLogReport": return SaveLogReport(r);
                case "lastweekProfile": return LastWeekProfile(r);
                case "getOtp": return GetOtp(r);
                case "checkOtp": return CheckOtp(r);
                case "wordsInfo": return WordsInfo(r);
                default: return null;
            }
        }

        // ---- replies ----

        static JObject Ok(string message)
        {
            return new JObject { ["resultCode"] = 1, ["message"] = message };
        }

        static JObject Fail(string message)
        {
            return new JObject { ["resultCode"] = 0, ["message"] = message };
        }

        const string SessionExpired = "Phiên đăng nhập đã hết hạn, vui lòng đăng nhập lại";

        string MediaDomain { get { return (string)Course["mediaDomain"] ?? ""; } }

        static int DaysVip(User u)
        {
            return u.vipUntil <= DateTime.Today ? 0 : (u.vipUntil.Date - DateTime.Today).Days;
        }

        /// <summary>The account reply: the user, the user's profiles and the session token.</summary>
        JObject Account(User u, string token, string message)
        {
            string attach = u.attach_phone ?? u.phone;
            string state;
            if (string.IsNullOrEmpty(attach)) state = "1";
            else if (users.Values.Any(o => o != u && o.phone == attach)) state = "2";
            else if (u.phone == attach) state = "0";
            else state = "3";
            JObject reply = Ok(message);
            reply["info"] = new JObject
            {
                ["id"] = u.id,
                ["username"] = u.username ?? "",
                ["full_name"] = u.full_name,
                ["phone"] = u.phone,
                ["attach_phone"] = attach ?? "",
                ["email"] = u.email,
                ["address"] = u.address,
                ["days_vip"] = DaysVip(u),
                ["active_state"] = state,
                ["is_voucher"] = u.voucher ? "1" : "0",
            };
            reply["users"] = new JArray(u.profiles.Select(id => profiles[id]).Select(p => new JObject
            {
                ["id"] = p.id,
                ["profile_name"] = p.name,
                ["birthday"] = p.birthday,
                ["gender"] = p.gender,
                ["avatar"] = p.avatar,
                ["created_at"] = p.created.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            }));
            reply["access_token"] = new JArray(new JObject { ["token"] = token });
            return reply;
        }

        // ---- state helpers ----

        User NewUser(string deviceid)
        {
            var u = new User { id = nextUser++, deviceid = deviceid };
            users[u.id] = u;
            return u;
        }

        Profile NewProfile(User u, string name, string birthday, int gender)
        {
            var p = new Profile { id = nextProfile++, userId = u.id, name = name, birthday = birthday, gender = gender };
            profiles[p.id] = p;
            u.profiles.Add(p.id);
            return p;
        }

        string NewToken(User u)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = u.id;
            return token;
        }

        /// <summary>The user whose id and session token these are, or null.</summary>
        User Authorize(string userid, string token)
        {
            if (!int.TryParse(userid, out int id) || token == null) return null;
            return tokens.TryGetValue(token, out int owner) && owner == id && users.TryGetValue(id, out User u) ? u : null;
        }

        /// <summary>The profile, when the token is a session of the profile's user.</summary>
        Profile AuthorizeProfile(string profileid, string token)
        {
            if (!int.TryParse(profileid, out int id) || !profiles.TryGetValue(id, out Profile p)) return null;
            return Authorize(p.userId.ToString(), token) != null ? p : null;
        }

        User OwnerOfPhone(string phone)
        {
            return string.IsNullOrEmpty(phone) ? null : users.Values.FirstOrDefault(u => u.phone == phone);
        }

        static bool ValidPhone(string phone)
        {
            return !string.IsNullOrEmpty(phone) && phone.Length >= 8 && phone.Length <= 12 && phone.All(char.IsDigit);
        }

        string Store(string path, byte[] data)
        {
            stored[path] = data;
            return MediaDomain + path;
        }

        // ---- course ----

        IEnumerable<JObject> Levels { get { return (Course["levels"] ?? new JArray()).Cast<JObject>(); } }
        IEnumerable<JObject> Lessons { get { return Levels.SelectMany(l => l["units"].Cast<JObject>()).SelectMany(u => u["lessons"].Cast<JObject>()); } }
        IEnumerable<JObject> Parts { get { return Lessons.SelectMany(l => l["parts"].Cast<JObject>()); } }

        JObject Exercise(int id)
        {
            return Course["exercises"]?[id.ToString()] as JObject;
        }

        static int Int(string s, int fallback = -1)
        {
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : fallback;
        }

        JToken ExerciseInfo(Request r)
        {
            JObject exercise = Exercise(Int(r.Header("exerciseid")));
            if (exercise == null) return Fail("Không tìm thấy bài tập");
            JObject reply = Ok("");
            reply["data"] = exercise["data"].DeepClone();
            reply["data"]["id"] = Int(r.Header("exerciseid"));
            return reply;
        }

        /// <summary>The level list; "{}" when the course has no level.</summary>
        JToken Product()
        {
            var levels = Levels.ToList();
            if (levels.Count == 0) return new JObject();
            JObject reply = Ok("");
            reply["data"] = new JArray(levels.Select(l => new JObject
            {
                ["id"] = l["id"],
                ["level"] = l["level"],
                ["name"] = l["name"],
                ["vocabulary"] = l["vocabulary"],
                ["sentence"] = l["sentence"],
            }));
            return reply;
        }

        /// <summary>A level's units, each with its lessons.</summary>
        JToken Level(Request r)
        {
            int id = Int(r.Header("id"));
            JObject level = Levels.FirstOrDefault(l => (int)l["id"] == id);
            if (level == null) return Fail("Không tìm thấy cấp độ");
            JObject reply = Ok("");
            reply["data"] = new JArray(level["units"].Select(u => new JObject
            {
                ["id"] = u["id"],
                ["name"] = u["name"],
                ["description"] = u["description"],
                ["lessons"] = new JArray(u["lessons"].Select(l => new JObject
                {
                    ["id"] = l["id"],
                    ["name"] = l["name"],
                    ["description"] = l["description"],
                    ["image"] = l["image"],
                    ["lesson_code"] = l["lesson_code"],
                    ["sticker"] = l["sticker"],
                })),
            }));
            return reply;
        }

        /// <summary>A lesson's parts.</summary>
        JToken Lesson(Request r)
        {
            int id = Int(r.Header("id"));
            JObject lesson = Lessons.FirstOrDefault(l => (int)l["id"] == id);
            if (lesson == null) return Fail("Không tìm thấy bài học");
            JObject reply = Ok("");
            reply["data"] = new JArray(lesson["parts"].Select(p => new JObject
            {
                ["id"] = p["id"],
                ["name"] = p["name"],
                ["image"] = p["image"],
                ["part_code"] = p["part_code"],
            }));
            return reply;
        }

        /// <summary>A part's games in play order, with each exercise's platform code.</summary>
        JToken Part(Request r)
        {
            int id = Int(r.Header("id"));
            JObject part = Parts.FirstOrDefault(p => (int)p["id"] == id);
            if (part == null) return Fail("Không tìm thấy phần học");
            JObject reply = Ok("");
            reply["games"] = new JArray(part["games"].Select(g => new JObject
            {
                ["id"] = (int)g,
                ["platformId"] = Int((string)Exercise((int)g)?["data"]?["platform_code"], 0),
            }));
            return reply;
        }

        // ---- accounts ----

        JToken CreateNewUser(Request r)
        {
            User u = NewUser(r.Header("deviceid") ?? "");
            u.level = r.Header("level");
            NewProfile(u, "Bé", r.Header("birthday") ?? "", 0);
            return Account(u, NewToken(u), "Tạo tài khoản thành công");
        }

        JToken CheckPhone(Request r)
        {
            string phone = r.Header("phone");
            if (!ValidPhone(phone)) return Fail("Số điện thoại không hợp lệ");
            return OwnerOfPhone(phone) != null ? Ok("Số điện thoại đã được đăng ký") : Fail("Số điện thoại chưa được đăng ký");
        }

        /// <summary>Links a phone to the user. A phone of another account fails with phoneVip "1"
        /// unless it was verified by OTP (verified 1): then the device goes on with that account.</summary>
        JToken UpdateUserPhone(Request r)
        {
            User u = Authorize(r.Header("userid"), r.Header("token"));
            if (u == null) return Fail(SessionExpired);
            string phone = r.Header("phone");
            if (!ValidPhone(phone)) return Fail("Số điện thoại không hợp lệ");
            User owner = OwnerOfPhone(phone);
            if (owner == null || owner == u)
            {
                u.phone = phone;
                if (r.Header("verified") == "1") verifiedPhones.Remove(phone);
                return Account(u, r.Header("token"), "Cập nhật số điện thoại thành công");
            }
            if (r.Header("verified") == "1" && verifiedPhones.Remove(phone))
                return Account(owner, NewToken(owner), "Xác thực số điện thoại thành công");
            JObject reply = Fail("Số điện thoại đã được đăng ký tài khoản");
            reply["phoneVip"] = "1";
            return reply;
        }

        JToken Login(Request r)
        {
            string username = r.Header("username"), password = r.Header("password");
            User u = users.Values.FirstOrDefault(x => x.username != null && x.username == username && x.password == password);
            if (u == null) return Fail("Tên đăng nhập hoặc mật khẩu không đúng");
            return Account(u, NewToken(u), "Đăng nhập thành công");
        }

        /// <summary>Logs in with a phone whose OTP was just checked.</summary>
        JToken LoginByPhone(Request r)
        {
            string phone = r.Header("phone");
            if (!verifiedPhones.Contains(phone ?? "")) return Fail("Số điện thoại chưa được xác thực");
            User u = OwnerOfPhone(phone);
            if (u == null) return Fail("Số điện thoại chưa đăng ký tài khoản");
            verifiedPhones.Remove(phone);
            return Account(u, NewToken(u), "Đăng nhập thành công");
        }

        /// <summary>Redeems an activation code (course.json "codes") for the user, or for a new
        /// account of this device when no user id is sent.</summary>
        JToken ActiveCode(Request r)
        {
            string code = (r.Header("code") ?? "").Trim();
            JObject entry = (Course["codes"] ?? new JArray()).Cast<JObject>()
                .FirstOrDefault(c => string.Equals((string)c["code"], code, StringComparison.OrdinalIgnoreCase));
            if (entry == null) return Fail("Mã kích hoạt không đúng");
            if (usedCodes.Contains(code)) return Fail("Mã kích hoạt đã được sử dụng");
            User u;
            string userid = r.Header("userid");
            if (!string.IsNullOrEmpty(userid))
            {
                if (!users.TryGetValue(Int(userid), out u)) return Fail("Không tìm thấy tài khoản");
            }
            else
            {
                u = NewUser(r.Header("deviceid") ?? "");
                NewProfile(u, "Bé", "", 0);
            }
            usedCodes.Add(code);
            DateTime from = u.vipUntil > DateTime.Today ? u.vipUntil : DateTime.Today;
            u.vipUntil = from.AddDays((int?)entry["days"] ?? 0);
            u.voucher = (bool?)entry["voucher"] ?? false;
            u.attach_phone = (string)entry["phone"] ?? "";
            if (u.attach_phone == "") u.attach_phone = null;
            return Account(u, NewToken(u), "Kích hoạt thành công");
        }

        /// <summary>Links the phone of an activation to the user; a phone of another account must
        /// have been verified by OTP first, and then moves to this user.</summary>
        JToken ActiveCodeUpdateInfo(Request r)
        {
            string token = r.Field("token");
            User u = Authorize(r.Field("userid"), token);
            if (u == null) return Fail(SessionExpired);
            string phone = r.Field("phone");
            if (!ValidPhone(phone)) return Fail("Số điện thoại không hợp lệ");
            User owner = OwnerOfPhone(phone);
            if (owner != null && owner != u)
            {
                if (!verifiedPhones.Remove(phone)) return Fail("Số điện thoại đã được đăng ký, vui lòng xác thực số điện thoại");
                owner.phone = "";
            }
            else verifiedPhones.Remove(phone);
            u.phone = phone;
            u.attach_phone = phone;
            return Account(u, token, "Cập nhật thông tin thành công");
        }

        JToken ValidateToken(Request r)
        {
            string token = r.Header("token");
            User u = Authorize(r.Header("userid"), token);
            return u == null ? Fail(SessionExpired) : Account(u, token, "Token hợp lệ");
        }

        JToken UpdateProfileInfo(Request r)
        {
            string token = r.Field("token");
            Profile p = AuthorizeProfile(r.Field("profileid"), token);
            if (p == null) return Fail(SessionExpired);
            if (r.Field("fullname") != null) p.name = r.Field("fullname");
            if (r.Field("birthday") != null) p.birthday = r.Field("birthday");
            if (r.Field("gender") != null) p.gender = Int(r.Field("gender"), p.gender);
            if (r.Files.TryGetValue("image", out byte[] image) && image.Length > 0)
                p.avatar = Store("/upload/avatar/" + p.id + "-" + nextUpload++ + ".png", image);
            return Account(users[p.userId], token, "Cập nhật hồ sơ thành công");
        }

        JToken UpdateUserInfo(Request r)
        {
            string token = r.Field("token");
            User u = Authorize(r.Field("userid"), token);
            if (u == null) return Fail(SessionExpired);
            if (r.Field("fullname") != null) u.full_name = r.Field("fullname");
            if (r.Field("email") != null) u.email = r.Field("email");
            if (r.Field("address") != null) u.address = r.Field("address");
            string phone = r.Field("phone");
            if (phone != null)
            {
                if (!ValidPhone(phone)) return Fail("Số điện thoại không hợp lệ");
                User owner = OwnerOfPhone(phone);
                if (owner != null && owner != u) return Fail("Số điện thoại đã được đăng ký tài khoản");
                u.phone = phone;
            }
            string username = r.Field("username");
            if (username != null)
            {
                username = username.Trim();
                if (username.Length == 0) return Fail("Tên đăng nhập không được để trống");
                if (users.Values.Any(o => o != u && o.username == username)) return Fail("Tên đăng nhập đã tồn tại");
                u.username = username;
            }
            string password = r.Field("password");
            if (password != null)
            {
                if (password.Trim().Length < 6) return Fail("Mật khẩu phải có ít nhất 6 ký tự");
                u.password = password.Trim();
            }
            return Account(u, token, "Cập nhật thông tin thành công");
        }

        JToken GetOtp(Request r)
        {
            string phone = r.Header("phone");
            if (!ValidPhone(phone)) return Fail("Số điện thoại không hợp lệ");
            string code = random.Next(0, 10000).ToString("D4");
            otps[phone] = (code, DateTime.Now.AddMinutes(5));
            Console.WriteLine("[server] SMS to " + phone + ": OTP " + code);
            return Ok("Mã xác thực đã được gửi tới số " + phone);
        }

        JToken CheckOtp(Request r)
        {
            string phone = r.Header("phone") ?? "", otp = (r.Header("otp") ?? "").Trim();
            if (!otps.TryGetValue(phone, out var sent) || sent.code != otp) return Fail("Mã xác thực không đúng");
            if (sent.expires < DateTime.Now) return Fail("Mã xác thực đã hết hạn");
            otps.Remove(phone);
            verifiedPhones.Add(phone);
            return Ok("Xác thực thành công");
        }

        JToken AddFirebaseToken(Request r)
        {
            if (!users.TryGetValue(Int(r.Header("userid")), out User u)) return Fail("Không tìm thấy tài khoản");
            string token = r.Header("token");
            if (string.IsNullOrEmpty(token)) return Fail("Token không hợp lệ");
            if (!u.pushTokens.Contains(token)) u.pushTokens.Add(token);
            return Ok("Đã lưu token");
        }

        // ---- packages, config, notifications ----

        JToken Package()
        {
            JObject reply = Ok("");
            reply["data"] = Course["packages"]?.DeepClone() ?? new JArray();
            reply["campain"] = Course["campain"]?.DeepClone() ?? new JArray();
            return reply;
        }

        JToken OrderPackage(Request r)
        {
            User u = Authorize(r.Field("userid"), r.Field("token"));
            if (u == null) return Fail(SessionExpired);
            string packageid = r.Field("packageid");
            if (!(Course["packages"] ?? new JArray()).Any(p => (string)p["id"] == packageid)) return Fail("Gói cước không tồn tại");
            if (r.Field("type") == "1")
            {
                if (string.IsNullOrWhiteSpace(r.Field("name"))) return Fail("Vui lòng nhập họ tên");
                if (!ValidPhone(r.Field("phone"))) return Fail("Số điện thoại không hợp lệ");
                if (string.IsNullOrWhiteSpace(r.Field("address"))) return Fail("Vui lòng nhập địa chỉ");
            }
            var order = new JObject { ["id"] = nextOrder++, ["userid"] = u.id, ["time"] = DateTime.Now };
            foreach (string f in new[] { "name", "phone", "address", "packageid", "type", "birthDay", "learnedDays", "avgPoint", "transactionId" })
                order[f] = r.Field(f);
            orders.Add(order);
            JObject reply = Ok("Đặt mua gói cước thành công");
            reply["orderId"] = order["id"];
            return reply;
        }

        JToken Config()
        {
            JObject reply = Ok("");
            reply["data"] = new JObject
            {
                ["configs"] = Course["configs"]?.DeepClone() ?? new JArray(),
                ["banners"] = Course["banners"]?.DeepClone() ?? new JArray(),
            };
            return reply;
        }

        /// <summary>A bare JSON array of notifications; only the one asked for when an id is sent.</summary>
        JToken Notifications(Request r)
        {
            if (!users.ContainsKey(Int(r.Header("userid")))) return new JArray();
            string id = r.Header("id");
            return new JArray((Course["notifications"] ?? new JArray())
                .Where(n => string.IsNullOrEmpty(id) || (string)n["id"] == id).Select(n => n.DeepClone()));
        }

        JToken SaveLogReport(Request r)
        {
            logs.Add(new JObject { ["userid"] = r.Header("userid"), ["deviceid"] = r.Header("deviceid"), ["lessonid"] = r.Header("lessonid"), ["time"] = DateTime.Now });
            return Ok("Đã lưu báo cáo");
        }

        /// <summary>The sound-alikes of each comma-separated word (course.json "words").</summary>
        JToken WordsInfo(Request r)
        {
            var reply = new JObject();
            foreach (string w in (r.Header("word") ?? "").Split(','))
            {
                string word = w.Trim().ToLowerInvariant();
                if (word.Length == 0 || reply.ContainsKey(word)) continue;
                reply[word] = Course["words"]?[word]?.DeepClone() ?? new JObject { ["right"] = new JArray(), ["approximate"] = new JArray() };
            }
            return reply;
        }

        JToken UpMp3(Request r)
        {
            if (r.Files.Count == 0) return Fail("Không có tệp ghi âm");
            JObject reply = Ok("Tải lên thành công");
            reply["path"] = Store("/upload/mp3/" + nextUpload++ + ".mp3", r.Files.Values.First());
            return reply;
        }

        // ---- points and reports ----

        /// <summary>Keeps a part's points: the part's average and the steps (one per exercise, with
        /// each round's content and point).</summary>
        JToken UpPoint(Request r)
        {
            Profile p = AuthorizeProfile(r.Header("profileid"), r.Header("token"));
            if (p == null) return Fail(SessionExpired);
            if (!float.TryParse(r.Header("point"), NumberStyles.Float, CultureInfo.InvariantCulture, out float point))
                return Fail("Điểm không hợp lệ");
            JObject steps;
            try
            {
                var parsed = JObject.Parse(string.IsNullOrEmpty(r.Header("steps")) ? "{}" : r.Header("steps"));
                steps = parsed["steps"] as JObject ?? parsed;
            }
            catch (Newtonsoft.Json.JsonException) { return Fail("Dữ liệu bài học không hợp lệ"); }
            points.Add(new Points
            {
                profileId = p.id,
                levelId = Int(r.Header("levelid")),
                unitId = Int(r.Header("unitid")),
                lessonId = Int(r.Header("lessonid")),
                partId = Int(r.Header("partid")),
                point = point,
                steps = steps,
                time = DateTime.Now,
            });
            return Ok("Cập nhật điểm thành công");
        }

        /// <summary>The latest points of each part the profile played.</summary>
        List<Points> LatestPoints(int profileId)
        {
            return points.Where(x => x.profileId == profileId)
                .GroupBy(x => x.partId).Select(g => g.OrderBy(x => x.time).Last()).ToList();
        }

        /// <summary>The lessons whose every part has points, with the time the last one came.</summary>
        List<(JObject lesson, int levelId, DateTime when)> FinishedLessons(List<Points> latest)
        {
            var done = new List<(JObject, int, DateTime)>();
            foreach (JObject level in Levels)
                foreach (JObject lesson in level["units"].SelectMany(u => u["lessons"]).Cast<JObject>())
                {
                    var parts = lesson["parts"].Select(x => (int)x["id"]).ToList();
                    var got = latest.Where(x => parts.Contains(x.partId)).ToList();
                    if (parts.Count > 0 && parts.All(id => got.Any(x => x.partId == id)))
                        done.Add((lesson, (int)level["id"], got.Max(x => x.time)));
                }
            return done;
        }

        string SkillOf(string exerciseId)
        {
            return (string)Course["exercises"]?[exerciseId]?["skill"] ?? "read";
        }

        IEnumerable<(string exercise, float point)> StepPoints(Points p)
        {
            foreach (var step in p.steps.Properties())
                if (step.Value is JObject s && s["point"] != null && s["point"].Type != JTokenType.Null)
                    yield return (step.Name, (float)s["point"]);
        }

        static JObject Statistics(IEnumerable<(JObject lesson, int levelId, DateTime when)> lessons)
        {
            var list = lessons.ToList();
            return new JObject
            {
                ["lessonFinished"] = new JArray(list.Select(l => (int)l.lesson["id"])),
                ["totalWordLearned"] = list.Sum(l => (int?)l.lesson["totalWord"] ?? 0),
                ["totalSentenceLearned"] = list.Sum(l => (int?)l.lesson["totalSentence"] ?? 0),
            };
        }

        /// <summary>The profile's learning results, built from what uppoint stored.</summary>
        JToken ProfileInfo(Request r)
        {
            Profile p = AuthorizeProfile(r.Header("profileid"), r.Header("token"));
            if (p == null) return Fail(SessionExpired);
            List<Points> latest = LatestPoints(p.id);
            var finished = FinishedLessons(latest);
            var levelInfos = new JObject();
            // Every level of the course has its entry, with zeros where nothing was played.
            foreach (int levelId in Levels.Select(l => (int)l["id"]))
            {
                var group = latest.Where(x => x.levelId == levelId).ToList();
                JObject info = Statistics(finished.Where(f => f.levelId == levelId));
                info["partPoints"] = new JObject(group.Select(x => new JProperty(x.partId.ToString(), x.point)));
                var steps = group.SelectMany(StepPoints).ToList();
                foreach (string skill in new[] { "listen", "speak", "read", "write" })
                {
                    var mine = steps.Where(s => SkillOf(s.exercise) == skill).ToList();
                    info[skill] = mine.Count == 0 ? 0f : (float)Math.Round(mine.Average(s => s.point), 2);
                }
                levelInfos[levelId.ToString()] = info;
            }
            JObject reply = Ok("");
            reply["data"] = new JObject
            {
                ["profileStatistical"] = Statistics(finished),
                ["lastweekStatistical"] = Statistics(finished.Where(f => f.when >= DateTime.Now.AddDays(-7))),
                ["levelInfos"] = levelInfos,
            };
            return reply;
        }

        /// <summary>One lesson's report: each round the profile played, by skill, and how it
        /// ranks against the other profiles that played the lesson.</summary>
        JToken LessonReport(Request r)
        {
            Profile p = AuthorizeProfile(r.Header("profileid"), r.Header("token"));
            if (p == null) return Fail(SessionExpired);
            int lessonId = Int(r.Header("lessonid"));
            JObject lesson = Lessons.FirstOrDefault(l => (int)l["id"] == lessonId);
            if (lesson == null) return Fail("Không tìm thấy bài học");
            var lines = new Dictionary<string, JArray> { ["listen"] = new JArray(), ["speak"] = new JArray(), ["read"] = new JArray(), ["write"] = new JArray() };
            foreach (Points part in LatestPoints(p.id).Where(x => x.lessonId == lessonId))
                foreach (var step in part.steps.Properties())
                {
                    if (!(step.Value is JObject s) || !(s["result"] is JObject rounds)) continue;
                    string skill = SkillOf(step.Name);
                    if (!lines.ContainsKey(skill)) continue;
                    foreach (var round in rounds.Properties())
                    {
                        var line = new JObject { ["content"] = (string)round.Value["content"] ?? "", ["point"] = (float?)round.Value["point"] ?? 0f };
                        if (skill == "speak")
                        {
                            JToken question = Course["exercises"]?[step.Name]?["data"]?["questions"]?
                                .FirstOrDefault(q => (string)q["id"] == round.Name);
                            line["mp3OfSystem"] = (string)question?["voice"] ?? "";
                        }
                        lines[skill].Add(line);
                    }
                }
            float Average(int profileId)
            {
                var mine = LatestPoints(profileId).Where(x => x.lessonId == lessonId).ToList();
                return mine.Count == 0 ? 0f : mine.Average(x => x.point);
            }
            var others = points.Where(x => x.lessonId == lessonId && x.profileId != p.id).Select(x => x.profileId).Distinct().ToList();
            float my = Average(p.id);
            int rank = others.Count == 0 ? 100 : (int)Math.Round(100.0 * others.Count(o => Average(o) < my) / others.Count);
            JObject reply = Ok("");
            reply["data"] = new JObject
            {
                ["rank"] = rank,
                ["totalWord"] = (int?)lesson["totalWord"] ?? 0,
                ["totalSentence"] = (int?)lesson["totalSentence"] ?? 0,
                ["listens"] = lines["listen"],
                ["speaks"] = lines["speak"],
                ["reads"] = lines["read"],
                ["writes"] = lines["write"],
            };
            return reply;
        }

        /// <summary>The address of the weekly result image of a profile of the user.</summary>
        JToken LastWeekProfile(Request r)
        {
            if (!users.TryGetValue(Int(r.Header("userid")), out User u)) return Fail("Không tìm thấy tài khoản");
            int profileId = Int(r.Header("profileid"));
            if (!u.profiles.Contains(profileId)) return Fail("Không tìm thấy hồ sơ");
            JObject reply = Ok("");
            reply["image_path"] = Store("/share/lastweek/" + profileId + "-" + DateTime.Today.ToString("yyyyMMdd") + ".png", BlankPng);
            return reply;
        }
    }
}
