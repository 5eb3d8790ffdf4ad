/*
 * A rating prompt: choosing a star lights stars, then after 0.2 seconds either moves on to step2
 * or closes the prompt. The step2 button calls HomeManager.RateApp and closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelRateApp : MonoBehaviour
{

    public GameObject[] listStarEnable;
    public GameObject step1, step2;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnClickChooseStart(int star)
    {
        StartCoroutine(DelayTime(star));
    }

    IEnumerator DelayTime(int star)
    {
        // star is a zero-based index, so star 3 lights four stars and, being above 2, moves on to
        // step2. A star of 2 or lower closes the panel.
        for(int i = 0; i <= star; i++)
        {
            listStarEnable[i].SetActive(true);
        }
        yield return new WaitForSeconds(0.2f);
        if(star > 2)
        {
            step1.SetActive(false);
            step2.SetActive(true);
        }
        else
        {
            Destroy(gameObject);

        }

    }

    public void OnClickQuit()
    {
        Destroy(gameObject);
    }

    public void OnClickDanhGiaUngDung()
    {
        HomeManager.instance.RateApp();
        Destroy(gameObject);

    }
}
