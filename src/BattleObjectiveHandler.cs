/*
 * Holds the list of selectable match stages and the static selection index. It keeps the title,
 * description and image in sync with the selected stage. When the current user owns the party, a
 * selection change writes the match type into the party and fully syncs it through FirebaseGW.
 * SetRelevantData fills the "playing now" counter from per-match-type counts, with stage 1 treated
 * as the clan mode that needs clan membership. The object survives scene loads and is reached
 * through a lazily found singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleObjectiveHandler : MonoBehaviour
{
    [SerializeField]
    public Text titleText;
    [SerializeField]
    public Text descriptionText;
    [SerializeField]
    public Image stageImage;
    [SerializeField]
    private Text playingCountText;

    [SerializeField]
    private Button btnInvite;
    [SerializeField]
    private Button btnJoin;
    [SerializeField]
    private Button btnFight;
    

    /// <summary>
    /// Cached by Instance on first use. The static activeStageId setter depends on it.
    /// </summary>
    private static BattleObjectiveHandler instance;

    private int _playingCount = 0;

    [SerializeField]
    public List<BattleStage> _stages = new List<BattleStage>();

    /// <summary>
    /// Starts at -1 and becomes 0 in Start. Until then activeStage and GetCurrentStage would index
    /// with -1.
    /// </summary>
    static int _activeId = -1;
    public static int activeStageId
    {
        get
        {
            return _activeId;
        }
        set
        {
            // Values outside the stage list are ignored: the index, the UI and the party are left
            // unchanged.
            if (value >= 0 && value < Instance._stages.Count)
            {
                Instance.titleText.text = Instance._stages[value].title;
                Instance.descriptionText.text = Instance._stages[value].description;
                Instance.stageImage.sprite = Instance._stages[value].sprite;
                _activeId = value;

                // Player stats are reloaded on every valid selection, including the initial one
                // from Start.
                EraDB.GameDatabase.ReloadPlayerStats();
                // Only the party owner writes the new match type into the party and pushes the
                // whole party, so the other members take the owner's choice.
                if (PartyManager.currentParty != null && PartyManager.currentParty.ownerId == EraDB.GameDatabase.CurrentUserID)
                {
                    PartyManager.currentParty.matchType = value;
                    FirebaseGW.FullSync(PartyManager.currentParty);
                }
            }
        }
    }

    public BattleStage activeStage
    {
        get
        {
            return _stages[activeStageId];
        }
    }

    public int playingCount
    {
        get
        {
            return _playingCount;
        }

        // Writing through this setter also redraws the generic counter text. SetRelevantData
        // writes the field directly so it can show other text.
        private set
        {
            _playingCount = value;
            playingCountText.text = _playingCount.ToString() + " playing now!";
        }
    }

    /// <summary>
    /// playersPerMatchType is indexed by the active stage id, so it needs at least as many entries
    /// as there are stages. Both buttons are enabled first and only disabled in the no-clan case.
    /// </summary>
    public void SetRelevantData(int playersInClanPlaying, int[] playersPerMatchType)
    {
        btnFight.interactable = true;
        btnInvite.interactable = true;
        // Stage 1 shows the global count plus the number of clan members playing. Without a clan,
        // both buttons are disabled.
        if (activeStageId == 1)
        {
            _playingCount = playersPerMatchType[1];
            if (ClanManager.Instance.playerClan == null)
            {
                playingCountText.text = "You are not in a clan!";
                btnFight.interactable = false;
                btnInvite.interactable = false;
            }
            else
            {
                playingCountText.text = _playingCount.ToString() + " (" + playersInClanPlaying + " " + ClanManager.Instance.playerClan.description.name + ")!";
            }
        }
        else
        {
            _playingCount = playersPerMatchType[activeStageId];
            playingCountText.text = _playingCount.ToString() + " playing now!";
        }
    }

    public BattleStage GetCurrentStage()
    {
        return _stages[_activeId];
    }

    void Start()
    {
        // Going through the setter fills the UI for stage 0 and may sync the party if the user
        // already owns one.
        activeStageId = 0;
        playingCount = 0;
        // Kept alive across scenes and registered with the lobby controller's list of persistent
        // objects.
        DontDestroyOnLoad(this);
        UILobbyController.Instance.dontDestroyObjects.Add(gameObject);
        EraDB.GameDatabase.ReloadPlayerStats();
    }

    public static BattleObjectiveHandler Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<BattleObjectiveHandler>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Only the party owner can step forward. Everyone else gets a red notification, and the index
    /// stays on the last stage at the top end.
    /// </summary>
    public void Next()
    {
        if (PartyManager.currentParty != null && PartyManager.currentParty.ownerId == EraDB.GameDatabase.CurrentUserID)
        {
            if (activeStageId < _stages.Count - 1)
            {
                activeStageId++; //done in CURRENT stage set
            }
        }
        else
        {
            string notification = "Only the party owner can switch match types.";
            UINotification.Add(notification, Color.red);
        }
    }

    /// <summary>
    /// Steps back one stage unless already at 0. The owner check for the party write still happens
    /// inside the setter.
    /// </summary>
    public void Prev()
    {
        if (activeStageId > 0)
            activeStageId--; //done in CURRENT stage set
    }
}
