/*
 * Groups the level display's title, top area and bottom level indicator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShowLevelForm : MonoBehaviour
{
    public TMP_Text title;
    public GameObject top;
    public BottomForm bottom;
}
