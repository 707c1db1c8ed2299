namespace Elbevo.Core.ECS.Types
{
    /// <summary>
    /// What a base orders its next box to build; SwitchTask steps through these in order.
    /// </summary>
    public enum BoxBuildType
    {
        None,
        Pistol,
        Grenade,
        Drone,
        Bazooka,
        SuperBuddy,
        Vehicle
    }
}
