/*
 * Drives the hero creation window's class pager: it follows the page shown by the class scroller,
 * toggles a per-page character preview with matching button text, and hands the chosen page to
 * that page's class button. OnEnable must run before the other methods, since it fetches the
 * scroller they all index by currentPage. Choosing a class first writes the custom-name flag and
 * name into UIHeroCustomizeMenu's instance, then invokes the button.
 */
using UnityEngine;
using UnityEngine.Events;


public class UIHeroCreationWindow : MonoBehaviour {
    public GameUI.ScrollSnapRect heroClassesScroller;

    [SerializeField]
    private UnityEngine.UI.Text previewButtonText;
    [SerializeField]
    private UnityEngine.UI.InputField userNameField;

    private static UIHeroCreationWindow instance;
    public static UIHeroCreationWindow Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<UIHeroCreationWindow>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Page whose preview was last in view, or -1 before the first page change; it is used to hide
    /// that page's preview when the page changes.
    /// </summary>
    private int lastSelectedHero = -1;

    void OnEnable () {
        heroClassesScroller = gameObject.GetComponent<GameUI.ScrollerClassList>().scroller;
    }

    /// <summary>
    /// Hides the previous page's preview, labels the button from the new page's preview state, and
    /// remembers the new page.
    /// </summary>
    public void UpdateButtonsOnPageChanged() {
        if(lastSelectedHero >= 0){
            ((GameUI.MenuClassBtn)heroClassesScroller.pages[lastSelectedHero]).charPreview.SetActive(false);
        }
        if(((GameUI.MenuClassBtn)heroClassesScroller.pages[heroClassesScroller.currentPage]).charPreview.activeSelf){
            previewButtonText.text = "Hide Preview";
        }else{
            previewButtonText.text = "Show Preview";
        }
        lastSelectedHero = heroClassesScroller.currentPage;
    }

    /// <summary>
    /// Flips the current page's preview and sets the label to the action the next press will take.
    /// </summary>
    public void TogglePreview() {
        if(((GameUI.MenuClassBtn)heroClassesScroller.pages[heroClassesScroller.currentPage]).charPreview.activeSelf){
            previewButtonText.text = "Show Preview";
            ((GameUI.MenuClassBtn)heroClassesScroller.pages[heroClassesScroller.currentPage]).charPreview.SetActive(false);
        }else{
            previewButtonText.text = "Hide Preview";
            ((GameUI.MenuClassBtn)heroClassesScroller.pages[heroClassesScroller.currentPage]).charPreview.SetActive(true);
        }
    }

    /// <summary>
    /// The flag is written before the empty-field check, so it stays set even when the call returns
    /// early. Otherwise the call copies the field's text and runs the current page's button with
    /// its page index.
    /// </summary>
    public void ChooseClass(bool userName = false) {
        GameUI.UIHeroCustomizeMenu.Instance.isCustomUserName = userName;

        //If the custom username field is empty then do nothing
        if(userName && GameUI.UIHeroCustomizeMenu.Instance.customUserNameField.text == string.Empty){ return; }

        GameUI.UIHeroCustomizeMenu.Instance.customUserName = GameUI.UIHeroCustomizeMenu.Instance.customUserNameField.text;
        ((GameUI.MenuClassBtn)heroClassesScroller.pages[heroClassesScroller.currentPage]).InputAction(heroClassesScroller.currentPage);
    }

    //Basically the same a Choose Class but this would also set if the user wants to set the username as well
    public void ChooseClassAndName() {
        // Sets the custom-name flag with an empty name, without reading the field, then runs the
        // current page's button.
        GameUI.UIHeroCustomizeMenu.Instance.isCustomUserName = true;
        GameUI.UIHeroCustomizeMenu.Instance.customUserName = string.Empty;
        ((GameUI.MenuClassBtn)heroClassesScroller.pages[heroClassesScroller.currentPage]).InputAction(heroClassesScroller.currentPage);
    }
}
