/*
 * Slows a character's movement animation. It does not start if the target is already slowed, or is
 * rooted while the effect is not stackable. Otherwise it marks the target slowed, eases
 * MoveSpeedMod to speed over switchSpeed seconds, holds for duration, then restores the value it
 * found.
 */
using UnityEngine;
using System.Collections;

public class SlowSpeed : StatusEffect
{
	private int heroIconIndex;

	public float speed;
	public float switchSpeed = 1f;

    public SlowSpeed(float speedMod, float time, float easeTime)
	{
		isStackable = false;
		speed = speedMod;
		duration = time;
		switchSpeed = easeTime;
	}

	public override IEnumerator Effect(Character target, Hero caster)
	{
		if (target.statusEffects[(int)ExtensionMethods.StatusEffectNames.Slowed] 
			|| (target.statusEffects[(int)ExtensionMethods.StatusEffectNames.Rooted] && !isStackable))
			yield break;
		
		target.statusEffects[(int)ExtensionMethods.StatusEffectNames.Slowed] = true;

		heroIconIndex = target.uiStatusBar.AddEffectIcon();
		target.uiStatusBar.icons[heroIconIndex].GetComponent<UnityEngine.UI.Image>().sprite
			= UnityEngine.Resources.Load<UnityEngine.Sprite>("Sprites/StatusEffects/SlowSpeed");

        // The value captured here is what gets restored at the end, not a fixed default.
        var curSpeed = target.characterAnimator.GetFloat("MoveSpeedMod");
		var timer = 0f;
        while (timer < 1)
        {
            // With easeTime 0.5, the lerp fraction reaches 1 after about half a second.
            timer += Time.deltaTime / switchSpeed;
            target.characterAnimator.SetFloat("MoveSpeedMod", Mathf.Lerp(curSpeed, speed, timer));
            yield return new WaitForEndOfFrame();
        }

        timer = 0f;
        // Clearing the Slowed flag elsewhere ends the slow early.
        while(timer < duration && target.statusEffects[(int)ExtensionMethods.StatusEffectNames.Slowed])
		{
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		target.uiStatusBar.RemoveEffectIcon(heroIconIndex);
		target.characterAnimator.SetFloat("MoveSpeedMod", curSpeed);
		target.statusEffects[(int)ExtensionMethods.StatusEffectNames.Slowed] = false;
	}
}
