/*
 * Once the calendar's check flag is set, shows the choose-date button's first child and enables
 * its Button. Nothing here turns them back off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.Examples;

public class DateController : MonoBehaviour
{
    public ScrollingCalendar calendar;
    public GameObject btnChooseDate;

    public void ChangeSprite()
    {
        if (calendar.check)
        {
            btnChooseDate.transform.GetChild(0).gameObject.SetActive(true);
            btnChooseDate.GetComponent<Button>().enabled = true;
        }
    }
}
