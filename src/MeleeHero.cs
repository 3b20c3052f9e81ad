/*
 * Melee hero attacks that hit everything HitCharacters finds within attackRadius when an attack
 * starts. The owner requests the hits at once, stamped attackTime ahead of the network clock,
 * while each client applies the weapon's OnHit after attackTime; each swing plays a random sound
 * that never repeats the previous one.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MeleeHero : Hero {

	public float attackRadius = 2.0f;

	private int lastAttackSound = 2;

	[PunRPC] protected override void Attack(PhotonMessageInfo info){
		characterAnimator.SetTriggerCompensated("Attack", info.timestamp, 0.25f);
	}

	public override void StartAttack(float attackTime){
		List<Character> hitChars;
		PlayRandomAttackSound();

		if(HitCharacters(transform.position, attackRadius, PlayerTeam(), out hitChars, 0.6f)){
			if(photonView.isMine){
				// AI characters send key -1; player heroes send their owner's ID with the hits.
				int key = -1;
				if(!IsCharacterAI()){
					key = photonView.owner.ID;
				}
				hitChars.RequestHitsRPC((int)RhandWeapon.item.gameData.attackDamageBasePlusItem, attackTime + PhotonNetwork.time, key);
			}
			
			StartCoroutine(ExtensionMethods.DoAfterSeconds(attackTime, () => {
				RhandWeapon.OnHit(hitChars);
			}));
		}
	}

	public override void EndAttack(){
		TargetedHero = null;
	}

	private void PlayRandomAttackSound(){
		// Removing the last sound leaves two choices; since lastAttackSound starts at 2, the first
		// swing picks roll 0 or 1, and a roll of 1 is never followed by another 1.
		List<int> rolls = new List<int>(){0,1,2};
		rolls.Remove(lastAttackSound);

		int roll = rolls[ Random.Range(0, rolls.Count) ];
		if(roll == 0){
			PlayAttackSound1();
		}else if(roll == 1){
			PlayAttackSound2();
		}else if(roll == 2){
			PlayAttackSound3();
		}

		lastAttackSound = roll;
	}

	private void PlayAttackSound1(){
		SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorAttack1, transform.position, transform, false);
	}

	private void PlayAttackSound2(){
		SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorAttack2, transform.position, transform, false);
	}

	private void PlayAttackSound3(){
		SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorAttack3, transform.position, transform, false);
	}

	private void PlayAttackHitSound1(){
		SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorAttackHit1, transform.position, transform, false);
	}

	private void PlayAttackHitSound2(){
		SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorAttackHit2, transform.position, transform, false);
	}
}
