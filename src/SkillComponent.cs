using System.Collections;
using UnityEngine;

//Clase base para componentes de habilidad. Cada habilidad del juego
//será un componente que puede ser instanciado en tiempo de ejecución.
//Instanciar componentes generará una carga en tiempo de ejecución, así que
//se recomienda tratar de cachear las habilidades instanciadas.
public abstract class SkillComponent : ScriptableObject
{
    public SkillData data;
    public SoundAsset skillSfx;

    public virtual void SetData(SkillData skillData)
    {
        data = skillData;
    }

    public abstract IEnumerator Action(Hero caster, object[] castData, double timestamp);
    public virtual IEnumerator CancelSkill(Hero caster)
    {
        yield return null;
    }

    public virtual void RegisterUI(UIAbilityButton btn)
    {
        // The cooldown and icon are read when the button is registered, so later changes to the
        // data do not reach the button.
        btn.btnCooldown = data.cooldownPeriod;
        btn.icon.sprite = data.skillIcon;
        btn.RegisterButton(() =>
        {
            // No cast is sent while the local hero is already casting, so the cooldown only starts
            // on a sent cast.
            if (!Hero.LocalHero.characterAnimator.GetBool("Casting"))
            {
                // The skill id is sent to all clients so each one runs the skill.
                Hero.LocalHero.photonView.RPC("CastSkill", PhotonTargets.All, new object[] { ExtensionMethods.FormatData(data.id) });
                btn.StartCoroutine(btn.OnCooldown());
            }
        }, UIAbilityButton.ButtonEvent.Up);
    }
}
