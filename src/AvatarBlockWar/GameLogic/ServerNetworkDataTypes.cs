namespace AvatarBlockWar.GameLogic
{
    /// <summary>
    /// The first byte of every game packet, saying what the rest holds.
    /// </summary>
    public enum ServerNetworkDataTypes
    {
        PositionData,
        LivesData
    }
}
