/*
 * Ranged hero whose attack fires the right-hand weapon's projectile after attackTime, casting the
 * weapon to RangedWeapon in Start and again lazily if the delayed callback finds it unset.
 */
using UnityEngine;

public abstract class RangedHero : Hero {

	public float attackRange = 8.0f;

	protected RangedWeapon rw;

	// Use this for initialization
	void Start () {
		rw = (RangedWeapon)RhandWeapon;
	}

	[PunRPC] protected override void Attack(PhotonMessageInfo info){
		characterAnimator.SetTriggerCompensated("Attack", info.timestamp, 0.25f);
	}

	public override void StartAttack(float attackTime){
		StartCoroutine(ExtensionMethods.DoAfterSeconds(attackTime, () => {
			if(rw == null){
				rw = (RangedWeapon)RhandWeapon;
			}
			
			rw.ShootProjectile();
		}));
	}

	public override void EndAttack(){
		TargetedHero = null;
	}
}
