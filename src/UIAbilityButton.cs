/*
 * An ability button that registers itself with UIManager on Awake and calls handlers bound through
 * RegisterButton on pointer down and up, ignoring both during a cooldown. OnCooldown is a
 * coroutine that disables the Button, drains cooldownMeter over btnCooldown seconds and then
 * enables it again. In joystick mode, dragging moves the button around its start position and
 * publishes a dead-zone-adjusted direction in the static joystickAxis, which all instances share.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class UIAbilityButton : MonoBehaviour, IDragHandler
{
    public enum ButtonEvent
    {
        Down,
        Up,
    }
    public delegate void btnAction();
    public int btnSkillID;

    public Vector2 startPos = Vector2.zero;
    public float deadZone = 0.1f;
    public float noTargetZone = 0;
    /// <summary>
    /// Start turns this into pixels: 0.05 on a 1920×1080 screen, whose diagonal is about 2203,
    /// gives about 110.
    /// </summary>
    public float joystickRadius = 0.05f; //fraction of screen diagonal
    public bool joystickMode = false;

    public static Vector2 joystickAxis = Vector2.zero;

    private btnAction OnDown;
    private btnAction onUp;
    public UIManager.ActionInput Action;

    private Button _uiButton;
    [SerializeField] private Image cooldownMeter;
    public Image icon;
    public float btnCooldown;
    float cTimer;
    bool _onCD;
    public bool activated;

    public Button uiButton
    {
        get
        {
            if (_uiButton)
            {
                return _uiButton;
            }
            _uiButton = GetComponent<Button>();
            return _uiButton;
        }
    }

    public bool onCooldown
    {
        get { return _onCD; }
        set
        {
            uiButton.interactable = !value;
            _onCD = value;
        }
    }

    void Awake()
    {
        UIManager.Instance.RegisterButton(this);
    }
    void Start()
    {
        startPos = transform.position;

        // Runs once, so the radius is not recomputed if the screen size changes later.
        joystickRadius *= new Vector2(Screen.width, Screen.height).magnitude;
    }
    public void OnPointerDown()
    {
        if (OnDown != null && !onCooldown)
        {
            OnDown();
        }
    }
    public void OnPointerUp()
    {
        if (onUp != null && !onCooldown)
        {
            // The axis is reset only when an up handler exists and no cooldown is running.
            joystickAxis = Vector2.zero;
            onUp();
        }
    }
    public void RegisterButton(btnAction action, ButtonEvent evt)
    {
        switch (evt)
        {
            case ButtonEvent.Down:
                OnDown = action;
                break;
            case ButtonEvent.Up:
                onUp = action;
                break;
            default:
                break;
        }
    }
    public void ClearButton()
    {
        OnDown = null;
        onUp = null;
    }
    public IEnumerator OnCooldown()
    {
        // A second call during a running cooldown ends at once without restarting it.
        if (!onCooldown)
        {
            onCooldown = true;
			
            cTimer = 0;
			while (cTimer < 1f)
			{
				// Adds the fraction of btnCooldown that passed this frame; with btnCooldown 2 and
				// 0.02 s frames each step adds 0.01, so the meter empties over about 100 frames.
				cTimer += Time.smoothDeltaTime / btnCooldown;
				cooldownMeter.fillAmount = 1 - cTimer;
				yield return null;
			}
			
            onCooldown = false;
            activated = false;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (!joystickMode)
            return;

        Vector2 p = eventData.position - startPos;

        // With a radius of 110 and a deadZone of 0.1, a 55 px drag becomes 0.5 and then
        // (0.5−0.1)/0.9 ≈ 0.44; a 220 px drag is clamped to 1 and stays 1.
        p = Vector2.ClampMagnitude(p, joystickRadius);
        p /= joystickRadius;

        if (p.magnitude < deadZone)
            p = Vector2.zero;
        else
            p = p.normalized * (p.magnitude - deadZone) / (1 - deadZone);

        joystickAxis = p;
        // The knob is placed from the adjusted axis, not the raw finger position, so it rests at
        // the centre inside the dead zone.
        transform.position = startPos + joystickAxis * joystickRadius;
    }

}
