/*
 * Two-step intro panel. The first click swaps step1 for step2. The second starts loading the parts
 * of HomeManager's first listed lesson, stores that lesson's level, lesson and unit ids in
 * HomeManager's static fields, and destroys the panel.
 */
using UnityEngine;

public class PanelIntro : MonoBehaviour
{
    public GameObject step1;
    public GameObject step2;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnclickStep1()
    {
        step1.SetActive(false);
        step2.SetActive(true);
    }

    public void OnClickStep2()
    {
        HomeManager.instance.CallApiListPart(HomeManager.instance.listLesson[0].GetComponent<Home_Lesson>().idLesson, HomeManager.instance.CallbackListPart);
        HomeManager.idLevel = HomeManager.instance.listLesson[0].GetComponent<Home_Lesson>().idLevel;
        HomeManager.idLesson = HomeManager.instance.listLesson[0].GetComponent<Home_Lesson>().idLesson;
        HomeManager.idUnit = HomeManager.instance.listLesson[0].GetComponent<Home_Lesson>().idUnit;
        Destroy(gameObject);

    }

}
