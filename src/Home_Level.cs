/*
 * Level button: a click stores the chosen level in HomeManager statics and PlayerPrefs, requests
 * its units and lessons, and swaps the level panel for the unit panel behind a loading overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Home_Level : MonoBehaviour
{
    public int id;
    public Text txtNameLevel;
    public int levelId;
    public TMP_Text numberVoca;
    public TMP_Text numberSten;

    public TMP_Text numberVocaInDetail;
    public TMP_Text numberStenInDetail;

    // Start is called before the first frame update
    void Start()
    {

    }
   void Update()
    {
        
    }

    public void OnClickButtonLevel()
    {
        // The old lessons are cleared first so the new level's list starts empty.
        HomeManager.instance.listLesson.Clear();

        HomeManager.instance.TextLevel.text = levelId.ToString();
        HomeManager.level = levelId;
        HomeManager.idLevel = id;

        PlayerPrefs.SetInt("LevelId", id);
        PlayerPrefs.SetString("TextLevel", levelId.ToString());

        HomeManager.instance.CallApiListUnitAndLesson(id, HomeManager.instance.CallbackListUnitAndLesson);
        HomeManager.instance.Loadding2.SetActive(true);
        HomeManager.instance.PanelLevel.SetActive(false);
        HomeManager.instance.PanelUnit.SetActive(true);
    }
}
