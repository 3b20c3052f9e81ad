/*
 * Wraps a UI Toggle for the lobby. isOn forwards to the Toggle, and interactable also shows a
 * disabled overlay while the toggle cannot be used. Start hooks OnToggle to value changes. Turning
 * on starts a looping scale animation on the normal image, raises the button's bottom edge by 40
 * and shows the texts; turning off stops the animation, resets scale and edge, and hides the
 * texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LobbyToggle : MonoBehaviour
{
    [SerializeField]
    private Toggle _toggleButton;

    [SerializeField]
    private Text[] _texts;

    [SerializeField]
    private Image _disableImg;

    public Image _normalImg;

    private bool _isOn;

    public bool isOn
    {
        get
        {
            return _toggleButton.isOn;
        }
        set
        {
            _toggleButton.isOn = value;
        }
    }

    public bool interactable
    {
        get
        {
            return _toggleButton.interactable;
        }
        set
        {
            if(value)
            {
                _disableImg.gameObject.SetActive(false);
            }
            else
            {
                _disableImg.gameObject.SetActive(true);
            }
            _toggleButton.interactable = value;
        }
    }

    private static Color _activeColor = new Color(1f, 0.84313726f, 0.34117648f);

    void Start()
    {
        _toggleButton.onValueChanged.AddListener(OnToggle);
        // Going through the property also hides the disabled overlay at start.
        interactable = true;
    }

    void OnDisable()
    {
        // Stops the loop so no tween keeps running on a hidden image.
        iTween.Stop(_normalImg.gameObject);
    }

    /// <summary>
    /// Virtual so subclasses can extend what happens on a change.
    /// </summary>
    public virtual void OnToggle(bool isOn)
    {
        if(isOn)
        {
            // Starts the loop only when no tween is running on the image, so repeated "on" events
            // do not stack loops.
            if(iTween.Count(_normalImg.gameObject) == 0)
            {
                iTween.Stop(_normalImg.gameObject);
                _normalImg.transform.localScale = Vector3.one;
                _normalImg.gameObject.ScaleLoop(1);
            }
            // Sets the bottom offset to 40; the off branch sets it back to 0.
            _toggleButton.rectTransform().offsetMin = new Vector2(_toggleButton.rectTransform().offsetMin.x, 40);
            for(int i = 0; i < _texts.Length; i++)
            {
                _texts[i].gameObject.SetActive(true);
            }
        }
        else
        {
            iTween.Stop(_normalImg.gameObject);
            _normalImg.transform.localScale = Vector3.one;
            _toggleButton.rectTransform().offsetMin = new Vector2(_toggleButton.rectTransform().offsetMin.x, 0);
            for (int i = 0; i < _texts.Length; i++)
            {
                _texts[i].gameObject.SetActive(false);
            }
        }
    }
}
