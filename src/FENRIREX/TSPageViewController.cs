/*
 * Shows one page at a time from a set of child objects named with a prefix and a one-based number,
 * and keeps the previous and next buttons in step with the selected index. SelectPage ignores
 * indexes out of range and stores the new index. It then either cross-fades the old and new pages
 * in a coroutine or switches page objects directly, and in both cases refreshes the buttons.
 * OnPageChanged listeners are told once the change is visible: straight after a direct switch, or
 * after the fade ends. In edit mode, Update mirrors the selected page onto the children so the
 * scene shows the right page without playing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

namespace FENRIREX
{
    [ExecuteInEditMode]
    public class TSPageViewController : TSViewController
    {
        #region Events

        /// <summary>
        /// Add and remove use a compare-exchange loop: read the current delegate, build the
        /// combined one, and store it only if the field still holds what was read, otherwise retry
        /// with the newer value, so subscribers on different threads don't overwrite each other.
        /// </summary>
        public event Action<int> OnPageChanged  // Delegate fired when page index change
        {
            add
            {
                Action<int> temp = onPageChanged;
                Action<int> prev;

                do
                {
                    prev = temp;
                    Action<int> next = (Action<int>)Delegate.Combine(prev, value);

                    temp = System.Threading.Interlocked.CompareExchange(ref onPageChanged, next, prev);

                } while (temp != prev);
            }
            remove
            {
                Action<int> temp = onPageChanged;
                Action<int> prev;

                do
                {
                    prev = temp;
                    Action<int> next =  (Action<int>)Delegate.Remove(prev, value);

                    temp = System.Threading.Interlocked.CompareExchange(ref onPageChanged, next, prev);

                } while (temp != prev);
            }
        }
        /// <summary>
        /// Starts as an empty delegate so invoking it with no subscribers does nothing instead of
        /// throwing; it is never passed to Remove, so it stays in place.
        /// </summary>
        private Action<int> onPageChanged = delegate { };   // handiling null

        #endregion

        #region Fields

        [Header("Page ViewController")]
        [SerializeField]
        private int selectedPage = 0;

        [SerializeField]
        private int numberOfPages = 1;

        [SerializeField]
        private bool showPageControls = true; // Visibility of Page Selection Buttons
                                              
        [SerializeField]
        private string pagePrefix = "Page_";

        /// <summary>
        /// Used by the direct switch and the edit-mode preview, while the animated path searches
        /// under this object's own transform.
        /// </summary>
        [SerializeField]
        private Transform pagesContainer = null;

        [SerializeField]
        private GameObject pageControlsContainer = null;

        [SerializeField]
        private bool disableButtonInteractionOnEnd = false;     // Disable button interaction when iteration on end page

        [SerializeField]
        private bool disableButtonGameObjectOnEnd = true;       // Disable button game object when iteration on end page

        [SerializeField]
        private Button prevPageButton = null;

        [SerializeField]
        private Button nextPageButton = null;

        /// <summary>
        /// Receives the UI selection when SelectPreviousPage lands on the first page, since the
        /// previous button may just have been hidden or made non-interactable.
        /// </summary>
        [SerializeField]
        private GameObject prevButtonEndSelection = null;

        [SerializeField]
        private GameObject nextButtonEndSelection = null;
        

        #endregion

        #region Functions

        [Exposed("Has Previous Page")]
        public bool HasPreviousPage
        {
            get { return selectedPage > 0; }
        }

        [Exposed("Select Previous Page")]
        public void SelectPreviousPage()
        {
            // On the first page SelectPage rejects -1 and changes nothing, but the end selection
            // below is still applied.
            SelectPage(selectedPage - 1, true);
            
            if (!HasPreviousPage)
            {
                UGUIUtil.SetSelectedGameObject(prevButtonEndSelection);
            }
        }

        [Exposed("Has Next Page")]
        public bool HasNextPage
        {
            // With numberOfPages 3 the valid indexes are 0 to 2, so this is true for 0 and 1 and
            // false for 2.
            get { return selectedPage < numberOfPages - 1; }
        }
        
        [Exposed("Select Next Page")]
        public void SelectNextPage()
        {
            SelectPage(selectedPage + 1, true);

            if (!HasNextPage)
            {
                UGUIUtil.SetSelectedGameObject(nextButtonEndSelection);
            }
        }

        #region MonoBehaviour Functions

        void OnEnable()
        {
            UpdatePrevNextPageButtons();
        }
        

        public void Update()
        {
            // Runs in edit mode too because of ExecuteInEditMode, so toggling showPageControls in
            // the inspector shows or hides the controls at once.
            if (pageControlsContainer != null && pageControlsContainer.activeSelf != showPageControls)
                pageControlsContainer.SetActive(showPageControls);


            // Edit mode only: with selectedPage 1, only the child named "Page_2" stays active. In
            // play mode, SelectPage does this work.
            if (!Application.isPlaying && pagesContainer != null)
            {
                string selectedPageName = pagePrefix + (selectedPage + 1);

                for (int i = 0; i < pagesContainer.childCount; i++)
                {
                    Transform child = pagesContainer.GetChild(i);
                    bool newStatus = child.name == selectedPageName;

                    if (child.gameObject.activeSelf != newStatus)
                        child.gameObject.SetActive(newStatus);

                }
            }
        }

        #endregion

        /// <summary>
        /// The two options are independent and can both apply; each write happens only when the
        /// state differs.
        /// </summary>
        private void UpdatePrevNextPageButtons()
        {
            if (disableButtonInteractionOnEnd)
            {
                if (prevPageButton != null && prevPageButton.IsInteractable() != HasPreviousPage)
                    prevPageButton.interactable = HasPreviousPage;

                if (nextPageButton != null && nextPageButton.IsInteractable() != HasNextPage)
                    nextPageButton.interactable = HasNextPage;
            }

            if(disableButtonGameObjectOnEnd)
            {
                if (prevPageButton != null && prevPageButton.gameObject.activeSelf != HasPreviousPage)
                    prevPageButton.gameObject.SetActive(HasPreviousPage);

                if (nextPageButton != null && nextPageButton.gameObject.activeSelf != HasNextPage)
                    nextPageButton.gameObject.SetActive(HasNextPage);
            }
        }

        public void SelectPage(int newPageIndex, bool animated = true)
        {
            // Out-of-range input returns before anything changes, so no event fires and the
            // buttons are not refreshed.
            if(newPageIndex < 0 || newPageIndex >= numberOfPages)
                return;
            
            // The old name must be built before selectedPage is overwritten on the next lines.
            string oldPageName = pagePrefix + (selectedPage + 1);
            string newPageName = pagePrefix + (newPageIndex + 1);

	        selectedPage = newPageIndex;

            if (animated)
            {
                CanvasRenderer oldPage = FENRIREXExtensions.FindChildWithName<CanvasRenderer>(transform, oldPageName);
                CanvasRenderer newPage = FENRIREXExtensions.FindChildWithName<CanvasRenderer>(transform, newPageName);

                // If either page is not found, no fade runs, so onPageChanged is not raised for
                // this change even though selectedPage has moved.
                if(oldPage != null && newPage != null)
                    StartCoroutine(FadePageRoutine(oldPage, newPage));
            }
            else
            {
                // Alpha is reset only on pages whose active state flips, because a fade leaves a
                // hidden page at alpha 0 and it would reappear invisible. Each CanvasRenderer is
                // set to 1 if its page is shown and 0 if hidden.
                for (int i = 0; i < pagesContainer.childCount; i++)
                {
                    Transform child = pagesContainer.GetChild(i);
                    bool newStatus = child.name == newPageName;

                    if (child.gameObject.activeSelf != newStatus)
                    {
                        child.gameObject.SetActive(newStatus);

                        CanvasRenderer cr = child.GetComponent<CanvasRenderer>();
                        if (cr != null)
                            cr.SetAlpha(newStatus ? 1 : 0);
                    }
                }

                onPageChanged(selectedPage);
            }

            UpdatePrevNextPageButtons();
        }

        /// <summary>
        /// Two phases of 0.2 s each on unscaled time, so pausing with Time.timeScale does not stall
        /// it. With squared easing, 0.1 s into a phase t is 0.25, so the old page sits at alpha
        /// 0.75.
        /// </summary>
        private IEnumerator FadePageRoutine(CanvasRenderer oldPage, CanvasRenderer newPage)
        {
            // The new page is activated at alpha 0, so it is present but invisible while the old
            // one fades out.
            newPage.SetAlpha(0f);
            newPage.gameObject.SetActive(true);

            float timer = 0f;
            float duration = 0.2f;

            timer = 0f;
            while (timer < duration)
            {
                timer += Time.unscaledDeltaTime;

                float t = timer / duration;
                t = t * t;

                oldPage.SetAlpha(1f - t);
                yield return CoroutineUtil.WaitForEndOfFrame;
            }
            // The timer overshoots the duration, so the last step can leave alpha below 0; this
            // sets the exact end value.
            oldPage.SetAlpha(0f);
            // Selecting the page already shown fades it out and in again, so it stays active.
            if (oldPage != newPage)
                oldPage.gameObject.SetActive(false);

            timer = 0f;
            while (timer < duration)
            {
                timer += Time.unscaledDeltaTime;

                float t = timer / duration;
                t = t * t;

                newPage.SetAlpha(t);
                yield return CoroutineUtil.WaitForEndOfFrame;
            }
            // Sets exactly 1 for the same overshoot reason as the fade-out.
            newPage.SetAlpha(1f);

            // Reads selectedPage when the fade ends, so a selection made during the fade is the
            // one reported.
            onPageChanged(selectedPage);
        }
        #endregion
    }
}
