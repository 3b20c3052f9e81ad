/*
 * Drives the pre-match panel. It shows the chosen stage's title and image and fills two four-slot
 * party lineups, one for each side. Every frame it counts down to
 * PartyManager.currentMmc.startTime using FirebaseGW server time, turning the millisecond gap into
 * whole seconds for the on-screen text. Once the start time has passed, it sets hasJoined.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleMatchStarting : MonoBehaviour
{

    /// <summary>
    /// Starting value written into countdownTime on each enable, before Update replaces it with the
    /// server-based figure.
    /// </summary>
    const float MAX_COUNTDOWN = 5f;

    private BattleStage _stage;
    [SerializeField]
    private Text _stageTitle;
    [SerializeField]
    private Image _stageImage;
    [SerializeField]
    private Transform _playerSearch;
    [SerializeField]
    private Transform _matchStarting;
    [SerializeField]
    private Text _secondText;
    [SerializeField]
    private Text _playerText;
    public PartyLineup partyLineup;
    public PartyLineup partyLineupOpponent;
    public int mode = 0;

    public BattlePanel2 parentPanel;

    /// <summary>
    /// Holds whole seconds left: 4500 ms remaining becomes 4, because the long division truncates
    /// before the value is stored.
    /// </summary>
    private float countdownTime = 0;

    private bool hasJoined = false;
    private long _startTime = 0;

    private bool _isCountdown = false;

    public bool isLeaving = false;

    /// <summary>
    /// Setting a stage also pushes its title and sprite into the UI, so the Text and Image
    /// references must be assigned first.
    /// </summary>
    public BattleStage stage
    {
        get
        {
            return _stage;
        }
        set
        {
            _stage = value;
            _stageTitle.text = _stage.title;
            _stageImage.sprite = _stage.sprite;
        }
    }

    /// <summary>
    /// Each time the panel opens it shows the match-starting view rather than the player search
    /// view and resets the countdown.
    /// </summary>
    void OnEnable()
    {
        countdownTime = MAX_COUNTDOWN;
        _playerSearch.gameObject.SetActive(false);
        _matchStarting.gameObject.SetActive(true);
    }

    /// <summary>
    /// Brings up the top panel when the object is first created, not on each enable.
    /// </summary>
    void Awake()
    {
        TopPanel.Instance.Show(true);
    }

    void Start()
    {
    }

    int updateCount = 0;

    void Update()
    {
        ++updateCount;

        long firebaseNow = FirebaseGW.GetFirebaseTime();

        // The countdown runs only while a matchmaking entry exists and its start time is still
        // ahead of server time. Both values are compared in milliseconds.
        if (PartyManager.currentMmc != null && PartyManager.currentMmc.startTime > firebaseNow)
        {

            long diff = ((PartyManager.currentMmc.startTime) - firebaseNow);

            countdownTime = diff/1000;
            // Less than one second left gives 0. On stage 1 a message is shown instead of "0!".
            if (countdownTime == 0 && BattleObjectiveHandler.activeStageId==1)
            {
                _secondText.text = "Waiting for match fill!";
            }
            else
            {
                _secondText.text = countdownTime+"!";
            }
        }
        else if (!hasJoined)
        {
            // Set once, the first frame the start time is reached or no matchmaking entry exists.
            hasJoined = true;
        }
    }

    /// <summary>
    /// Fills four slots. Slots past the end of dataList are disabled, and any entries after the
    /// fourth are ignored.
    /// </summary>
    public void SetLineup(PartyPlayer[] dataList)
    {
        for (int i = 0; i < 4; ++i)
        {
            if (i < dataList.Length)
            {
                partyLineup.SetLineupData(i, dataList[i]);
            }
            else
            {
                partyLineup.SetDisable(i);
            }
        }
    }

    /// <summary>
    /// Same four-slot rule as SetLineup, applied to the opponent lineup.
    /// </summary>
    public void SetLineupOpponent(PartyPlayer[] dataList)
    {
        for (int i = 0; i < 4; ++i)
        {
            if (i < dataList.Length)
            {
                partyLineupOpponent.SetLineupData(i, dataList[i]);
            }
            else
            {
                partyLineupOpponent.SetDisable(i);
            }
        }
    }
}
