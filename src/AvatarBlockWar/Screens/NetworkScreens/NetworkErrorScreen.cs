#region Using Statements
using System;
using System.Diagnostics;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using ScreenManagement;
#endregion

namespace AvatarBlockWar.Screens.NetworkScreens
{
    /// <summary>
    /// The screen that appears when SignInAndSelectGamer has failed due to the 
    /// specified exception.
    /// </summary>
    class NetworkErrorScreen : MessageBoxScreen
    {
        #region Initialization
        /// <summary>
        /// Initializes a new instance of NetworkErrorScreen.
        /// </summary>
        /// <param name="exception">The Exception that failure that triggered this screen.</param>
        public NetworkErrorScreen(Exception exception)
            : base(GetErrorMessage(exception), false)
        {
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Returns the message to display for the specified NetworkException.
        /// </summary>
        private static string GetErrorMessage(Exception exception)
        {
            // Debug.WriteLine only runs in builds with DEBUG defined.
            Debug.WriteLine("Network operation threw " + exception);

            // Specific exceptions are tested before NetworkException, which the join and
            // not-available exceptions derive from. Checking it first would hide their messages.
            if (exception is GamerPrivilegeException)
            {
                // The user doesn't have permissions to do this thing.
                return Resources.ErrorGamerPrivilege;
            }

            NetworkSessionJoinException joinException = exception as NetworkSessionJoinException;

            // Join errors not listed here fall through to the generic network message.
            if (joinException != null)
            {
                // The session isn't joinable.
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;

                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;

                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }

            if (exception is NetworkNotAvailableException)
            {
                // No usable network was found.
                return Resources.ErrorNetworkNotAvailable;
            }
            else if (exception is NetworkException)
            {
                // A network error.
                return Resources.ErrorNetwork;
            }

            // Any exception that matched none of the checks above ends here.
            return Resources.ErrorUnknown;
        }
        #endregion
    }
}
