/*
 * Tracks which of its listed radio buttons is selected and raises OnOptionSelected with that
 * index. Buttons report toggle changes through OnRadioButtonValueChanged. Only a change to on, by
 * a button in the list, reaches SetSelectedIndex. That method ignores repeats and out-of-range
 * indexes, turns the toggle on and notifies listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace FENRIREX
{
    public class TSRadioButtonGroup : MonoBehaviour
    {
        #region Fields
	
	    [SerializeField]
        public List<TSRadioButton> radioButtons = new List<TSRadioButton>();

        /// <summary>
        /// -1 means nothing is selected, so a first selection of index 0 is not skipped as a
        /// repeat.
        /// </summary>
        [SerializeField]
        private int selectedRadioButton = -1;
        public Action<int> OnOptionSelected = delegate {};

        #endregion
        #region Functions

        public void OnRadioButtonValueChanged(TSRadioButton radioButton, bool newValue)
        {
            int radioButtonIndex = 0;
            // A reference search; if the button is not in the list, the index ends equal to Count.
            for(;radioButtonIndex<radioButtons.Count; radioButtonIndex++)
            {
                if(radioButtons[radioButtonIndex] == radioButton)
                {
                    break;
                }
            }


            if(radioButtonIndex == radioButtons.Count || !newValue)
                return;  // Something is wrong or it just called OnValueChanged for disableing the RadioButton
            

            SetSelectedIndex(radioButtonIndex);
        }

        public void SetSelectedIndex(int index)
        {
            if(index == selectedRadioButton)
                return;

            if(index >= radioButtons.Count || index < 0)
            {
                FENRIREXDebug.LogError("TSRadioButtonGroup:SetSelectedIndex: IndexOutOfBounds, unable to set selected index!");
                return;
            }

           
            // The index is stored before the toggle is set, so if that change is reported back
            // here, the equal-index check returns early.
            selectedRadioButton = index;
            radioButtons[selectedRadioButton].toggle.isOn = true;
            OnOptionSelected(selectedRadioButton);
        }
        #endregion
    }
}
