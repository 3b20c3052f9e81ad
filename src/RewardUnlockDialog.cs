/*
 * Shows the experience, coins and rubies from an opened chest and applies them when the player
 * claims. SetData stores the amounts and hides each reward row whose amount is zero or less, so
 * only real gains are displayed. OnClaim adds the stored amounts to the hero's experience and the
 * currency totals, hides the dialog, opens the level-up dialog and has the reward manager fetch
 * the challenge state again.
 */
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon.LoadBalancing;

public class RewardUnlockDialog : MonoBehaviour 
{
	[SerializeField]
	private Image _chestUnlockedImg;
	[SerializeField]
	private Image _chestsImg;

	[SerializeField]
	private Transform _xpReward;
	[SerializeField]
	private Text _xpRewardText;

	[SerializeField]
	private Transform _coinsReward;
	[SerializeField]
	private Text _coinsRewardText;

	[SerializeField]
	private Transform _rubiesReward;
	[SerializeField]
	private Text _rubiesRewardText;

	[SerializeField]
	private BattleLevelUpDialog _levelUpDialog;

	private int _xpPlus = 0;
	private int _coinsPlus = 0;
	private int _rubiesPlus = 0;

	private Animator _animator;

	private void Start()
	{
		_animator = GetComponent<Animator>();
		_animator.SetBool("show", false);
	}

	private void Update()
	{
	}

	public void SetData(int xpGiven, int coinsGiven, int rubiesGiven)
	{
		_xpPlus = xpGiven;
		_coinsPlus = coinsGiven;
		_rubiesPlus = rubiesGiven;

		if(xpGiven <= 0)
		{
			_xpReward.gameObject.SetActive(false);
		}
		else
		{
			_xpReward.gameObject.SetActive(true);
			_xpRewardText.text = xpGiven.ToString();
		}

		if(coinsGiven <= 0)
		{
			_coinsReward.gameObject.SetActive(false);
		}
		else
		{
			_coinsReward.gameObject.SetActive(true);
			_coinsRewardText.text = coinsGiven.ToString();
		}

		if(rubiesGiven <= 0)
		{
			_rubiesReward.gameObject.SetActive(false);
		}
		else
		{
			_rubiesReward.gameObject.SetActive(true);
			_rubiesRewardText.text = rubiesGiven.ToString();
		}
	}

	public void Show(bool isShow)
	{
		gameObject.SetActive(isShow);
	}

	private void HideImpl()
	{
		gameObject.SetActive(false);
	}

	public void OnClaim()
	{
		UpdateData();
		gameObject.SetActive(false);

		Show(false);
		_levelUpDialog.Show();

		RewardManager.Instance.Reload();
	}

	private void UpdateData()
	{
		// Experience is clamped between 0 and HeroData.expForLevel(100), so any reward beyond that
		// limit is lost. Example: with a limit of 5000, current 4900 and reward 300, the result is
		// 5000.
		HeroData.Instance.experience = Mathf.Clamp(HeroData.Instance.experience + _xpPlus, 0, HeroData.expForLevel(100));
		CurrencyManager.Gold += _coinsPlus;
		CurrencyManager.Ruby += _rubiesPlus;
	}
}
