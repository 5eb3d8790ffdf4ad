/*
 * Disables the Button component of every listed button, so the objects stay visible but stop
 * taking clicks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

public class LevelController : MonoBehaviour
{
    public List<Button> buttons;

    public void InactiveAll()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].enabled = false;
        }
    }
}
