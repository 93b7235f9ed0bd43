/*
 * Writes a fixed int into a shared IntVariable asset each time this object is enabled or SetMode
 * is called; with no asset assigned it does nothing.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ModeSetter : ScreenElement
    {
        [Tooltip("The int variable asset to set the int value to something else of, used as mode setting by UI elements.")]
        public IntVariable modeAsset;
        [Tooltip("The int value to set the asset to on enable of this element.")]
        public int modeValue;

        void OnEnable()
        {
            SetMode();
        }

        public void SetMode()
        {
            if(modeAsset != null)
            {
                modeAsset.value = modeValue;
            }
        }
    }
}
