/*
 * Holds the scene references for one game screen and routes up to four buttons to actions supplied
 * by the caller. Initialize first hides and disables every button in btn. It then shows the button
 * at index 0 to 3 for each non-null action and stores that action. Each public OnClickButton
 * method invokes its stored action and does nothing when none is stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Game12Form : MonoBehaviour
{
    public GameObject bg;
    public GameObject videoRoot;
    public GameObject selectionRoot;
    public GameObject characterRoot;
    public GameObject itemRoot;
    public GameObject maxIndexRoot;
    public GameObject prefabSelection;
    public TMPro.TMP_Text questsCount;
    public FillBar_12 fillbar;

    public GameHelper helper;

    public List<Button> btn;

    private Action ClickButton_0;
    private Action ClickButton_1;
    private Action ClickButton_2;
    private Action ClickButton_3;

    public void Initialize(
        Action ClickButton_0 = null,
        Action ClickButton_1 = null,
        Action ClickButton_2 = null,
        Action ClickButton_3 = null

    )
    {
        for (int i = 0; i < btn.Count; i++)
        {
            btn[i].gameObject.SetActive(false);
            btn[i].enabled = false;
        }

        // btn needs at least four entries, or passing the higher-numbered actions throws an index
        // exception. A null argument leaves any previously stored action in place, because only
        // non-null actions are assigned.
        if (ClickButton_0 != null)
        {
            btn[0].gameObject.SetActive(true);
            this.ClickButton_0 = ClickButton_0;
        }
        if (ClickButton_1 != null)
        {
            btn[1].gameObject.SetActive(true);
            this.ClickButton_1 = ClickButton_1;
        }
        if (ClickButton_2 != null)
        {
            btn[2].gameObject.SetActive(true);
            this.ClickButton_2 = ClickButton_2;
        }
        if (ClickButton_3 != null)
        {
            btn[3].gameObject.SetActive(true);
            this.ClickButton_3 = ClickButton_3;
        }
    }

    public void OnClickButton_0()
    {
        ClickButton_0?.Invoke();
    }

    public void OnClickButton_1()
    {
        ClickButton_1?.Invoke();
    }

    public void OnClickButton_2()
    {
        ClickButton_2?.Invoke();
    }

    public void OnClickButton_3()
    {
        ClickButton_3?.Invoke();
    }

    public List<Image> image;
}
