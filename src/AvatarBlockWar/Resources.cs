namespace AvatarBlockWar
{
    /// <summary>
    /// The texts the screens show: menu entries, messages and network errors. Every text is
    /// plain ASCII, so the menu font can draw it.
    /// </summary>
    public static class Resources
    {
        #region Menu Texts

        public const string CreateSession = "Create session";
        public const string FindSessions = "Find sessions";
        public const string Back = "Back";

        public const string EndSession = "End game";
        public const string LeaveSession = "Leave game";
        public const string ReturnToLobby = "Return to lobby";

        #endregion

        #region Messages

        /// <summary>
        /// Added under a confirmation message (MessageBoxScreen with usage text).
        /// </summary>
        public const string MessageBoxUsage = "\n\nA button, Enter = ok\nB button, Esc = cancel";

        public const string Loading = "Loading...";

        public const string ConfirmSelectStorageDevice = "The map could not be saved.\nChoose a storage device?";
        public const string ConfirmDeleteMap = "Delete the selected map?";

        public const string NoSessionsFound = "No network sessions were found.";

        #endregion

        #region Network Errors

        public const string ErrorGamerPrivilege = "This gamer profile may not play this kind of game.";
        public const string ErrorSessionFull = "This session is full.";
        public const string ErrorSessionNotFound = "This session no longer exists.";
        public const string ErrorSessionNotJoinable = "This session does not take new players now.";
        public const string ErrorNetworkNotAvailable = "The network is not available.";
        public const string ErrorNetwork = "There was an error while accessing the network.";
        public const string ErrorUnknown = "An unknown error occurred.";

        #endregion
    }
}
