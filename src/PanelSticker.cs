/*
 * On enable, plays a sticker sound only when the VIP-day flag is set and CompleteUnitTrial is
 * stored as 1.
 */
using UnityEngine;

public class PanelSticker : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    private void OnEnable()
    {
        if (HomeManager.instance.checkVipDay)
        {
            if(PlayerPrefs.GetInt("CompleteUnitTrial") == 1)
            {
                SoundManager.instance.PlayFxSound("ConHaySieuTapSticker");
            }
        }
    }
}
