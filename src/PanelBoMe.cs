/*
 * Runs a three-digit check: three random digits are shown spelled out as words, and the player
 * types them back on a keypad. Keypad buttons are wired up by child name under Input. Each press
 * goes into listANS and is echoed in the NUM slots, and the third digit checks the answer
 * automatically. A match hands off to HomeManager, chosen by indexChild; a mismatch or short
 * answer shrinks the panel and destroys it. The back button and OnDestroy both clear the music
 * clip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins;
using Random = UnityEngine.Random;

public class PanelBoMe : MonoBehaviour
{
    /// <summary>
    /// Answer slots, filled by position in listANS, so at least three entries are needed.
    /// </summary>
    public List<Text> NUM = new List<Text>();
    public Text TextNum_1;
    public Text TextNum_2;
    public Text TextNum_3;
    public GameObject Input;
    public Button btnBack;
    /// <summary>
    /// The value 10 selects the HomeManager parent-gate path on back and on success; any other
    /// value is passed to delayOnClickInfoParent.
    /// </summary>
    public int indexChild;
    /// <summary>
    /// Expected digits in display order; listANS holds the typed digits and never grows past three.
    /// </summary>
    List<int> listDA = new List<int>();
    List<int> listANS = new List<int>();
    public AudioClip ConHayDuaBoMeMoKhoa;

    private void OnEnable()
    {
        // Grows the first child to full size over 0.3 s; every close path scales it back to zero
        // before the object is destroyed.
        transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InQuad).OnComplete(() =>
        {

        });
        foreach (var item in NUM)
        {
            // Two spaces mark an empty slot.
            item.text = "  ";
        }
        // New lists on each enable, so a reopened panel starts with a fresh code and an empty
        // answer.
        listDA = new List<int>();
        listANS = new List<int>();
        int numCaculateRadom;
        // The int overload of Random.Range excludes the upper bound, giving 0 to 9, which matches
        // every case in ChangeNumToText; for example, 4 shows as "BỐN" and the player must press
        // "4".
        numCaculateRadom = Random.Range(0, 10);
        listDA.Add(numCaculateRadom);
        TextNum_1.text = ChangeNumToText(numCaculateRadom);
        numCaculateRadom = Random.Range(0, 10);
        listDA.Add(numCaculateRadom);
        TextNum_2.text = ChangeNumToText(numCaculateRadom);
        numCaculateRadom = Random.Range(0, 10);
        listDA.Add(numCaculateRadom);
        TextNum_3.text = ChangeNumToText(numCaculateRadom);
        // Buttons are matched by GameObject name, and each lambda passes its own literal digit; a
        // child with any other name gets no listener.
        foreach (Transform item in Input.transform)
        {
            if (item.name == ("1"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(1);
                });
            }
            if (item.name == ("2"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(2);
                });
            }
            if (item.name == ("3"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(3);
                });
            }
            if (item.name == ("4"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(4);
                });
            }
            if (item.name == ("5"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(5);
                });
            }
            if (item.name == ("6"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(6);
                });
            }
            if (item.name == ("7"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(7);
                });
            }
            if (item.name == ("8"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(8);
                });
            }
            if (item.name == ("9"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(9);
                });
            }
            if (item.name == ("0"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInput(0);
                });
            }
            if (item.name == ("Delete"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Delete();
                });
            }
            if (item.name == ("OK"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Oke();
                });
            }
        }
        // Back closes without checking anything: it clears the music clip, shrinks the panel, then
        // destroys it when the tween completes.
        btnBack.onClick.AddListener(() =>
        {
            SoundManager.instance.musicSource.clip = null;
            transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(() =>
            {
                // Backing out leaves checkParentGate true, while a correct answer sets it false.
                if (indexChild == 10)
                {
                    HomeManager.checkParentGate = true;
                    HomeManager.checkParentGateDone = false;
                }
                Destroy(gameObject);
            });
        });
    }

    void UserInput(int _num)
    {
        // Presses after the third digit are ignored.
        if (listANS.Count < 3)
        {
            listANS.Add(_num);
            // Every slot is blanked and redrawn from listANS, so the display always matches the
            // list exactly.
            foreach (var item in NUM)
            {
                item.text = "  ";
            }
            for (int i = 0; i < listANS.Count; i++)
            {
                NUM[i].text = listANS[i] + "";
            }
            // Typing 3, 0, 8 fills the slots "3", "0", "8" and then runs Oke without the OK
            // button.
            if (listANS.Count == 3)
            {
                Oke();
            }
        }
    }

    /// <summary>
    /// Removes the last typed digit and redraws. With no digits, all slots return to two spaces;
    /// otherwise all are cleared to empty strings and the remaining digits are written back in.
    /// </summary>
    void Delete()
    {
        if (listANS.Count > 0)
        {
            listANS.RemoveAt(listANS.Count - 1);
            if (listANS.Count == 0)
            {
                foreach (var item in NUM)
                {
                    item.text = "  ";
                }
            }
            else
            {
                foreach (var item in NUM)
                {
                    item.text = "";
                }
                for (int i = 0; i < listANS.Count; i++)
                {
                    NUM[i].text = listANS[i] + "";
                }
            }
        }
    }

    void Oke()
    {
        // The count check comes first, so indexes 0 to 2 exist before they are compared, because
        // OnEnable always puts three digits in listDA.
        if (listANS.Count == listDA.Count)
        {
            if (listANS[0] == listDA[0] && listANS[1] == listDA[1] && listANS[2] == listDA[2])
            {
                // This branch destroys the panel at once, with no shrink animation.
                if (indexChild == 10)
                {
                    HomeManager.checkParentGate = false;
                    HomeManager.checkParentGateDone = false;
                    HomeManager.instance.ShowPopUpFull();
                    Destroy(gameObject);
                }
                else
                {
                    Debug.Log("Doneeeeeeeeeeeeeeee");
                    Debug.Log(indexChild);
                    // StartCoroutine is called on this panel, so the coroutine belongs to it and
                    // would stop if the panel were destroyed; this branch leaves the panel alive.
                    StartCoroutine(HomeManager.instance.delayOnClickInfoParent(indexChild));
                }
            }
            else
            {
                Debug.Log("Falseeeeeeeeeeeeeeeee");
                transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    Destroy(gameObject);
                });
            }
        }
        else
        {
            Debug.Log("Nhap Thieu");
            // Pressing OK with fewer than three digits closes the panel the same way as a wrong
            // answer.
            transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }

    /// <summary>
    /// Returns the spelled-out word for digits 0 to 9, and an empty string for any other value.
    /// </summary>
    string ChangeNumToText(int num)
    {
        string text_ = "";
        {
            switch (num)
            {
                case 0:
                    text_ = "KHÔNG";
                    break;
                case 1:
                    text_ = "MỘT";
                    break;
                case 2:
                    text_ = "HAI";
                    break;
                case 3:
                    text_ = "BA";
                    break;
                case 4:
                    text_ = "BỐN";
                    break;
                case 5:
                    text_ = "NĂM";
                    break;
                case 6:
                    text_ = "SÁU";
                    break;
                case 7:
                    text_ = "BẢY";
                    break;
                case 8:
                    text_ = "TÁM";
                    break;
                case 9:
                    text_ = "CHÍN";
                    break;
            }
        }
        return text_;
    }
    private void OnDestroy()
    {
        // Runs on every close path, so the clip is cleared however the panel goes away.
        SoundManager.instance.musicSource.clip = null;
    }
}
