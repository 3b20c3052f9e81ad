/*
 * Shows one reward chest panel that switches between three screens, chosen from state read off
 * RewardManager. The first instance registers as the singleton and listens for manager reloads for
 * its whole lifetime, while update, counter and completion events are only subscribed while it is
 * enabled. CheckRewardStatus picks the screen and fills its texts, after which update events only
 * refresh the countdown text of whichever screen is showing. OnButton swaps the available chest
 * image for the open one and sets isOpeningChest, which enable or disable can reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class Reward : MonoBehaviour {

    private static Reward _instance = null; //! static singleton

    private RewardStatus _status;
    public RewardStatus status {
        get { return _status; }
        // Hides every screen and then shows the one at the enum's integer value, so each
        // RewardStatus value must be a valid index into _modeScreens or the setter throws.
        set {
            _status = value;
            for (int i = 0; i < _modeScreens.Length; ++i)
                _modeScreens[i].gameObject.SetActive(false);
            _modeScreens[(int)_status].gameObject.SetActive(true);
        }
    }
    [SerializeField]
    private Transform[] _modeScreens = new Transform[3];

    [SerializeField]
    private Text _lockedStatDescriptionText; //! locked description to show what player have to achieve

    [SerializeField]
    private Text _lockedTimeText; //! remaining time showing remaining time to next reward available
    [SerializeField]
    private Text _lockedDescriptionText; //! locked description to show what player have to achieve
    [SerializeField]
    private Text _unavailableTimeText; //! remaining time showing remaining time to next reward available
    [SerializeField]
    private ParticleSystem _unlockedParticle; //! particle system activate when reward is finished
    [SerializeField]
    private ParticleSystem _openChestParticle; //! particle system played when the chest opens

    [SerializeField]
    private Image _availableChest; //! available chest image
    [SerializeField]
    private Image _openChest; //! open chest image
    public bool isOpeningChest;
    //!========================================================================
    //! instance
    //!========================================================================

    /// <summary> unity method: accesses internally as the main singleton </summary>
    private void Awake() {
        // The first instance hides both particle objects and subscribes to reloads; a later
        // duplicate destroys its own GameObject instead.
        if (_instance == null) {
            _instance = this;

            SetActiveUnlockedParticle(false);
            SetActiveOpenChestParticle(false);

            RewardManager.OnRewardManagerReload += OnRewardManagerReload;
        } else if (_instance != this) {
            Destroy(gameObject);
            return;
        }
    }

    //! unity method: remove this from the singleton
    private void OnDestroy() {
        // Only the registered instance clears the singleton and unsubscribes, so destroying a
        // duplicate leaves the live one untouched.
        if (_instance == this) {
            _instance = null;

            RewardManager.OnRewardManagerReload -= OnRewardManagerReload;
        }
    }

    //! unity method: extra callback specifically when this Reward has enabled
    private void OnEnable() {
        RewardManager.OnRewardManagerUpdate += OnRewardManagerUpdate;
        RewardManager.OnCompleteChallenge += OnCompleteChallenge;
        RewardManager.OnAddChallengeCounter += OnAddChallengeCounter;

        // Resumes the unlocked particle if its object was left active from before the disable.
        if (_unlockedParticle.gameObject.activeSelf)
            _unlockedParticle.Play(true);

        // Before the manager is initialized the screen is left as is, and the reload event later
        // runs CheckRewardStatus.
        if (RewardManager.Instance.isInit) {
            CheckRewardStatus();
            isOpeningChest = false;
        }
    }

    //! unity method: extra callback specifically when this Reward has disabled
    private void OnDisable() {
        RewardManager.OnRewardManagerUpdate -= OnRewardManagerUpdate;
        RewardManager.OnCompleteChallenge -= OnCompleteChallenge;
        RewardManager.OnAddChallengeCounter -= OnAddChallengeCounter;

        // Particles are cleared and the opening flag reset only when the unlocked particle object
        // is active.
        if (_unlockedParticle.gameObject.activeSelf) {
            _unlockedParticle.Clear(true);
            _unlockedParticle.Stop(true);

            isOpeningChest = false;

            _openChestParticle.Clear(true);
            _openChestParticle.Stop(true);
        }
    }

    public static bool Exists() { return _instance != null; }
    public static Reward Instance { get { return _instance; } }
    //!========================================================================

    public void CheckRewardStatus() {
        // Available chests take precedence over a daily challenge, which in turn takes precedence
        // over the countdown to the next one.
        if (RewardManager.Instance.availableChests > 0) {
            status = RewardStatus.UNLOCKED;
            _availableChest.gameObject.SetActive(true);
            _openChest.gameObject.SetActive(false);
            _openChest.GetComponent<Animator>().SetBool("play", false);
        } else if (RewardManager.Instance.hasDailyChallenge) {
            status = RewardStatus.LOCKED;
            _lockedStatDescriptionText.text = RewardManager.Instance.GetStatDescription();
            _lockedDescriptionText.text = RewardManager.Instance.description;
            _lockedTimeText.text = "Time left: " + CreateTimeStrFromSecs(RewardManager.Instance.currentSecondsLeft);

            // The locked texts are filled first, then a challenge already completed switches the
            // screen to UNLOCKED.
            if (RewardManager.Instance.IsChallengeCompleted()) {
                status = RewardStatus.UNLOCKED;
            }
        } else {
            status = RewardStatus.UNAVAILABLE;
            _unavailableTimeText.text = "in " + CreateTimeStrFromSecs(RewardManager.Instance.currentSecondsUntilNext);
        }
    }

    public void SetActiveUnlockedParticle(bool active) {
        _unlockedParticle.gameObject.SetActive(active);
    }

    /// <summary>
    /// Repeated presses while the chest is opening do nothing.
    /// </summary>
    public void OnButton() {        
        if (!isOpeningChest) {
            _availableChest.gameObject.SetActive(false);
            _openChest.gameObject.SetActive(true);
            SetActiveUnlockedParticle(false);
            isOpeningChest = true;
        }
    }

    public void SetActiveOpenChestParticle(bool active) {
        _openChestParticle.gameObject.SetActive(active);
    }

    public void PlayOpenChestParticle() {
        _openChestParticle.gameObject.SetActive(true);
        _openChestParticle.Play(true);
    }

    /// <summary>
    /// Hides the object before clearing and stopping, so the effect vanishes at once rather than
    /// fading out.
    /// </summary>
    public void StopOpenChestParticle() {
        _openChestParticle.gameObject.SetActive(false);
        _openChestParticle.Clear(true);
        _openChestParticle.Stop(true);
    }

    /// <summary>
    /// Formats seconds as hh:mm:ss, e.g. 3725.5 gives 1 hour, remainder 125.5, 2 minutes, 5
    /// seconds, so "01:02:05"; D2 is a minimum width, so 100 or more hours prints three digits.
    /// </summary>
    public string CreateTimeStrFromSecs(double seconds) {
        int hrs = Mathf.FloorToInt((float)(seconds / (60 * 60)));
        float hrsRemainder = (float)(seconds % (60 * 60));

        int mins = Mathf.FloorToInt(hrsRemainder / 60);
        int secs = Mathf.FloorToInt(hrsRemainder % 60);

        return hrs.ToString("D2") + ":" + mins.ToString("D2") + ":" + secs.ToString("D2");
    }

    private void OnRewardManagerReload() {
        CheckRewardStatus();
    }

    /// <summary>
    /// The seconds go to whichever countdown matches the current screen; while UNLOCKED the value
    /// is ignored.
    /// </summary>
    private void OnRewardManagerUpdate(bool hasChallenge, double currentSecs) {
        if (status == RewardStatus.LOCKED) {
            _lockedTimeText.text = "Time left: " + CreateTimeStrFromSecs(currentSecs);
        } else if (status == RewardStatus.UNAVAILABLE) {
            _unavailableTimeText.text = "in " + CreateTimeStrFromSecs(currentSecs);
        }
    }

    /// <summary>
    /// Refreshes the progress text and unlocks once the manager's counter reaches its maximum.
    /// </summary>
    private void OnAddChallengeCounter(int amount) {
        _lockedStatDescriptionText.text = RewardManager.Instance.GetStatDescription();
        if (RewardManager.Instance.currentChallengeCounter >= RewardManager.Instance.currentChallengeMaxCount) {
            status = RewardStatus.UNLOCKED;
        }
    }

    private void OnCompleteChallenge() {
    }
}
