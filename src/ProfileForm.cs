/*
 * Groups the profile screen's top bar, date, level and phone sections so other code can reach
 * them.
 */
using UnityEngine;

public class ProfileForm : MonoBehaviour
{
    public TopController top;
    public DateController date;
    public LevelController level;
    public PhoneForm   phone;
}
