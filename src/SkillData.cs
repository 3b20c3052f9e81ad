/*
 * Holds a skill's serializable configuration and its buff and debuff values, filled from an
 * InventorySkillDataResponse by copying each field of the same name.
 * SkillData.FromInventorySkillData replaces its effect with a fresh SkillEffect and has it copy
 * its own fields from the same response, so one response fills both objects. skillDamage exposes
 * the first maximum damage value, which the skills read as their base damage.
 */
using UnityEngine;

//Esta clase es el efecto_.
[System.Serializable]
public class SkillEffect
{
    //EFECTOS NEGATIVOS
    public string debuffType;
    public float debuffDamagePerSecond;
    public float debuffPoison;
    public float debuffBurn;
    public float debuffTachyonStack;
    public float debuffSlowDownMultiplier;
    public float debuffRoot;
    /// <summary>
    /// Shockwave and OverheadSwing pass this value with the "Stunned" status.
    /// </summary>
    public float debuffStun;
    public float debuffKnockBack;
    public float debuffBlind;
    public float debuffSelfDamage;
    public float debuffRedirectionDamage;
    public float debuffVulnerabilityMultiplier;

    //EFECTOS POSITIVOS
    public float buffSizeMultiplier;
    public float buffEvasion;
    public float buffArmour;
    public float buffMovementMultiplier;
    public float buffDash;
    public float buffInvulnerable;
    public float buffCooldownReduction;
    public float buffPenetratingBasicAttack;
    public float buffAttackSpeedMultiplier;
    public float buffHealing;
    public float buffStrengthMultiplier;
    public float buffVision;
    public float buffAttackRangeMultiplier;

    /*En esta función tomamos los datos recibidos (desde InventorySkillDataResponse)
      y los convertimos en información dentro del ScriptObject 
     */
    public void FromInventorySkillData(InventorySkillDataResponse response)
    {
        // Each field is overwritten from the response, so no earlier value survives a refresh.
        this.debuffType = response.debuffType;
        this.debuffDamagePerSecond = response.debuffDamagePerSecond;
        this.debuffPoison = response.debuffPoison;
        this.debuffBurn = response.debuffBurn;
        this.debuffTachyonStack = response.debuffTachyonStack;
        this.debuffSlowDownMultiplier = response.debuffSlowDownMultiplier;
        this.debuffRoot = response.debuffRoot;
        this.debuffStun = response.debuffStun;
        this.debuffKnockBack = response.debuffKnockBack;
        this.debuffBlind = response.debuffBlind;
        this.debuffSelfDamage = response.debuffSelfDamage;
        this.debuffRedirectionDamage = response.debuffRedirectionDamage;
        this.debuffVulnerabilityMultiplier = response.debuffVulnerabilityMultiplier;

        this.buffSizeMultiplier = response.buffSizeMultiplier;
        this.buffEvasion = response.buffEvasion;
        this.buffArmour = response.buffArmour;
        this.buffMovementMultiplier = response.buffMovementMultiplier;
        this.buffDash = response.buffDash;
        this.buffInvulnerable = response.buffInvulnerable;
        this.buffCooldownReduction = response.buffCooldownReduction;
        this.buffPenetratingBasicAttack = response.buffPenetratingBasicAttack;
        this.buffAttackSpeedMultiplier = response.buffAttackSpeedMultiplier;
        this.buffHealing = response.buffHealing;
        this.buffStrengthMultiplier = response.buffStrengthMultiplier;
        this.buffVision = response.buffVision;
        this.buffAttackRangeMultiplier = response.buffAttackRangeMultiplier;
    }
}

//Esta clase contiene toda la información de la skill_.
[System.Serializable]
public class SkillData
{
    /*EN ESTE APARTADO COLOCAMOS TODOS LOS DATOS QUE MANEJAMOS EN EL SCRIPT OBJECT*/
    //SKILLS
    public int id;
    public int weaponBinding;
    public string classification;
    public string name;
    public string description;
    public int requiredLevel;
    public int upgradeCost;
    public int goldValue;

    //Información general del comportamiento de la skill.
    public string attackType;
    public bool canMoveDuringCharge;
    public float minChargeTime;
    public float maxChargeTime;
    public float reactivationDelay;

    public string telegraph;
    public float projectileSpeed;
    public float projectileArmour;
    public float[] minAttackDamage; //En caso que se desee colocar mas de un valor (daño*2 o +(3))
    public float[] maxAttackDamage; //En caso que se desee colocar mas de un valor (daño*2 o +(3))
    public float duration;
    /// <summary>
    /// RegisterUI uses this as the ability button's cooldown.
    /// </summary>
    public float cooldownPeriod;

    //Estado debuff y buff de las skills
    public SkillEffect effect;

    //Imagen de la skill
    public Sprite skillIcon;

    public int skillDamage
    {
        // The cast truncates toward zero, so 12.9 becomes 12, and a null or empty array throws
        // here. GreaterSwing and OverheadSwing scale the result by charge, so half charge on 12
        // gives 6.
        get { return (int)maxAttackDamage[0]; }
    }

    public void FromInventorySkillData(InventorySkillDataResponse response)
    {
        // A new SkillEffect replaces any previous one, so the call on effect at the end never
        // meets null.
        effect = new SkillEffect();

        //SKILLS
        this.id = response.id;
        // Identity and progression fields come straight from the response; id is the value
        // RegisterUI sends in the CastSkill RPC.
        this.weaponBinding = response.weaponBinding;
        this.classification = response.classification;
        this.name = response.name;
        this.description = response.description;
        this.requiredLevel = response.requiredLevel;
        this.upgradeCost = response.upgradeCost;
        this.goldValue = response.goldValue;

        this.attackType = response.attackType;
        this.canMoveDuringCharge = response.canMoveDuringCharge;
        this.minChargeTime = response.minChargeTime;
        this.maxChargeTime = response.maxChargeTime;
        this.reactivationDelay = response.reactivationDelay;

        this.telegraph = response.telegraph;
        this.projectileSpeed = response.projectileSpeed;
        this.projectileArmour = response.projectileArmour;
        // Arrays are assigned by reference, so later changes to the response's arrays show up here
        // too.
        this.minAttackDamage = response.minAttackDamage;
        this.maxAttackDamage = response.maxAttackDamage;
        this.duration = response.duration;
        this.cooldownPeriod = response.cooldownPeriod;

        // Passing the same response lets the effect fill its buff and debuff fields from it.
        this.effect.FromInventorySkillData(response);
    }
}
