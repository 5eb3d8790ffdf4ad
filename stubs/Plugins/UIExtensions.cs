// Stand-in for the Unity UI Extensions plug-in (UnityEngine.UI.Extensions): the horizontal page
// snapper and the example scrolling date picker that the sign-up screens use. They keep their
// page and date; nothing is scrolled or drawn. The plug-in itself is not rebuilt.
using System;

namespace UnityEngine.UI.Extensions
{
    /// <summary>Pages a ScrollRect's content one screen at a time. The pages are the children of
    /// the ScrollRect's content when the scene has set one up; otherwise there is no last page.</summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int _currentPage;
        public int CurrentPage { get { return _currentPage; } }

        int PageCount
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                int n = scroll != null && scroll.content != null ? scroll.content.childCount : 0;
                return n > 0 ? n : int.MaxValue;
            }
        }

        public void NextScreen()
        {
            if (_currentPage < PageCount - 1) _currentPage++;
        }
    }
}

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>The scrolling day / month / year picker. It starts on today's date; SetDate is
    /// the user's choice (the host or a test makes it) and sets check.</summary>
    public class ScrollingCalendar : MonoBehaviour
    {
        public bool check;
        int day = DateTime.Today.Day, month = DateTime.Today.Month, year = DateTime.Today.Year;

        /// <summary>Chooses a date, as the user scrolling the three wheels would.</summary>
        public void SetDate(int year, int month, int day)
        {
            var d = new DateTime(year, month, day);
            this.year = d.Year; this.month = d.Month; this.day = d.Day;
            check = true;
        }

        /// <summary>The chosen date as the server keeps birthdays: yyyy-MM-dd.</summary>
        public string GetStringDate()
        {
            return year.ToString("0000") + "-" + month.ToString("00") + "-" + day.ToString("00");
        }
    }
}
