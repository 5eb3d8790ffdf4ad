using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game_1_Demo
{
    /// <summary>
    /// Scene references of the picture-choice game (platform 1) and the click targets of its
    /// answer buttons. BindingDatasGame1 hands in one action per answer each round.
    /// </summary>
    public class Game1Form : MonoBehaviour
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

        private Action ClickButton_0;
        private Action ClickButton_1;
        private Action ClickButton_2;
        private Action ClickButton_3;

        /// <summary>
        /// Shows one button per given action and hides the rest; the Button components stay
        /// disabled until the game enables them after the question clip.
        /// </summary>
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

            this.ClickButton_0 = ClickButton_0;
            this.ClickButton_1 = ClickButton_1;
            this.ClickButton_2 = ClickButton_2;
            this.ClickButton_3 = ClickButton_3;

            if (ClickButton_0 != null) btn[0].gameObject.SetActive(true);
            if (ClickButton_1 != null) btn[1].gameObject.SetActive(true);
            if (ClickButton_2 != null) btn[2].gameObject.SetActive(true);
            if (ClickButton_3 != null) btn[3].gameObject.SetActive(true);
        }

        /// <summary>
        /// The buttons' click targets. A tap counts only while its Button is enabled, so taps
        /// during the question clip or on an already tried answer do nothing.
        /// </summary>
        public void OnClickButton_0()
        {
            OnClick(0, ClickButton_0);
        }

        public void OnClickButton_1()
        {
            OnClick(1, ClickButton_1);
        }

        public void OnClickButton_2()
        {
            OnClick(2, ClickButton_2);
        }

        public void OnClickButton_3()
        {
            OnClick(3, ClickButton_3);
        }

        private void OnClick(int index, Action action)
        {
            if (index < btn.Count && btn[index].enabled && btn[index].gameObject.activeInHierarchy)
            {
                action?.Invoke();
            }
        }
    }
}
