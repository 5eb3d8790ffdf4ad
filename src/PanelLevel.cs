/*
 * Lets the player view and change level. Each time it opens, it shows the detail view with the
 * current level's button enlarged. OnclickDoiTuongHoc swaps to the level list, and Escape or the
 * back handler returns through HomeManager.OnClickBackLevel.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PanelLevel : MonoBehaviour
{
    public GameObject PanelLevelDetail, PanelListLevel;
    public GameObject[] listbuttonLevel;
    public TMP_Text lv1, lv2, lv3;


    // Start is called before the first frame update
    void Start()
    {
        // Copies each level button's label, found at child 3 then child 0, into lv1 to lv3, so at
        // least three buttons must be assigned.
        lv1.text = listbuttonLevel[0].transform.GetChild(3).GetChild(0).GetComponent<TMP_Text>().text;
        lv2.text = listbuttonLevel[1].transform.GetChild(3).GetChild(0).GetComponent<TMP_Text>().text;
        lv3.text = listbuttonLevel[2].transform.GetChild(3).GetChild(0).GetComponent<TMP_Text>().text;
    }

    // Update is called once per frame
    void Update()
    {
        // Both branches end in HomeManager.OnClickBackLevel, since OnclickBack only calls it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (PanelLevelDetail.activeSelf)
            {
                OnclickBack();
            }
            else
            {
                HomeManager.instance.OnClickBackLevel();
            }
        }
    }

    private void OnEnable()
    {
        PanelLevelDetail.SetActive(true);
        PanelListLevel.SetActive(false);

        for(int i = 0; i < listbuttonLevel.Length; i++)
        {
            // HomeManager.level is 1-based, so level 2 enlarges the button at index 1 by 5% and
            // resets the rest to normal scale.
            if(i+ 1 == HomeManager.level)
            {
                listbuttonLevel[i].transform.localScale = new Vector3(1.05f,1.05f,1f);
            }
            else
            {
                listbuttonLevel[i].transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    public void OnclickDoiTuongHoc()
    {
        PanelLevelDetail.SetActive(false);
        PanelListLevel.SetActive(true);
    }

    public void OnclickBack()
    {
        HomeManager.instance.OnClickBackLevel();
    }
}
