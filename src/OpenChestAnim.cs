/*
 * Plays the chest-opening animation and shows the reward dialog once both the animation and the
 * server's unlock reply are done. Enabling the object starts the animation and sends the unlock
 * request. The reply arrives through OnUnlockChest, which fills the dialog and sets
 * _isOpeningUnlock. When the animation finishes, the code waits two seconds and then checks every
 * frame until that flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpenChestAnim : MonoBehaviour 
{
	[SerializeField]
	private RewardUnlockDialog _unlockDialog;

	private Animator _animator;
	private bool _isOpeningUnlock = false;

	private void Awake()
	{
		RewardManager.OnUnlockChest += OnUnlockChest;
	
		_animator = GetComponent<Animator>();
	}

	private void OnDestroy()
	{
		RewardManager.OnUnlockChest -= OnUnlockChest;
	}

	private void OnEnable()
	{
		_animator.SetBool("play", true);
		_isOpeningUnlock = false;
		RewardManager.Instance.UnlockChest();
	}

	private void OnDisable()
	{
		_animator.SetBool("play", false);
	}

	public void OnOpenChestAnimeFinish()
	{
		Reward.Instance.PlayOpenChestParticle();

		StartCoroutine(CoRtnShowUnlockDialog(true));
	}

	public void OnUnlockChest(int expGiven, int coinsGiven, int rubiesGiven)
	{
		_unlockDialog.SetData(expGiven, coinsGiven, rubiesGiven);

		_isOpeningUnlock = true;
	}

	private IEnumerator CoRtnShowUnlockDialog(bool isStart)
	{
		if(isStart)
		{
			yield return new WaitForSeconds(2);
			StartCoroutine(CoRtnShowUnlockDialog(false));
		}
		else
		{
			yield return null;
			if(!_isOpeningUnlock)
			{
				// Each recheck starts a fresh coroutine one frame later rather than looping.
				// Deactivating the object stops these coroutines.
				StartCoroutine(CoRtnShowUnlockDialog(false));
			}
			else
			{
				_unlockDialog.Show(true);
				_isOpeningUnlock = false;
				_animator.SetBool("play", false);
				Reward.Instance.isOpeningChest = false;
			}
		}
	}
}
