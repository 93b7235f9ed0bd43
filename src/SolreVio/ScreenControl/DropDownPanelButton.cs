/*
 * Option button for the drop-down panel: it stores its index and label text, and when an
 * interaction ends it raises onInteract with that index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolreVio.ScreenControl
{
    public class DropDownPanelButton : ScreenInteraction
    {
        public event Action<int> onInteract = (int i) => { };

        int index;
        Text optionText;

        protected override void Awake()
        {
            base.Awake();

            optionText = gameObject.GetComponentInChildren<Text>();
        }

        public void SetupButton(int index, string option)
        {
            this.index = index;
            optionText.text = option;
        }

        protected override void InteractEnd()
        {
            onInteract(index);
        }
    }
}
