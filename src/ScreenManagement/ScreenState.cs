/*
 * Declares four screen states as a plain enum; TransitionOn is 0, so an unset ScreenState field
 * starts there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using AvatarBlockWar.AudioManagers;

namespace ScreenManagement
{
    /// <summary>
    /// Enum describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        /// <summary>
        /// Hidden is 3, the last member.
        /// </summary>
        Hidden,
    }
}
