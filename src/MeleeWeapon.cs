/// <summary>
/// A kind of Weapon that adds nothing beyond Weapon.
/// </summary>
public class MeleeWeapon : Weapon
{
}
