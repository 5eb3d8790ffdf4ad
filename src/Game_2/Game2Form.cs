using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game_2
{
    /// <summary>
    /// Scene references of the listen-and-choose game (platform 2) and the click targets of its
    /// up to six answer buttons. BindingDatasGame2 hands in one action per answer each round.
    /// </summary>
    public class Game2Form : MonoBehaviour
    {
        public GameObject bg;
        public GameObject videoRoot;
        public GameObject selectionRoot;
        public GameObject characterRoot;
        public GameObject itemRoot;
        public GameObject maxIndexRoot;
        public GameObject prefabSelection;
        public TMPro.TMP_Text questsCount;
        public FillBar fillbar;

        public GameHelper helper;

        public List<Button> btn;
        public List<Image> image;

        private readonly Action[] clickButtons = new Action[6];

        /// <summary>
        /// Shows one button per given action and hides the rest, so a right picture hidden in the
        /// last round comes back. The Button components stay disabled until the game enables them.
        /// </summary>
        public void Initialize(
            Action ClickButton_0,
            Action ClickButton_1,
            Action ClickButton_2,
            Action ClickButton_3,
            Action ClickButton_4,
            Action ClickButton_5
        )
        {
            for (int i = 0; i < btn.Count; i++)
            {
                btn[i].gameObject.SetActive(false);
                btn[i].enabled = false;
            }

            clickButtons[0] = ClickButton_0;
            clickButtons[1] = ClickButton_1;
            clickButtons[2] = ClickButton_2;
            clickButtons[3] = ClickButton_3;
            clickButtons[4] = ClickButton_4;
            clickButtons[5] = ClickButton_5;

            for (int i = 0; i < clickButtons.Length; i++)
            {
                if (clickButtons[i] != null)
                {
                    btn[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The buttons' click targets. A tap counts only while its Button is enabled, as a disabled
        /// Button sends no click.
        /// </summary>
        public void OnClickButton_0()
        {
            OnClick(0);
        }

        public void OnClickButton_1()
        {
            OnClick(1);
        }

        public void OnClickButton_2()
        {
            OnClick(2);
        }

        public void OnClickButton_3()
        {
            OnClick(3);
        }

        public void OnClickButton_4()
        {
            OnClick(4);
        }

        public void OnClickButton_5()
        {
            OnClick(5);
        }

        private void OnClick(int index)
        {
            if (index < btn.Count && btn[index].enabled && btn[index].gameObject.activeInHierarchy)
            {
                clickButtons[index]?.Invoke();
            }
        }
    }
}
