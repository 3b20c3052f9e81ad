/*
 * Shows a full-screen loading overlay in two forms. One is plain text; the other is a step-based
 * progress bar animated with iTween. OnBar with setupSteps starts a run of N steps that splits the
 * bar width evenly. Each later OnBar call tweens to 70% of the next step, and UpdateBar then
 * creeps to the end of that step. Off fills the bar to full width before hiding when it is in bar
 * mode, and hides at once otherwise. One instance is kept through a self-registering singleton.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace GameUI {
    public class LoadScreen : MonoBehaviour
    {

        private static LoadScreen instance;
        public Text loadingInfo;
        public GameObject animatedLoader;
        public RectTransform loadingBar;



        /// <summary>
        /// Callback type run by LoadForSeconds after its wait.
        /// </summary>
        public delegate void OnLoadEvent();
        OnLoadEvent DoOnLoad;

        /// <summary>
        /// Width of one step: 1328 split by totalStep, for example 332 for four steps.
        /// </summary>
        private float stepWidth;
        private float currentWidth;
        private int currentStep = 0;
        private int totalStep;
        private float _maxBarWidth = 1328f;
        private float _stepFillSpeed = 0.8f;

        public static LoadScreen Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<LoadScreen>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Makes the registration in OnEnable run only on the first enable, since On and OnBar
        /// enable the object again later.
        /// </summary>
        private bool _isInit;

        void OnEnable()
        {
            if (!_isInit)
            {
                if (instance == null)
                {
                    instance = this;
                    // The first instance registers itself and starts hidden. Any other copy is
                    // destroyed immediately.
                    gameObject.SetActive(false);
                }
                else
                {
                    if (instance != this)
                        DestroyImmediate(gameObject);
                }

                _isInit = true;
            }
        }


        void Awake()
        {
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        public void On(string loadingText = "If this is your first time. Please be patient. ")
        {
            loadingInfo.text = loadingText;
            gameObject.SetActive(true);
            animatedLoader.SetActive(false);
        }

        /// <summary>
        /// Call with setupSteps to start a new run, or with the default -1 to advance one step.
        /// overrideTime replaces the 0.8 s fill time when positive.
        /// </summary>
        public void OnBar(string loadingText = "If this is your first time. Please be patient.", int setupSteps = -1, float overrideTime = -1)
        {
            gameObject.SetActive(true);
            animatedLoader.SetActive(true);

            bool isInSameScreen = (loadingInfo.text == loadingText);
            loadingInfo.text = loadingText;


            float fillTime = overrideTime > 0 ? overrideTime : _stepFillSpeed;

            // Stopping first keeps an old tween from fighting the new one. Calls past the last
            // step still get this stop before they return.
            iTween.Stop(gameObject);

            if (setupSteps != -1)
            {
                currentStep = 1;
                loadingBar.sizeDelta = new Vector2(0,loadingBar.sizeDelta.y);
                // Clamping keeps totalStep at 1 or more, so 0 or another negative count becomes 1
                // and stepWidth never divides by zero.
                totalStep = Mathf.Clamp(setupSteps, 1, setupSteps);
                stepWidth = _maxBarWidth / totalStep;
            }
            else
            {
                // Extra calls after the last step change nothing beyond the text, the visibility
                // and the stopped tween.
                if(currentStep < totalStep)
                { currentStep++; }
                else
                {
                    //it's extra
                    return;
                }
                
            }

            Hashtable iTweenArgs = new Hashtable();

            iTweenArgs.Add("from", loadingBar.sizeDelta.x);
            // Target is 70% into the current step. For step 2 of 4, that is 332 + 232.4 = 564.4.
            // The lower bound of the clamp is the current width, so the bar never moves backwards.
            iTweenArgs.Add("to", Mathf.Clamp(stepWidth * (currentStep - 1) + stepWidth * 0.7f, loadingBar.sizeDelta.x, stepWidth * (currentStep - 1) + stepWidth * 0.7f));

            iTweenArgs.Add("time", fillTime);
            iTweenArgs.Add("easetype", "linear");
            // iTween calls these by method name on this GameObject, so TweenedValue, UpdateBar and
            // OffBar must keep their names and stay public.
            iTweenArgs.Add("onupdate", "TweenedValue");
            iTweenArgs.Add("oncomplete", "UpdateBar");

            iTween.ValueTo(gameObject, iTweenArgs);
        }

        /// <summary>
        /// After the quick 70% fill, the bar creeps to the end of the current step over 16 s (0.8 ×
        /// 20), leaving room for the next OnBar to take over.
        /// </summary>
        public void UpdateBar()
        {
            iTween.Stop(gameObject);
            Hashtable iTweenArgs = new Hashtable();
            iTweenArgs.Add("from", loadingBar.sizeDelta.x);
            iTweenArgs.Add("to", stepWidth * (currentStep - 1) + stepWidth);
            iTweenArgs.Add("time", _stepFillSpeed * 20f);
            iTweenArgs.Add("easetype", "linear");
            iTweenArgs.Add("onupdate", "TweenedValue");
            iTween.ValueTo(gameObject, iTweenArgs);
        }

        public void OffBar()
        {
            gameObject.SetActive(false);
            animatedLoader.SetActive(false);
        }

        public void TweenedValue(float val)
        {
            loadingBar.sizeDelta = new Vector2(val,loadingBar.sizeDelta.y);
        }

        /// <summary>
        /// An active animatedLoader means bar mode: the bar fills to 1328 in 0.1 s and OffBar hides
        /// it on completion. Text-only mode hides at once.
        /// </summary>
        public void Off()
        {
            if(animatedLoader.activeSelf)
            {
                iTween.Stop(gameObject);
                Hashtable iTweenArgs = new Hashtable();
                iTweenArgs.Add("from", loadingBar.sizeDelta.x);
                iTweenArgs.Add("to", _maxBarWidth);
                iTweenArgs.Add("time", 0.1f);
                iTweenArgs.Add("easetype", "linear");
                iTweenArgs.Add("onupdate", "TweenedValue");
                iTweenArgs.Add("oncomplete", "OffBar");
                iTween.ValueTo(gameObject, iTweenArgs);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Coroutine: shows the text overlay, waits the given seconds, runs the callback, then
        /// hides. On has turned animatedLoader off, so Off hides at once.
        /// </summary>
        public IEnumerator LoadForSeconds(float seconds, OnLoadEvent evt)
        {
            On("If this is your first time. Please be patient. ");
            yield return new WaitForSeconds(seconds);
            DoOnLoad = evt;
            DoOnLoad();
            Off();
        }
    }
}
