/*
 * Shows a drop-down of option buttons by fading its CanvasGroup in and growing its height to fit
 * the content, and reverses both when hidden. ActivatePanel rebuilds the buttons from strings and
 * sets show, and Update then eases alpha and height each frame toward the targets that flag
 * selects. A pressed button's index is passed on through onSelectedOption, and disabling the
 * object resets the panel to hidden, transparent and zero height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class DropDownPanel : ScreenElement
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check when nothing has
        /// subscribed.
        /// </summary>
        public event Action<int> onSelectedOption = (int i) => { };

        public bool show { get; private set; }

        RectTransform rectTransform;
        public RectTransform content;
        public float contentPadding;
        public LerpMoveValue heightMatchSpeed;

        protected CanvasGroup canvasGroup;
        public LerpMoveValue alphaSpeed;

        public DropDownPanelButton buttonPrefab;
        protected List<DropDownPanelButton> buttons;

        void Awake()
        {
            canvasGroup = gameObject.GetComponentInChildren<CanvasGroup>();
            canvasGroup.alpha = 0f;

            rectTransform = (RectTransform)transform;
            rectTransform.sizeDelta = rectTransform.sizeDelta.WithY(0f);
        }

        void OnDisable()
        {
            DeactivatePanel();

            canvasGroup.alpha = 0f;
            rectTransform.sizeDelta = rectTransform.sizeDelta.WithY(0f);
        }

        public void ActivatePanel(List<string> options)
        {
            GenerateOptions(options);
            show = true;
            gameObject.SetActive(true);
        }

        public void DeactivatePanel()
        {
            show = false;
        }

        void Update()
        {
            canvasGroup.alpha = alphaSpeed.Move(canvasGroup.alpha, show ? 1 : 0);

            // While shown, the panel aims for the content's height plus contentPadding, so it
            // follows the content as buttons are added or removed.
            float targetHeight = show ? content.sizeDelta.y + contentPadding : 0f;
            float height = rectTransform.sizeDelta.y;

            // Once the fade-out has reached zero alpha, the height drops straight to zero instead
            // of shrinking further.
            if(canvasGroup.alpha == 0f && height > 0f)
            {
                height = 0f;
            }

            height = heightMatchSpeed.Move(height, targetHeight);

            if(rectTransform.sizeDelta.y != height)
            {
                rectTransform.sizeDelta = rectTransform.sizeDelta.WithY(height);
            }
        }

        protected void GenerateOptions(List<string> options)
        {
            if(buttons == null)
            {
                buttons = new List<DropDownPanelButton>();
            }

            // Runs up to the larger count: existing buttons are relabelled, missing ones created,
            // extra ones destroyed. With 2 options and 4 buttons, i = 2 removes buttons[2], the
            // decrement retries i = 2 on the shorter list, and this repeats until 2 remain.
            for(int i = 0; i < options.Count || i < buttons.Count; i++)
            {
                if(i < options.Count)
                {
                    string option = options[i];

                    if(i < buttons.Count)
                    {
                        buttons[i].SetupButton(i, option);
                    }
                    else
                    {
                        DropDownPanelButton newButton = GameObject.Instantiate(buttonPrefab, content);
                        buttons.Add(newButton);
                        newButton.SetupButton(i, option);
                        // Subscribed only when the button is created, so a reused button never
                        // gets a second handler.
                        newButton.onInteract += SelectionMade;
                    }
                }
                else
                {
                    GameObject.Destroy(buttons[i].gameObject);
                    buttons.RemoveAt(i);
                    i--;
                }
            }
        }

        protected void SelectionMade(int index)
        {
            onSelectedOption(index);
        }
    }
}
