/*
 * Holds the match HUD references and maps ability buttons to actions and skills. Buttons register
 * themselves. RegisterHero gives each of the hero's skills the button for its slot, records the
 * skill id on that button and lets the skill's component bind to it. The remaining methods write
 * ping text and switch the disconnect screen on and off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// The order matters, because RegisterHero reaches skill buttons by adding the skill index to
    /// Skill1.
    /// </summary>
    public enum ActionInput { Attack, Skill1, Skill2, Skill3 }

    private static UIManager instance;
    public static UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIManager>();
            }
            return instance;
        }
    }

    public UIMinimap Minimap;
    public UIScoreboard MatchScoreboard;
    public UIMatchRecapLoader MatchRecapLoader;
    public ETCJoystick MoveJoystick;

    public Text RedCapturesText;
    public Text BlueCapturesText;
    public Text KillsScore;
    public Text DeathsScore;
    public Text PlayerScore;

    // Indexed by team - 1: red, blue.
    public Sprite[] TeamHeroBGSrpites = new Sprite[2];
    public Sprite[] TeamIconSprites = new Sprite[2];
    public Sprite[] TeamHeroHealthSrpites = new Sprite[2];

    [SerializeField] private Text pingText;
    [SerializeField] private Text averagePingText;
    [SerializeField] private InGameDisconnectScreen disconnectScreen;

    private List<UIAbilityButton> buttons = new List<UIAbilityButton>();

    public void RegisterButton(UIAbilityButton button)
    {
        // Registering the same button again is ignored.
        if (!buttons.Contains(button))
        {
            buttons.Add(button);
        }
    }

    public UIAbilityButton GetButton(ActionInput action)
    {
        // The first registered button for the action wins. Destroyed buttons fail Unity's null
        // test and are skipped.
        return buttons.Find(b => b != null && b.Action == action);
    }

    public UIAbilityButton GetSkillButton(int skillId)
    {
        return buttons.Find(b => b != null && b.Action != ActionInput.Attack && b.btnSkillID == skillId);
    }

    // The hero's skills go to the skill buttons in order: skill i to Skill1 + i.
    public void RegisterHero(Hero hero)
    {
        for (int i = 0; i < hero.HeroSkills.Length; i++)
        {
            UIAbilityButton button = GetButton(ActionInput.Skill1 + i);
            // Missing skills and slots without a button are skipped. From the fourth skill on,
            // Skill1 + i is past Skill3, so no button matches.
            if (hero.HeroSkills[i] == null || button == null)
            {
                continue;
            }
            button.btnSkillID = hero.HeroSkills[i].skillData.id;
            hero.HeroSkills[i].skillComponent.RegisterUI(button);
        }
        Debug.Log("HUD registered hero " + hero.name);
    }

    public void SetPing(string ping)
    {
        pingText.text = ping + " ms";
    }

    public void SetAveragePing(string ping)
    {
        averagePingText.text = ping + " ms";
    }

    public void ActivateDisconnectScreen()
    {
        disconnectScreen.On("Connection lost. Reconnecting...");
    }

    public void DisableDisconnectScreen()
    {
        disconnectScreen.Off();
    }
}
