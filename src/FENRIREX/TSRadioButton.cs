using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENRIREX
{
    /// <summary>
    /// In order to use radio buttons, first you have to create a parent GameObject and add the TSRadioButtonGroup component to it.
    /// Then for each toggle you need to add the TSRadioButton component to add the buttonGroup to them
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class TSRadioButton : MonoBehaviour
    {
        [HideInInspector]
        public bool editor_didInitialiseRadioButton = false;

        [ReadOnly]
        [SerializeField]
        public Toggle toggle;

        [SerializeField]
        [ReadOnly]
        public TSRadioButtonGroup buttonGroup;

        [HideInInspector]
        public UnityAction<bool> onValueChanged;

        private void OnEnable()
        {
            // Editor outside play mode only: fills an empty buttonGroup or toggle group from the
            // nearest parent and leaves assigned ones as they are.
            if (Application.isEditor && !Application.isPlaying)
            {
                if (buttonGroup == null)
                    buttonGroup = GetComponentInParent<TSRadioButtonGroup>();

                if (toggle.group == null)
                    toggle.group = GetComponentInParent<ToggleGroup>();
            }
        }

        /// <summary>
        /// Called for both on and off. The group ignores off, and without a group only a warning is
        /// logged.
        /// </summary>
        public void OnValueChanged(bool newValue)
        {
            if (buttonGroup != null)
                buttonGroup.OnRadioButtonValueChanged(this, newValue);
            else
                FENRIREXDebug.LogWarning("TSRadioButton value changed but doesn't belong to a buttonGroup!");
        }
    }
}
