/*
 * Weapons a buddy can hold; None is a fresh buddy's default.
 */
namespace Elbevo.Core.ECS.Types
{
    public enum WeaponType
    {
        None,
        Pistol,
        Grenade,
        Bazooka
    }
}
