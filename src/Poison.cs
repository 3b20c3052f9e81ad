/*
 * Applies poison as damage over time. Duration is the gap between hits, not the total, so amount
 * 5, time 1 and count 3 hit at 0, 1 and 2 seconds and clear the icon at 3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Poison : StatusEffect 
{
	private int heroIconIndex;

	public int damage;
	public int repeatCount;

	public Poison(int amount, float time, int count)
	{
		damage = amount;
		duration = time;
		repeatCount = count;
	}

	public override IEnumerator Effect(Character target, Hero caster)
	{
		heroIconIndex = target.uiStatusBar.AddEffectIcon();
		target.uiStatusBar.icons[heroIconIndex].GetComponent<UnityEngine.UI.Image>().sprite
			= Resources.Load<Sprite>("Sprites/StatusEffects/Poison");
		
		int count = 0;

		while (count < repeatCount)
		{
			// The hit is requested only where the target is locally owned, which keeps it to one
			// request per tick.
			if (target.photonView.isMine) 
			   target.RequestHit(damage, PhotonNetwork.time, caster.photonView.ownerId);

			++count;
			yield return new WaitForSeconds(duration);		
		}

		target.uiStatusBar.RemoveEffectIcon(heroIconIndex);
	}

}
