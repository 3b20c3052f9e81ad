/*
 * Keeps one tab of the group highlighted and its panel shown. ChangeTabButton dims the previous
 * button, stops its looping scale tween and fades its panel out, then highlights the new index and
 * fades that panel in. The selected index is shared state that OnEnable and OnDisable use to
 * restart or stop the highlight tween. Start sets isStart, so later enables call Reset, which
 * clicks the first button. Buttons, sprites and panels are parallel arrays indexed by the same tab
 * number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace GameUI
{
    /// <summary>
    /// This script creates a tabbed UI Layout similar to unity's newly released 4.6 UI.
    /// This should be attached to a parent object of two or more UI Tab Buttons and two or more tab panels.
    /// </summary>
    public class UITabButtonGroup : MonoBehaviour
    {

        /// <summary>
        /// Index into buttons, normalSprites and tabPanels; an out-of-range value makes OnEnable,
        /// OnDisable and ChangeTabButton skip work on the old tab.
        /// </summary>
        public int selectedButton;
        
        [SerializeField]
        UITabButton[] buttons;

        public GameObject[] tabPanels;
        
        [SerializeField]
        Sprite[] normalSprites;


        /// <summary>
        /// Mid grey (128/255 per channel) for unselected highlight images.
        /// </summary>
        private static Color normalColor = new Color(128/255f, 128 / 255f, 128 / 255f);

        private static Color highlightColor = Color.white;

        /// <summary>
        /// Once Start has set this, OnEnable resets to the first tab instead of restoring
        /// selectedButton.
        /// </summary>
        public bool isStart = false;

	    void OnEnable()
	    {
	        if (isStart)
	        {
	            Reset();
	        }
            else if (selectedButton >= 0 && selectedButton < buttons.Length)
            {
                // Scale is reset and any running tween stopped before a new loop starts, so
                // repeated enables neither stack tweens nor start from a mid-animation scale.
                buttons[selectedButton].highlightImage.transform.localScale = Vector3.one;
                iTween.Stop(buttons[selectedButton].highlightImage.gameObject);
                buttons[selectedButton].highlightImage.gameObject.ScaleLoop(1f);
            }
	    }

	    void OnDisable()
	    {
	        if (selectedButton < 0 || selectedButton >= buttons.Length) return;
	        iTween.Stop(buttons[selectedButton].highlightImage.gameObject);
	    }

        void Start()
        {
            for (int ctr = 0; ctr < buttons.Length; ctr++)
            {
                // Every button needs a sprite at the same index in normalSprites.
                buttons[ctr].highlightImage.sprite = normalSprites[ctr];
                if (buttons[ctr].id == selectedButton)
                {
                    buttons[ctr].highlightImage.color = highlightColor;
                    buttons[ctr].highlightImage.gameObject.ScaleLoop(1f);
                }
                else buttons[ctr].highlightImage.color = normalColor;
            }

		    isStart = true;
			Reset();
		}

        void Reset()
        {
			//Enables first tabbed panel
			buttons[0].GetComponent<Button>().onClick.Invoke();
			buttons[0].highlightImage.color = highlightColor;
			buttons[0].highlightImage.transform.localScale = Vector3.one;
			buttons[0].highlightImage.gameObject.ScaleLoop(1f);
        }

        /// <summary>
        /// This function is called on button click.
        /// </summary>
        /// <param name="index">button index.</param>
        public void ChangeTabButton(int index)
	    {
	        // Out-of-range indices and the already selected tab return early, so clicking the
	        // active tab again does not restart its fade.
	        if (index < 0 || index >= buttons.Length || index == selectedButton) return;
	        if (index != selectedButton && selectedButton >= 0 && selectedButton < buttons.Length)
	        {
	            buttons[selectedButton].highlightImage.sprite = normalSprites[selectedButton];
	            buttons[selectedButton].highlightImage.color = normalColor;
                buttons[selectedButton].buttonText.gameObject.SetActive(false);
                iTween.Stop(buttons[selectedButton].highlightImage.gameObject);
                StartCoroutine(tabPanels[selectedButton].gameObject.FadeOut(0.3f));
	        }

            // Tab 0 hides the equipment panel and passes false to SetCam; any other tab shows the
            // panel and passes true.
            UIHeroInventory.Instance.equipmentPanel.SetActive(index != 0);
            UIHeroInventory.Instance.SetCam(index != 0);

            // Assigned before the highlight steps, which all read selectedButton.
            selectedButton = index;
	        buttons[selectedButton].highlightImage.sprite = normalSprites[selectedButton];
	        buttons[selectedButton].highlightImage.color = highlightColor;
            buttons[selectedButton].buttonText.gameObject.SetActive(true);
	        buttons[selectedButton].highlightImage.transform.localScale = Vector3.one;
            iTween.Stop(buttons[selectedButton].highlightImage.gameObject);
            buttons[selectedButton].highlightImage.gameObject.ScaleLoop(1f);
            StartCoroutine(tabPanels[selectedButton].gameObject.FadeIn(0.6f));
		}
    }
}
