using PunTeams;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIHealthbar : MonoBehaviour
{
	[SerializeField] private Image Healthbar;
	[SerializeField] private Image HealthbarTrail;

	public void SetHealthNow(int curHP, int maxHP)
	{
		// Sets both bars at once with no trailing animation; a zero maxHP yields NaN or infinite
		// fill.
		var fillAmount = (float)curHP / (float)maxHP;
		Healthbar.fillAmount = fillAmount;
		HealthbarTrail.fillAmount = fillAmount;
	}

	public void SetHealth(int curHP, int maxHP)
	{
		var fillAmount = (float)curHP / (float)maxHP;
        if (Healthbar)
        {
			Healthbar.fillAmount = fillAmount;
        }
		// Coroutines cannot start on an inactive object, so the trail update is skipped then.
		if(isActiveAndEnabled)
			StartCoroutine(UpdateHealthTrail());
	}
	
	IEnumerator UpdateHealthTrail()
	{
		// Each SetHealth starts another coroutine, and earlier ones keep running alongside it.
		while(Mathf.Abs(HealthbarTrail.fillAmount - Healthbar.fillAmount) > 0.001f)
		{
			// The lerp closes a fraction of the gap each frame; float rounding would stop it short
			// of the target, so the last thousandth is closed at once.
			HealthbarTrail.fillAmount = Mathf.Lerp(HealthbarTrail.fillAmount, Healthbar.fillAmount,
			                                       1f * Time.deltaTime);
			yield return null;
		}
		HealthbarTrail.fillAmount = Healthbar.fillAmount;
	}
	
	public void SetColor(Color c)
	{
		Healthbar.color = c;
		HealthbarTrail.color = c;
	}
	
	public void SetSprites(Team team)
	{
		// Team values start at 1, so the sprite index is team minus one.
		Healthbar.sprite = UIManager.Instance.TeamHeroHealthSrpites[(byte)team-1];
		HealthbarTrail.sprite = UIManager.Instance.TeamHeroHealthSrpites[(byte)team-1];
	}


}
