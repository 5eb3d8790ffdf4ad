/*
 * Schedules local notifications through a GameNotificationsManager held by a single persistent
 * instance. Start registers three channels whose ids are the class constants, and each
 * notification later takes one of those ids as its Group. The two Click methods each queue seven
 * daily reminders at 20:30 local time, one for each day after today, with a title and body picked
 * at random from five fixed pairs. SendStudyReminderAfterLock queues one reminder for the next
 * Monday and records in PlayerPrefs that it did. Every call goes through the same serialized
 * manager, which Start initializes.
 */
using NotificationSamples;
using Unity.Notifications.Android;
using UnityEngine;

public class DemoSendNotify : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; Loadding reaches the scheduling methods through this field.
    /// </summary>
    public static DemoSendNotify instance;
    public const string ChannelId = "default_channel_0";
    public const string BuyPackChannelId = "buy_channel_1";
    public const string StudyReminderChannelId = "study_channel_2";
    /// <summary>
    /// Assigned in the Inspector; every method here uses it without a null check.
    /// </summary>
    [SerializeField]
    protected GameNotificationsManager manager;

    private void Awake()
    {
        // The first instance becomes the shared one and survives scene loads; any later copy
        // removes only this component and leaves its GameObject in place.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    void Start()
    {
        var c0 = new GameNotificationChannel(ChannelId, "Default Game Channel", "Generic notifications");
        var c1 = new GameNotificationChannel(BuyPackChannelId, "Buy Channel", "Buy package notifications");
        var c2 = new GameNotificationChannel(StudyReminderChannelId, "Study Remind Channel", "Study Step notifications");
        // All three channels are registered together, so each id used as a Group below matches a
        // registered channel.
        manager.Initialize(c0, c1, c2);
    }

    /// <summary>
    /// Loadding calls this after the profile loads when the user has no VIP days and fewer than
    /// three lessons finished in the current level.
    /// </summary>
    public void ClickSendStudyReminder()
    {
        // Runs for i = 1 to 7, one notification per day: called on the 10th of a month, it
        // schedules the 11th through the 17th.
        for (int i = 1; i < 8; i++)
        {
            var notification = manager.CreateNotification();

            if (notification == null)
            {
                // A null notification ends the whole loop, so none of the remaining days are
                // scheduled.
                return;
            }

            // Random.Range with int bounds excludes 8, so the values 1 to 7 map to 1, 2, 3, 4, 0,
            // 1, 2: cases 1 and 2 each have two chances in seven and the others one.
            var randomize = Random.Range(1, 8) % 5;

            switch (randomize)
            {
                case 1:
                    notification.Title = "BÉ CÓ APP HAY. HÃY HỌC CÙNG BÉ";
                    notification.Body = "Nhắc bé yêu học Jalnenix mỗi ngày để phát triển toàn diện 4 kỹ năng Nghe, Nói, Đọc, Viết mẹ nhé!";
                    break;
                case 2:
                    notification.Title = "Mr Pink nhớ bạn";
                    notification.Body = "Ba mẹ hãy mở Jalnenix cho bé yêu cùng Mr Pink học tiếng Anh ngay thôi!";
                    break;
                case 3:
                    notification.Title = "Đừng quên Jalnenix hôm nay ba mẹ nhé!";
                    notification.Body = "Tiếng Anh cần chơi và học thường xuyên để bé yêu thẩm thấu và nhớ lâu!";
                    break;
                case 4:
                    notification.Title = "Con cần học PHÁT ÂM CHUẨN càng sớm càng tốt";
                    notification.Body = "Jalnenix với công nghệ iSpeak độc quyền sẽ giúp con PHÁT ÂM tiếng Anh CHUẨN để tự tin giao tiếp ngay từ bé!";
                    break;
                case 0:
                    notification.Title = "JALNENIX học mọi lúc, mọi nơi";
                    notification.Body = "Bé yêu của bạn có thể học tiếng Anh mọi lúc, mọi nơi với chỉ 15-20 phút mỗi ngày!";
                    break;
                default:
                    break;
            }
            notification.Group = ChannelId;
            var time = System.DateTime.Now;
            time = time.ToLocalTime();
            var date = time.AddDays(i);
            // Keeps only the date of now plus i days and sets the time to 20:30:00 local, so the
            // hour of the call does not shift delivery.
            date = new System.DateTime(date.Year, date.Month, date.Day, 20, 30, 0, System.DateTimeKind.Local);
            notification.DeliveryTime = date;
            // Marks the notification to be dismissed once it is tapped.
            notification.ShouldAutoCancel = true;

            manager.ScheduleNotification(notification);
            Debug.Log("Send noti study " + i + " done!");
        }
    }

    public void ClickSendBuyPackReminder()
    {
        // Uses the same schedule as the study reminders, seven evenings at 20:30 local, but with
        // the purchase texts and BuyPackChannelId as Group; Loadding calls it once three or more
        // lessons are finished.
        for (int i = 1; i < 8; i++)
        {
            var notification = manager.CreateNotification();

            if (notification == null)
            {
                return;
            }

            // Same weighting as above: cases 1 and 2 come up twice as often as 3, 4 and 0.
            var randomize = Random.Range(1, 8) % 5;

            switch (randomize)
            {
                case 1:
                    notification.Title = "GIẢM 51% HỌC PHÍ";
                    notification.Body = "Nhận thêm 3 tháng học miễn phí và sách dán Sticker trị giá 200.000 đồng khi đăng ký ngay trong hôm nay!";
                    break;
                case 2:
                    notification.Title = "MUA 1 TẶNG 1";
                    notification.Body = "Con cần học PHÁT ÂM CHUẨN càng sớm càng tốt. Click đăng ký mua Jalnenix để nhận MIỄN PHÍ SOLLABEX TIỂU HỌC - Chương trình TIẾNG ANH TIỂU HỌC được xây dựng theo giáo trình Bộ Giáo Dục!";
                    break;
                case 3:
                    notification.Title = "MỞ APP LIỀN TAY. NHẬN NGAY QUÀ HOT";
                    notification.Body = "Tặng sách dán Sticker trị giá 200.000 đồng, thêm 3 tháng học MIỄN PHÍ khi đăng ký ngay trong hôm nay!";
                    break;
                case 4:
                    notification.Title = "Cùng JALNENIX - Chung tay đẩy lùi CORONA";
                    notification.Body = "GIẢM 51% học phí khóa cơ bản, nhận thêm 3 tháng học miễn phí và sách dán Sticker trị giá 200.000 đồng khi đăng ký ngay trong hôm nay!";
                    break;
                case 0:
                    notification.Title = "JALNENIX triển khai nhiều ưu đãi trong hôm nay!";
                    notification.Body = "Click đăng ký ngay để được giảm 51% học phí khóa cơ bản, nhận thêm 3 tháng học miễn phí và sách dán Sticker trị giá 200.000 đồng!";
                    break;
                default:
                    break;
            }
            notification.Group = BuyPackChannelId;
            var time = System.DateTime.Now;
            time = time.ToLocalTime();
            var date = time.AddDays(i);
            date = new System.DateTime(date.Year, date.Month, date.Day, 20, 30, 0, System.DateTimeKind.Local);
            notification.DeliveryTime = date;
            notification.ShouldAutoCancel = true;

            manager.ScheduleNotification(notification);
            Debug.Log("Send noti buy pack " + i + " done!");
        }
    }

    /// <summary>
    /// Schedules a single notification rather than a series, grouped under the study channel.
    /// </summary>
    public void SendStudyReminderAfterLock()
    {
        var notification = manager.CreateNotification();

        if (notification == null)
        {
            return;
        }
        notification.Group = StudyReminderChannelId;
        notification.Title = "Jalnenix: Kế hoạch học tập";
        notification.Body = "Tiếp tục học với Mr Pink nhé!";
        var time = System.DateTime.Today;
        // Moves to the following Monday. On Wednesday (DayOfWeek 3) it adds 5 days; on Sunday (0)
        // it adds 1, and on Monday 7.
        time = time.AddDays(7 - ((int)System.DateTime.Today.DayOfWeek + 6) % 7);
        // Unlike the Click methods, the time is 20:00 with Utc kind rather than 20:30 local.
        time = new System.DateTime(time.Year, time.Month, time.Day, 20, 0, 0, System.DateTimeKind.Utc);
        notification.DeliveryTime = time;
        notification.ShouldAutoCancel = true;

        manager.ScheduleNotification(notification);
        Debug.Log("<Color=blue>Send noti study unlock done!</Color>");
        // Stores 1 under this key after scheduling; a null notification returns earlier, so in
        // that case the key stays unset.
        PlayerPrefs.SetInt("SendNotiStudyUnlock", 1);
    }


    private void GetCustomIntentData()
    {
    }
}
