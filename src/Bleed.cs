/*
 * Deals damage over time. Effect shows a bleed icon on the target's status bar, then requests a
 * hit repeatCount times, waiting duration seconds after each one, and removes the icon after the
 * last wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bleed : StatusEffect
{
	private int heroIconIndex;

	public int damage;
	public int repeatCount;

	public Bleed(int amount, float time, int count)
	{
		damage = amount;
		duration = time;
		repeatCount = count;
	}

	public override IEnumerator Effect(Character target, Hero caster)
	{
		heroIconIndex = target.uiStatusBar.AddEffectIcon();
		target.uiStatusBar.icons[heroIconIndex].GetComponent<UnityEngine.UI.Image>().sprite
			= Resources.Load<Sprite>("Sprites/StatusEffects/Bleed");
		
		int count = 0;
		while (count < repeatCount)
		{
			// Only the client that owns the target sends the hit, so other clients do not repeat
			// it.
			if (target.photonView.isMine)
			    target.RequestHit(damage, PhotonNetwork.time, caster.photonView.ownerId);

			++count;
			yield return new WaitForSeconds(duration);		
		}

		target.uiStatusBar.RemoveEffectIcon(heroIconIndex);
	} 
}
