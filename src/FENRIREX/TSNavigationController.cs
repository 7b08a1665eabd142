/*
 * Manages a stack of screens for a Unity UI, where each entry is either a view controller or
 * another navigation controller nested inside this one. A public push or pop call sets the
 * transition flag and starts a coroutine. That coroutine runs the outgoing screen's disappear
 * callbacks and transition, changes the stack, then runs the incoming screen's appear callbacks.
 * If a transition is already running, the request is stored in a first-in first-out queue, or
 * logged and dropped when queueing is off. Each routine clears the flag and then calls
 * HandleNextQueueItem, which replays the oldest stored request through the same public method.
 * During a transition the canvas raycaster is disabled so the UI ignores clicks, and each frame
 * Update hands input to the deepest visible view controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENRIREX
{
	/// <summary>
	/// Entries in navigationStack run from bottom to top, so the last element is the visible one.
	/// At the top level rootViewController is not stored on the stack and is shown only while the
	/// stack holds no view controller. A nested controller keeps its root as the first entry of its
	/// own stack.
	/// </summary>
	[PropertyReferenceDrawer(PropertyReferenceDrawerAttribute.DisplayMode.FENRIREXMode)]
    public class TSNavigationController : TSBaseViewController
    {
        #region Public variables

        /// <summary>
        /// Shown when the stack holds no view controller. Awake points its NavigationController at
        /// this controller, and PushNavigationControllerRoutine refuses to push a controller whose
        /// root is null.
        /// </summary>
        public TSViewController rootViewController = null;

        /// <summary>
        /// When false, a push or pop requested during a running transition is logged as an error
        /// and dropped instead of being stored in transitionQueue.
        /// </summary>
        public bool allowTransitionQueueing = true;

        #endregion

        #region Protected and Private variables

        /// <summary>
        /// Mixed stack of TSViewController and nested TSNavigationController entries. Ownership is
        /// mirrored by each entry's NavigationController field, which the routines set when adding
        /// and clear when removing.
        /// </summary>
        protected List<TSBaseViewController> navigationStack = new List<TSBaseViewController>();
        /// <summary>
        /// AsReadOnly wraps the live list rather than copying it, so callers see later pushes and
        /// pops but cannot change the stack through this property.
        /// </summary>
        public ReadOnlyCollection<TSBaseViewController> NavigationStack { get { return navigationStack.AsReadOnly(); } }

        /// <summary>
        /// Assigned in the inspector; when left empty the Canvas property searches the scene and
        /// caches what it finds.
        /// </summary>
        [SerializeField] private Canvas canvas = null;

        /// <summary>
        /// Raycaster state saved when a transition starts and restored when it ends. It stays null
        /// until the first transition, and ending a transition in that case simply enables the
        /// raycaster.
        /// </summary>
        private bool? previousRaycasterState = null;

        /// <summary>
        /// Requests made while a transition was running, replayed oldest first by
        /// HandleNextQueueItem.
        /// </summary>
        private List<TransitionCommand> transitionQueue = new List<TransitionCommand>();

        [SerializeField] private UnityEngine.UI.GraphicRaycaster graphicRayCaster;
        /// <summary>
        /// Resolved lazily from the Canvas property and cached. It stays null if that canvas has no
        /// GraphicRaycaster, and SetIsInTransition then skips the click blocking.
        /// </summary>
        private UnityEngine.UI.GraphicRaycaster GraphicRayCaster { get { if (graphicRayCaster == null) graphicRayCaster = Canvas.GetComponent<UnityEngine.UI.GraphicRaycaster>(); return graphicRayCaster; } }   
        private Canvas Canvas
        {
            get
            {
                if(canvas == null)
                {
                    FENRIREXDebug.LogWarning("TSNavigationController::Canvas: canvas is null, attempting to find a canvas object. This is inefficient!");
                    // FindObjectOfType returns the first active Canvas Unity finds, which is not
                    // tied to this controller when a scene has several. The result is stored in
                    // the field, so the search and warning happen only while the field is still
                    // null.
                    canvas = FindObjectOfType<Canvas>();
                }
                return canvas;
            }
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Stored form of a deferred request: which public method to call again and the arguments
        /// it was given.
        /// </summary>
        private class TransitionCommand
        {
            public enum TransitionType
            {
                Push,
                Pop,
                PopToRoot,
                PopAndPush,
                PopToVC,
                PushNavigation,
                PopNavigation
            }

            public TransitionType transitionType = TransitionType.Push;
            public TSBaseViewController baseViewController = null;
            public bool animated = true;
            /// <summary>
            /// Read only for PushNavigation requests. The constructor always leaves it true, so
            /// callers that need false set it through an object initializer.
            /// </summary>
            public bool transitionOutCurrent = true;

            public TransitionCommand() { }

            public TransitionCommand(TransitionType transitionType, TSBaseViewController viewController = null, bool animated = true)
            {
                this.transitionType = transitionType;
                this.baseViewController = viewController;
                this.animated = animated;
            }
        }

        #endregion

        #region Virtual functions

        /// <summary>
        /// Blocks UI clicks for the length of a transition. Because the current state is saved
        /// before disabling, nested start and end pairs on a shared raycaster unwind when ended in
        /// reverse order. Outer start saves true and disables; inner start saves false; inner end
        /// restores false; outer end restores true.
        /// </summary>
        public override void SetIsInTransition(bool value)
        {
            if(GraphicRayCaster != null)
            {
                if(!value)
                {
                    if (previousRaycasterState.HasValue)
                        GraphicRayCaster.enabled = previousRaycasterState.Value;
                    else
                        GraphicRayCaster.enabled = true;
                }
                else
                {
                    previousRaycasterState = GraphicRayCaster.enabled;
                    GraphicRayCaster.enabled = false;
                }
            }

            base.SetIsInTransition(value);
        }
        

        /// <summary>
        /// Top screen of this controller's own stack, skipping nested navigation controllers, with
        /// rootViewController as the fallback. Example: stack [A, NavB] with NavB holding [B1, B2]
        /// gives A. TransitionOutNavigationControllerRoutine relies on this so each controller
        /// animates out only its own screen.
        /// </summary>
        public TSViewController LocalTopViewController
        {
            get
            {
                TSViewController topViewController = null;

                if(navigationStack.Count > 0)
                {
                    for (int i = navigationStack.Count - 1; i >= 0 && topViewController == null; i--)
                    {
                        TSViewController viewController = navigationStack[i] as TSViewController;
                        if (viewController != null)
                            topViewController = viewController;
                    }
                }

                if (topViewController == null)
                    topViewController = rootViewController;

                return topViewController;
            }
        }


        /// <summary>
        /// Like LocalTopViewController, but it descends into nested navigation controllers, so the
        /// same stack [A, NavB] with NavB holding [B1, B2] gives B2. A nested controller with an
        /// empty stack yields its own rootViewController; if that is null, the scan continues
        /// downward to A.
        /// </summary>
        public TSViewController TopViewController
        {
            get
            {
                TSViewController topViewController = null;
                
                if (navigationStack.Count > 0)
                {
                    for (int i = navigationStack.Count - 1; i >= 0 && topViewController == null; i--)
                    {
                        TSViewController viewController = navigationStack[i] as TSViewController;
                        if (viewController != null)
                            topViewController = viewController;
                        else
                        {
                            TSNavigationController navigationController = navigationStack[i] as TSNavigationController;
                            if (navigationController != null)
                                topViewController = navigationController.TopViewController;
                        }
                    }
                }

                if (topViewController == null)
                    topViewController = rootViewController;

                return topViewController;
            }
        }
        #endregion

        #region Unity functions

        /// <summary>
        /// Only links the root back to this controller; at the top level the root is never added to
        /// navigationStack.
        /// </summary>
        public void Awake()
        {
            if (rootViewController != null)
            {
                rootViewController.NavigationController = this;
            }
        }

        /// <summary>
        /// Each frame only the deepest visible view controller receives input, so screens
        /// underneath it, and screens in outer controllers, stay passive.
        /// </summary>
        public void Update()
        {
            TSViewController viewController = TopViewController;
            if (viewController != null)
            {
                viewController.HandleInput();
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Returns null when the request is queued, dropped or refused by the early checks, and the
        /// running coroutine otherwise. The flag is set before the coroutine starts, so further
        /// calls in the same frame are queued.
        /// </summary>
        public Coroutine PushNavigationController(TSNavigationController newNavigationController, bool transitionOutCurrent, bool animated = true)
        {
            if (IsInTransition)
            {
                if (allowTransitionQueueing)
                {
                    // transitionOutCurrent has no constructor parameter, so it is set in the
                    // initializer to carry it into the replay.
                    transitionQueue.Add(new TransitionCommand(TransitionCommand.TransitionType.PushNavigation, newNavigationController, animated) { transitionOutCurrent = transitionOutCurrent });
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                }
                else
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");

                return null;
            }
            

            if (newNavigationController == null)
            {
                FENRIREXDebug.LogWarning("Attempting to push null navigationController!");
                // A refused request still calls HandleNextQueueItem so the requests queued behind
                // it are not left waiting.
                HandleNextQueueItem();
                return null;
            }

            // These checks run again inside the routine, because a queued request is validated
            // only when it is replayed. A refused request hands on to the next queued one.
            if (navigationStack.Contains(newNavigationController))
            {
                FENRIREXDebug.LogWarning("Pushed navigationcontroller is already on the stack!");
                HandleNextQueueItem();
                return null;
            }

            if (newNavigationController.NavigationController != null && newNavigationController.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Pushed navigationcontroller is already on a different navigationStack!");
                HandleNextQueueItem();
                return null;
            }

            SetIsInTransition(true);
            return StartCoroutine(PushNavigationControllerRoutine(newNavigationController, transitionOutCurrent, animated));
        }

        /// <summary>
        /// The current top view controller, possibly one inside a nested controller, animates out
        /// and is deactivated only when transitionOutCurrent is set. Otherwise it stays active
        /// beneath the new controller's root.
        /// </summary>
        IEnumerator PushNavigationControllerRoutine(TSNavigationController newNavigationController, bool transitionOutCurrent, bool animated)
        {
            // Fail safes
            if (newNavigationController == null)
            {
                FENRIREXDebug.LogWarning("Attempting to push null navigationController!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            if (navigationStack.Contains(newNavigationController))
            {
                FENRIREXDebug.LogWarning("Pushed navigationController is already on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            if (newNavigationController.NavigationController != null && newNavigationController.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Attempting to push a navigationController that is already on a different navigationStack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // A pushed controller needs a root, because the root becomes the first entry of that
            // controller's own stack below.
            if (newNavigationController.rootViewController == null)
            {
                FENRIREXDebug.LogWarning("Attempting to push a navigationController that has no RootViewController!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            TSViewController topViewController = TopViewController;

            // Transition out current
            if(topViewController != null && transitionOutCurrent)
            {
                topViewController.ViewWillDisappear(animated);

                if (animated)
                    yield return topViewController.StartTransitionOut(animated);
                else
                    topViewController.StartTransitionOut(animated);

                topViewController.ViewDidDisappear(animated);
                // Deactivated only after ViewDidDisappear, so that callback still runs on an
                // active object.
                topViewController.gameObject.SetActive(false);
            }


            // Setup new navigationController
            navigationStack.Add(newNavigationController);

            // This controller was marked first, then the new controller, then its root; they are
            // cleared in the reverse order below, which lets a shared raycaster end as it started.
            newNavigationController.NavigationController = this;
            newNavigationController.SetIsInTransition(true);

            newNavigationController.rootViewController.SetIsInTransition(true);
            // Unlike a top-level controller, a nested one keeps its root on its stack. This is why
            // the pop routines treat a nested stack of count 1 as holding only the root.
            newNavigationController.navigationStack.Add(newNavigationController.rootViewController);
            newNavigationController.rootViewController.NavigationController = newNavigationController;

            newNavigationController.rootViewController.ViewWillAppear(animated);

            if (animated)
                yield return newNavigationController.rootViewController.StartTransitionIn(animated);
            else
                newNavigationController.rootViewController.StartTransitionIn(animated);

            newNavigationController.rootViewController.SetIsInTransition(false);
            newNavigationController.SetIsInTransition(false);
            // navigationController transition end

            SetIsInTransition(false);
            // ViewDidAppear runs after the flag is cleared, so a push or pop started from it
            // begins at once instead of being queued.
            newNavigationController.rootViewController.ViewDidAppear(animated);

            HandleNextQueueItem();
        }


        /// <summary>
        /// Unlike PushNavigationController, all validation happens inside the routine, so a bad
        /// request still starts a coroutine that ends straight away.
        /// </summary>
        public Coroutine PushViewController(TSViewController newViewcontroller, bool animated = true)
        {
            if (IsInTransition)
            {
                if (allowTransitionQueueing)
                {
                    transitionQueue.Add(new TransitionCommand(TransitionCommand.TransitionType.Push, newViewcontroller, animated));
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                    return null;
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                    return null;
                }
            }
            
            SetIsInTransition(true);
            return StartCoroutine(PushViewControllerRoutine(newViewcontroller, animated));
        }

        /// <summary>
        /// The previous top view controller is always transitioned out and deactivated before the
        /// new one is added and animated in.
        /// </summary>
        IEnumerator PushViewControllerRoutine(TSViewController newViewcontroller, bool animated)
        {
            if (newViewcontroller == null)
            {
                FENRIREXDebug.LogWarning("Attempting to push null viewController!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            if(navigationStack.Contains(newViewcontroller))
            {
                FENRIREXDebug.LogWarning("Pushed viewController is already on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // A controller already linked to this one passes this test; the Contains test above
            // still catches it if it is on the stack.
            if (newViewcontroller.NavigationController != null && newViewcontroller.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Attempting to push a viewController that is already on a different navigationStack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            TSViewController topViewController = TopViewController;
            if(topViewController != null)
            {
                topViewController.ViewWillDisappear(animated);

                if (animated)
                    yield return topViewController.StartTransitionOut(animated);
                else
                    topViewController.StartTransitionOut(animated);

                topViewController.ViewDidDisappear(animated);
                topViewController.gameObject.SetActive(false);
            }
            
            navigationStack.Add(newViewcontroller);
            newViewcontroller.NavigationController = this;

            newViewcontroller.ViewWillAppear(animated);

            // When not animated, StartTransitionIn is still called but not waited on, so the
            // appear callbacks follow in the same frame.
            if (animated)
                yield return newViewcontroller.StartTransitionIn(animated);
            else
                newViewcontroller.StartTransitionIn(animated);

            SetIsInTransition(false);
            newViewcontroller.ViewDidAppear(animated);

            HandleNextQueueItem();
        }


        /// <summary>
        /// Pops this nested controller out of its parent as a whole, returning to the parent's top
        /// screen.
        /// </summary>
        public Coroutine PopNavigationController(bool animated = true)
        {
            if (IsInTransition)
            {
                if (allowTransitionQueueing)
                {
                    transitionQueue.Add(new TransitionCommand(TransitionCommand.TransitionType.PopNavigation, animated: animated));
                    return null;
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                    return null;
                }
            }

            // The outer controller is set first, as PushNavigationController orders them, so that
            // a shared raycaster ends as it was.
            if (NavigationController != null)
                NavigationController.SetIsInTransition(true);
            SetIsInTransition(true);
            return StartCoroutine(PopNavigationControllerRoutine(animated));
        }

        /// <summary>
        /// All visible screens in this controller and in any controllers nested in it animate out
        /// together. Then every entry is detached and this controller is removed from its parent,
        /// after which the parent's top screen animates in.
        /// </summary>
        IEnumerator PopNavigationControllerRoutine(bool animated)
        {
            // A top-level controller has no parent to return to, so the request is refused. In
            // this case the public method set only this controller's flag.
            if (NavigationController == null)
            {
                FENRIREXDebug.LogWarning("Attempting to pop the root navigation controller!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            
            yield return StartCoroutine(TransitionOutNavigationControllerRoutine(this, animated));

            // PopAllFromStack detaches every screen on the stack before the stack is cleared.
            PopAllFromStack();
            navigationStack.Clear();
            // Removed before the parent's TopViewController is read; otherwise that lookup would
            // descend back into this controller.
            NavigationController.navigationStack.Remove(this);


            //--- start transition in navigationController
            TSViewController viewController = NavigationController.TopViewController;
            viewController.ViewWillAppear(animated);

            if (animated)
                yield return viewController.StartTransitionIn(animated);
            else
                viewController.StartTransitionIn(animated);

            // Flags are cleared inner before outer, the reverse of the order the public method set
            // them.
            SetIsInTransition(false);
            NavigationController.SetIsInTransition(false);

            // The parent is captured before the link is cleared, so the parent's queue, not this
            // controller's, is resumed once the pop finishes.
            TSNavigationController owner = NavigationController;
            NavigationController = null;
            //--- end transition in navigationController

            viewController.ViewDidAppear(animated);

            owner.HandleNextQueueItem();
        }


        /// <summary>
        /// Pops the top screen. When that screen belongs to a nested controller, the pop is
        /// delegated to that controller.
        /// </summary>
        public Coroutine PopViewController(bool animated = true)
        {
            if (IsInTransition)
            {
                if (allowTransitionQueueing)
                {
                    transitionQueue.Add(new TransitionCommand(TransitionCommand.TransitionType.Pop, animated: animated));
                    return null;
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                    return null;
                }
            }

            SetIsInTransition(true);
            return StartCoroutine(PopViewControllerRoutine(animated));
        }

        IEnumerator PopViewControllerRoutine(bool animated)
        {
            // Refused only when a top-level controller has an empty stack. A nested controller
            // with an empty stack still proceeds and ends by removing itself from its parent.
            if (navigationStack.Count == 0 && NavigationController == null)
            {
                FENRIREXDebug.LogWarning("Attempting to pop viewController with nothing on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            else if (navigationStack.Count == 1 && rootViewController == null)
            {
                FENRIREXDebug.LogWarning("Attempting to pop viewController but no follow-up controller available!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            TSViewController viewController = TopViewController;
            // A screen inside a nested navigation controller is popped by that controller, which
            // removes itself from this stack when its last screen goes.
            if (viewController.NavigationController != null && viewController.NavigationController != this)
            {
                // Waits for the nested pop, which runs its own callbacks and may remove the nested
                // controller from this stack, then clears this controller's flag.
                yield return viewController.NavigationController.PopViewController(animated);
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // Cleared before the disappear callbacks run, so the screen already reports no owner
            // during them.
            viewController.NavigationController = null;

            viewController.ViewWillDisappear(animated);

            if (animated)
                yield return viewController.StartTransitionOut(animated);
            else
                viewController.StartTransitionOut(animated);

            viewController.ViewDidDisappear(animated);
            viewController.gameObject.SetActive(false);

            navigationStack.Remove(viewController);
            
            TSViewController topViewController = null;
            // Example: a nested controller whose stack was [root] is now empty, so it leaves its
            // parent and the parent's top screen appears. A top-level controller whose stack was
            // [A] takes the else branch instead and shows rootViewController.
            if (NavigationController != null && navigationStack.Count == 0)
            {
                NavigationController.navigationStack.Remove(this);
                topViewController = NavigationController.TopViewController;

                topViewController.ViewWillAppear(animated);

                if (animated)
                    yield return topViewController.StartTransitionIn(animated);
                else
                    topViewController.StartTransitionIn(animated);

                NavigationController = null;
            }
            else
            {
                // rootViewController is used only while the stack is empty; with entries left,
                // TopViewController may descend into a nested controller.
                topViewController = rootViewController;
                if (navigationStack.Count > 0)
                    topViewController = TopViewController;
                
                topViewController.ViewWillAppear(animated);

                if (animated)
                    yield return topViewController.StartTransitionIn(animated);
                else
                    topViewController.StartTransitionIn(animated);
            }


            SetIsInTransition(false);
            topViewController.ViewDidAppear(animated);

            HandleNextQueueItem();
        }
        

        
        /// <summary>
        /// Clears everything above the root in one transition; a nested controller keeps its root
        /// on the stack afterwards.
        /// </summary>
        public Coroutine PopToRootViewController(bool animated = true)
        {
            if (IsInTransition)
            {
                if (allowTransitionQueueing)
                {
                    transitionQueue.Add(new TransitionCommand(TransitionCommand.TransitionType.PopToRoot, animated: animated));
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                    return null;
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                    return null;
                }
            }

            SetIsInTransition(true);
            return StartCoroutine(PopToRootViewControllerRoutine(animated));
        }


        /// <summary>
        /// Transition-outs for all controllers start before any is awaited, so animated outs run
        /// side by side and the total wait is about that of the longest. The owner is last in the
        /// list. Afterwards the nested controllers are unlinked and emptied, while the owner's own
        /// stack is left to the caller.
        /// </summary>
        public IEnumerator TransitionOutNavigationControllerRoutine(TSNavigationController owner, bool animated)
        {
            List<TSNavigationController> navigationControllers = GetAllNavigationControllersInside(owner);
            navigationControllers.Add(owner);

            List<Coroutine> coroutines = new List<Coroutine>(navigationControllers.Count);

            for (int i = 0; i < navigationControllers.Count; i++)
            {
                TSNavigationController navigationController = navigationControllers[i];
                
                // LocalTopViewController limits each controller to its own top screen; screens
                // further in are covered by their own controller's entry in the list.
                navigationController.LocalTopViewController.ViewWillDisappear(animated);

                if (animated)
                    coroutines.Add(navigationController.LocalTopViewController.StartTransitionOut(animated));
                else
                    navigationController.LocalTopViewController.StartTransitionOut(animated);
            }

            if (animated)
                for (int i = 0; i < coroutines.Count; i++)
                    yield return coroutines[i];


            for (int i = 0; i < navigationControllers.Count; i++)
            {
                TSNavigationController navigationController = navigationControllers[i];

                navigationController.LocalTopViewController.ViewDidDisappear(animated);
                navigationController.LocalTopViewController.gameObject.SetActive(false);
                
                //--- disable navigationController
                if (navigationController != owner)
                {
                    // reset navigationController
                    navigationController.NavigationController = null;
                    navigationController.navigationStack.Clear();
                }
                //--- end disable navigationController
            }            
        }
      
        /// <summary>
        /// Returns the nested controllers in pre-order, with each stack scanned from top to bottom,
        /// and leaves out the argument itself.
        /// </summary>
        public List<TSNavigationController> GetAllNavigationControllersInside(TSNavigationController navigationController)
        {
            List<TSNavigationController> navigationControllers = new List<TSNavigationController>();
            navigationControllers = GetAllNavigationControllersRecursive(navigationController, navigationControllers);

            return navigationControllers;
        }


        /// <summary>
        /// Appends to the passed list and returns it. Example: owner stack [NavA, V, NavB] with
        /// NavB holding [NavC] yields [NavB, NavC, NavA], and plain view controllers are skipped.
        /// Only the owner argument is read, not the instance the method is called on.
        /// </summary>
        public List<TSNavigationController> GetAllNavigationControllersRecursive(TSNavigationController owner, List<TSNavigationController> navigationControllers)
        {
            for (int i = owner.navigationStack.Count - 1; i >= 0; i--)
            {
                TSNavigationController navigationController = owner.navigationStack[i] as TSNavigationController;
                if (navigationController != null)
                {
                    navigationControllers.Add(navigationController);
                    navigationController.GetAllNavigationControllersRecursive(navigationController, navigationControllers);
                }
            }

            return navigationControllers;
        }




        /// <summary>
        /// A top-level stack that is empty, or a nested stack holding only its root, is already at
        /// the root, so the request is refused.
        /// </summary>
        IEnumerator PopToRootViewControllerRoutine(bool animated)
        {
            if (navigationStack.Count == 0 || (NavigationController != null && navigationStack.Count == 1))
            {
                FENRIREXDebug.LogWarning("Attempting to pop to rootViewController with nothing on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            else if (rootViewController == null)
            {
                FENRIREXDebug.LogWarning("Attempting to pop to rootViewController but no rootViewController available!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // Every controller's top screen, nested ones included, animates out before the stack
            // is rebuilt.
            yield return StartCoroutine(TransitionOutNavigationControllerRoutine(this, animated));

            // A top-level controller never stores the root, leaving it as TopViewController's
            // fallback; a nested one puts it back as its first entry.
            navigationStack.Clear();

            if (NavigationController != null) // don't add the rootViewController if this navigation controller is the rootviewcontroller
                navigationStack.Add(rootViewController);

            rootViewController.ViewWillAppear(animated);

            if (animated)
                yield return rootViewController.StartTransitionIn(animated);
            else
                rootViewController.StartTransitionIn(animated);

            SetIsInTransition(false);
            rootViewController.ViewDidAppear(animated);

            HandleNextQueueItem();
        }


        /// <summary>
        /// Walks the stack from top to bottom, clearing each entry's owner link and recursing into
        /// nested controllers so their entries are detached too. Every visited stack ends empty. No
        /// callbacks or transitions run here.
        /// </summary>
        void PopAllFromStack()
        {
            for (int i = navigationStack.Count - 1; i >= 0; i--)
            {
                navigationStack[i].NavigationController = null;

                TSNavigationController navigationController = navigationStack[i] as TSNavigationController;
                if (navigationController != null)
                    navigationController.PopAllFromStack();

                navigationStack.RemoveAt(i);
            }
        }

        /// <summary>
        /// Replaces the top screen with another in one transition, leaving the rest of the stack as
        /// it was.
        /// </summary>
        public Coroutine PopAndPushViewController(TSViewController newViewcontroller, bool animated = true)
        {
            if (IsInTransition)
            {
                if (allowTransitionQueueing)
                {
                    transitionQueue.Add(new TransitionCommand(TransitionCommand.TransitionType.PopAndPush, newViewcontroller, animated));
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                    return null;
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                    return null;
                }
            }

            SetIsInTransition(true);
            return StartCoroutine(PopAndPushViewControllerRoutine(newViewcontroller, animated));            
        }

        IEnumerator PopAndPushViewControllerRoutine(TSViewController newViewcontroller, bool animated = true)
        {
            // The same refusal as in PopToRoot: a nested controller needs a screen above its root.
            if (navigationStack.Count == 0 || (NavigationController != null && navigationStack.Count == 1))
            {
                FENRIREXDebug.LogWarning("Attempting to pop and push viewController with nothing on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // Reusing the current top as the replacement is allowed: Contains is true, but it is
            // the last entry, so it is removed and then added back.
            if (navigationStack.Contains(newViewcontroller) && navigationStack[navigationStack.Count - 1] != newViewcontroller)
            {
                FENRIREXDebug.LogWarning("Attempting to push a viewController that is already on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            if (newViewcontroller != null && newViewcontroller.NavigationController != null && newViewcontroller.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Attempting to push a viewController that is already on a different navigationStack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // Checked after the ownership test, which guards its own null access.
            if (newViewcontroller == null)
            {
                FENRIREXDebug.LogWarning("Attempting to pop and push viewController but no follow-up controller available!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // The outgoing screen is unlinked before its callbacks run, as in PopViewController.
            TSViewController viewController = TopViewController;
            viewController.NavigationController = null;
            viewController.ViewWillDisappear(animated);

            if (animated)
                yield return viewController.StartTransitionOut(animated);
            else
                viewController.StartTransitionOut(animated);

            viewController.ViewDidDisappear(animated);
            viewController.gameObject.SetActive(false);

            navigationStack.Remove(viewController);
            navigationStack.Add(newViewcontroller);


            // After the Add the stack is never empty, so TopViewController is read. It returns the
            // replacement itself, since that is now the last entry and is a view controller.
            TSViewController newTopViewcontroller = newViewcontroller;
            newTopViewcontroller.NavigationController = this;
            if (navigationStack.Count > 0)
                newTopViewcontroller = TopViewController;

            newTopViewcontroller.ViewWillAppear(animated);

            if (animated)
                yield return newTopViewcontroller.StartTransitionIn(animated);
            else
                newTopViewcontroller.StartTransitionIn(animated);

            SetIsInTransition(false);
            newTopViewcontroller.ViewDidAppear(animated);

            HandleNextQueueItem();
        }


        /// <summary>
        /// Returns to a screen already on this controller's stack, removing everything above it.
        /// </summary>
        public Coroutine PopToViewController(TSViewController viewController, bool animated = true)
        {
            if (IsInTransition)
            {
                if (allowTransitionQueueing)
                {
                    transitionQueue.Add(new TransitionCommand(TransitionCommand.TransitionType.PopToVC, viewController, animated));
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                    return null;
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                    return null;
                }
            }

            SetIsInTransition(true);
            return StartCoroutine(PopToViewControllerRoutine(viewController, animated));                    
        }

        IEnumerator PopToViewControllerRoutine(TSViewController viewController, bool animated = true)
        {
            // Only this controller's own stack is searched, so a screen inside a nested controller
            // cannot be the target.
            if (!navigationStack.Contains(viewController))
            {
                FENRIREXDebug.LogWarning("Attempting to pop to view controller but this view controller is not found on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }

            // Only the visible screen animates out; entries between it and the target are removed
            // without any callbacks.
            TSViewController topViewController = TopViewController;
            topViewController.ViewWillDisappear(animated);

            if (animated)
                yield return topViewController.StartTransitionOut(animated);
            else
                topViewController.StartTransitionOut(animated);

            topViewController.ViewDidDisappear(animated);
            topViewController.gameObject.SetActive(false);

            // Example: stack [A, B, NavC, D] with target B removes D, then NavC (detaching NavC's
            // entries), and stops at B, leaving [A, B].
            for (int i = navigationStack.Count - 1; i >= 0; i--)
            {
                if (navigationStack[i] != viewController)
                {
                    navigationStack[i].NavigationController = null;

                    TSNavigationController navigationController = navigationStack[i] as TSNavigationController;
                    if (navigationController != null)
                        navigationController.PopAllFromStack();

                    navigationStack.RemoveAt(i);
                }
                else
                    break;
            }

            viewController.ViewWillAppear(animated);

            if (animated)
                yield return viewController.StartTransitionIn(animated);
            else
                viewController.StartTransitionIn(animated);

            SetIsInTransition(false);
            viewController.ViewDidAppear(animated);

            HandleNextQueueItem();
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Runs only when idle. It takes the oldest request and routes it back through its public
        /// method, which starts the transition; that routine calls here again when it finishes, so
        /// the queue drains one request at a time.
        /// </summary>
        void HandleNextQueueItem()
        {
            if (IsInTransition) return;
            if (transitionQueue.Count == 0) return;

            TransitionCommand transition = transitionQueue[0];
            transitionQueue.RemoveAt(0);

            switch(transition.transitionType)
            {
                case TransitionCommand.TransitionType.Push:
                    TSViewController viewController = transition.baseViewController as TSViewController;
                    if (viewController != null)
                        PushViewController(viewController, transition.animated);
                    else
                    {
                        TSNavigationController navigationController = transition.baseViewController as TSNavigationController;
                        if (navigationController != null)
                            PushNavigationController(navigationController, transition.animated);
                    }
                    break;

                case TransitionCommand.TransitionType.Pop:
                    PopViewController(transition.animated);
                    break;

                case TransitionCommand.TransitionType.PopToRoot:
                    PopToRootViewController(transition.animated);
                    break;

                // If the stored entry is not a view controller, the cast yields null; the routine
                // refuses it and moves on to the next queued request.
                case TransitionCommand.TransitionType.PopAndPush:
                    PopAndPushViewController(transition.baseViewController as TSViewController, transition.animated);
                    break;

                case TransitionCommand.TransitionType.PopToVC:
                    PopToViewController(transition.baseViewController as TSViewController, transition.animated);
                    break;

                case TransitionCommand.TransitionType.PushNavigation:
                    // The stored transitionOutCurrent is replayed as given, so a queued push keeps
                    // the choice made when it was requested.
                    PushNavigationController(transition.baseViewController as TSNavigationController, transition.transitionOutCurrent, transition.animated);
                    break;

                case TransitionCommand.TransitionType.PopNavigation:
                    PopNavigationController(transition.animated);
                    break;
            }
        }

        #endregion
    }
}
