namespace AvatarBlockWar.Tools
{
    /// <summary>
    /// The tool slots of a human player, in the order of HumanPlayerProfile.tools.
    /// </summary>
    public enum Type
    {
        Hammer = 0,
        Pistol = 1,
        AssaultRifle = 2,
        DestructionRifle = 3
    }
}
