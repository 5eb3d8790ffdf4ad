/*
 * Handles taps on a lesson-part report entry. One tap opens the lesson report through HomeManager
 * and records how many stars this entry shows; the other opens a notice popup and plays a voice
 * clip.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PartReport : MonoBehaviour
{
    public Text textNumber;
    public GameObject btnVisible;
    public GameObject Star;
    public GameObject imgComplete;
    public GameObject PanelPopUpPanelThongBao;
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnclickPartReport()
    {
        HomeManager.instance.numberStarPartReport = 0;
        HomeManager.instance.isClickPartReport = true;
        HomeManager.instance.OnClickLessonReport();
        // The star count is set only after OnClickLessonReport returns, so that call still sees 0.
        // For example, three active children out of five stars give a count of 3.
        for (int i = 0; i < Star.transform.GetChild(1).childCount; i++)
        {

            if (Star.transform.GetChild(1).GetChild(i).gameObject.activeSelf == true)
            {
                HomeManager.instance.numberStarPartReport = HomeManager.instance.numberStarPartReport + 1;
            }
        }

    }

    public void OnClickBtnPartVisible()
    {
        Instantiate(PanelPopUpPanelThongBao, HomeManager.instance.transform);
        SoundManager.instance.StopfxMusic();
        SoundManager.instance.PlayFxSound("ConChiHocDuocBaiNay");
    }
}
