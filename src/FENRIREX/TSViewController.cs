/*
 * Base screen controller that shows and hides its GameObject with transitions and gives subclasses
 * view lifecycle hooks. StartTransitionIn and StartTransitionOut return a coroutine the caller can
 * wait on, or null when not animated. With no effect groups configured, they fade the CanvasGroup
 * alpha over 0.2 s. Otherwise they play every effect group and wait until each has reported
 * finishing. Completion is counted in OnTransitionFinished through a counter and flags shared by
 * the in and out routines. HandleInput turns a back press into Back unless input is disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENRIREX
{
    [PropertyReferenceDrawer(PropertyReferenceDrawerAttribute.DisplayMode.FENRIREXMode)]
    public class TSViewController : TSBaseViewController
    {
        #region Fields

        [SerializeField]
        protected List<TSEffectsGroup> transitionInTween = new List<TSEffectsGroup>();

        [SerializeField]
        protected bool playTransitionInTweenForward = true;

        [SerializeField]
        protected List<TSEffectsGroup> transitionOutTween = new List<TSEffectsGroup>();

        [SerializeField]
        protected bool playTransitionOutTweenForward = true;


        /// <summary>
        /// Applies only to FadeRoutine, the path taken when the matching tween list is empty.
        /// </summary>
        [SerializeField]
        protected bool playFallbackTransitionUnscaled = true; // the transition will use unscaled delta time if no transiton exist or transition weren't asigned




        [SerializeField]
        protected bool DisableInput = false;

        [SerializeField]
        protected GameObject DefaultSelected = null;


        private CanvasGroup viewControllerPanel = null;
        /// <summary>
        /// Looked up on first use and cached. Unity's null check treats a destroyed component as
        /// null, which triggers a fresh lookup on the next access.
        /// </summary>
        public CanvasGroup ViewControllerPanel
        {
            get
            {
                if(viewControllerPanel == null)
                    this.viewControllerPanel = GetComponent<CanvasGroup>();

                return viewControllerPanel;
            }
        }

        /// <summary>
        /// Counts effect groups that have finished in the current transition; it is reset to 0 once
        /// the target count is reached.
        /// </summary>
        private int finishedTransitionsCounter = 0;
        private bool isTransitioningIn = false;
        private bool isTransitionFinished = false;


        #endregion

        #region Functions

        public virtual void HandleInput()
        {
            if(DisableInput)
                return;

            if(TSBackPressHandler.DidPressBack())
                Back();
        }

        public virtual void ViewWillAppear(bool animated)
        {
        }

        /// <summary>
        /// Gives focus to the default element once the view has appeared; overrides that skip the
        /// base call lose this.
        /// </summary>
        public virtual void ViewDidAppear(bool animated)
        {
            if(DefaultSelected != null)
                UGUIUtil.SetSelectedGameObject(DefaultSelected);
        }

        public virtual void ViewWillDisappear(bool animated)
        {
        }

        public virtual void ViewDidDisappear(bool animated)
        {
        }

        public virtual void SetDefaultSelected(GameObject gameObject)
        {
            DefaultSelected = gameObject;
        }

        public virtual GameObject GetDefaultSelected()
        {
            return DefaultSelected;
        }

        public Coroutine StartTransitionIn(bool animated)
        {
            // Unity's null check is true when this object has been destroyed; the result is then
            // null, as on the non-animated path.
            if (gameObject == null)
                return null;
            
            // Unity cannot start coroutines on an inactive object, so the object must be active
            // before any fade or wait routine.
            if(!gameObject.activeSelf)
                gameObject.SetActive(true);

            if (animated)
            {
                if (transitionInTween.Count == 0)
                {
                    return StartCoroutine(FadeRoutine(1f));
                }
                else
                {
                    return StartCoroutine(WaitForTransitionInRoutine());
                }
            }
            else
            {
                // Shows the view at once; callers get null and have nothing to wait on.
                if (ViewControllerPanel != null)
                    ViewControllerPanel.alpha = 1f;
                return null;
            }
        }

        public Coroutine StartTransitionOut(bool animated)
        {
            if (animated)
            {
                // The object is activated for the same reason as in StartTransitionIn, so the out
                // coroutine can run on a hidden view.
                if (!gameObject.activeSelf)
                    gameObject.SetActive(true);

                if (transitionOutTween.Count == 0)
                {
                    return StartCoroutine(FadeRoutine(0f));
                }
                else
                {
                    return StartCoroutine(WaitForTransitionOutRoutine());
                }
            }
            else
            {
                if (ViewControllerPanel != null)
                    ViewControllerPanel.alpha = 0f;

                if (gameObject.activeSelf)
                    gameObject.SetActive(false);

                return null;
            }

        }

        protected virtual IEnumerator WaitForTransitionInRoutine()
        {
            // Both flags are set before any effect plays, because OnTransitionFinished reads
            // isTransitioningIn to pick which list's count to compare against.
            isTransitionFinished = false;
            isTransitioningIn = true;

            for (int i = 0; i < transitionInTween.Count; i++)
            {
                TSEffectsGroup effect = transitionInTween[i];

                // An empty slot counts as finished, so the transition does not wait for it.
                if(effect == null)
                {
                    OnTransitionFinished();
                    continue;
                }

                if (effect.onFinished == null)
                    effect.onFinished = new UnityEvent();

                // Each group reports back through the shared OnTransitionFinished.
                effect.onFinished.AddListener(OnTransitionFinished);

                effect.Play(playTransitionInTweenForward);
            }

            // Polls once per frame until every group has reported.
            while (!isTransitionFinished)
                yield return CoroutineUtil.WaitForEndOfFrame;

            // Listeners are removed afterwards so later plays of the same effect groups do not
            // advance this controller's counter.
            for (int i = 0; i < transitionInTween.Count; i++)
            {
                TSEffectsGroup effect = transitionInTween[i];

                if (effect == null)
                    continue;

                if (effect.onFinished == null)
                    effect.onFinished = new UnityEvent();

                effect.onFinished.RemoveListener(OnTransitionFinished);
            }
        }

        /// <summary>
        /// Same scheme as the in routine, compared against the out list.
        /// </summary>
        protected virtual IEnumerator WaitForTransitionOutRoutine()
        {
            isTransitionFinished = false;
            isTransitioningIn = false;

            for (int i = 0; i < transitionOutTween.Count; i++)
            {
                TSEffectsGroup effect = transitionOutTween[i];

                if (effect == null)
                {
                    OnTransitionFinished();
                    continue;
                }

                if (effect.onFinished == null)
                    effect.onFinished = new UnityEvent();

                effect.onFinished.AddListener(OnTransitionFinished);

                effect.Play(playTransitionOutTweenForward);
            }

            while (!isTransitionFinished)
                yield return CoroutineUtil.WaitForEndOfFrame;

            for (int i = 0; i < transitionOutTween.Count; i++)
            {
                TSEffectsGroup effect = transitionOutTween[i];

                if (effect == null)
                    continue;

                if (effect.onFinished == null)
                    effect.onFinished = new UnityEvent();

                effect.onFinished.RemoveListener(OnTransitionFinished);
            }
        }

        /// <summary>
        /// Example: transitionInTween has three slots, one of them null. The null slot counts 1 at
        /// once, and the other two groups bring the count to 3, which reaches Count. The counter
        /// then resets and the wait ends.
        /// </summary>
        private void OnTransitionFinished()
        {
            finishedTransitionsCounter += 1;
            if ((isTransitioningIn && finishedTransitionsCounter >= transitionInTween.Count) || (!isTransitioningIn && finishedTransitionsCounter >= transitionOutTween.Count))
            {
                finishedTransitionsCounter = 0;
                isTransitionFinished = true;
            }
        }

        protected IEnumerator FadeRoutine(float goalAlpha)
        {
            // Starts from the current alpha rather than 0 or 1, so a fade started mid-way
            // continues from where it is.
            float oldAlpha = ViewControllerPanel.alpha;
            float duration = 0.2f;
            float timer = 0f;
            while (timer < duration)
            {
                if(playFallbackTransitionUnscaled)
                    timer += Time.unscaledDeltaTime;
                else
                    timer += Time.deltaTime;

                float t = timer / duration;
                // Squared easing: at 0.1 s of 0.2 s, alpha has covered a quarter of the way to the
                // goal.
                t = t * t;

                ViewControllerPanel.alpha = Mathf.Lerp(oldAlpha, goalAlpha, t);
                yield return CoroutineUtil.WaitForEndOfFrame;
            }
            // The timer overshoots the duration, so the exact goal is set at the end.
            ViewControllerPanel.alpha = goalAlpha;
        }
        #endregion
    }
}
