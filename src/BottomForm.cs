/*
 * Highlights one entry of a level indicator from a 1-based level. SetColorForLevel gives the
 * matching label one color and every other label a second color. SetLineForLevel shows only the
 * matching line image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class BottomForm : MonoBehaviour
{
    public List<ProceduralImage> label;
    public List<Image> level;

    public void SetColorForLevel(int levelProfile)
    {
        for (int i = 0; i < label.Count; i++)
        {
            // levelProfile is 1-based, so level 3 matches index 2. A level of 0 or above the list
            // count matches nothing and leaves every entry in the second color.
            if (i == levelProfile - 1)
            {
                label[i].color = ColorChange.ToColor("00C4FB");
            }
            else
            {
                label[i].color = ColorChange.ToColor("E1E8ED");
            }
        }
    }

    public void SetLineForLevel(int levelProfile)
    {
        for (int i = 0; i < level.Count; i++)
        {
            if (i == levelProfile - 1)
            {
                level[i].gameObject.SetActive(true);
            }
            else
            {
                level[i].gameObject.SetActive(false);
            }
        }
    }
}
