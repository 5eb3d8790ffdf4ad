using System;
using System.Globalization;

/// <summary>
/// Date helpers for profiles and notifications. Birthdays travel as "yyyy-MM-dd" and are typed as
/// eight digits ddMMyyyy, which DateInput shows as dd/MM/yyyy.
/// </summary>
public static class AgeCalculator
{
    /// <summary>
    /// When the current part started, in Unix epoch milliseconds (set by Home_Part).
    /// </summary>
    public static double begin;

    /// <summary>
    /// Whole years from a "yyyy-MM-dd" birthday to today, e.g. "5 tuổi"; empty when unreadable.
    /// </summary>
    public static string GetYearNumbers(string birthday)
    {
        DateTime date;
        if (!TryParseStandard(birthday, out date)) return "";
        DateTime today = DateTime.Today;
        int years = today.Year - date.Year;
        if (date.Date > today.AddYears(-years)) years--;
        return years + " tuổi";
    }

    /// <summary>
    /// Typed digits ddMMyyyy (separators ignored) to "yyyy-MM-dd"; e.g. "05062015" gives
    /// "2015-06-05". Anything else is returned unchanged.
    /// </summary>
    public static string ReturnStandardFormat(string typed)
    {
        string digits = (typed ?? "").Replace("/", "").Replace("-", "").Replace(" ", "");
        DateTime date;
        if (digits.Length == 8 && DateTime.TryParseExact(digits, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
        return typed;
    }

    /// <summary>
    /// A "yyyy-MM-dd" birthday (a time part is ignored) to the typed form ddMMyyyy; e.g.
    /// "2015-06-05" gives "05062015". Anything else is returned unchanged.
    /// </summary>
    public static string TransToNewFormat(string birthday)
    {
        DateTime date;
        if (!TryParseStandard(birthday, out date)) return birthday;
        return date.ToString("ddMMyyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// How long ago an epoch-milliseconds time was, in Vietnamese: "Vừa xong", "5 phút trước",
    /// "3 giờ trước", "2 ngày trước".
    /// </summary>
    public static string DisplayTimeAgo(long time)
    {
        TimeSpan ago = DateTimeOffset.UtcNow - DateTimeOffset.FromUnixTimeMilliseconds(time);
        if (ago.TotalMinutes < 1) return "Vừa xong";
        if (ago.TotalHours < 1) return (int)ago.TotalMinutes + " phút trước";
        if (ago.TotalDays < 1) return (int)ago.TotalHours + " giờ trước";
        return (int)ago.TotalDays + " ngày trước";
    }

    static bool TryParseStandard(string text, out DateTime date)
    {
        date = default(DateTime);
        if (string.IsNullOrEmpty(text) || text.Length < 10) return false;
        return DateTime.TryParseExact(text.Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }
}
