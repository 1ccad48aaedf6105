/*
 * Hosts a running match as a screen: it picks a game logic object from the mode byte, forwards
 * update, input and draw to it, and adds pausing, fading and the return to the lobby. Mode 0
 * builds BuildMapLogic for the controlling player, mode 1 LocalGameLogic and mode 2
 * NetworkGameLogic, all sharing this screen's content manager and network session. LoadContent has
 * to run before the other methods, since they all use gameLogic.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;
using ScreenManagement;
using AvatarBlockWar.Networking;
using AvatarBlockWar.Screens.LobbyScreens;
using AvatarBlockWar.GameLogic;
using AvatarBlockWar.Screens.MenuScreens;
using AvatarBlockWar.Tools;
using AvatarBlockWar.AudioManagers;

namespace AvatarBlockWar.Screens.GameScreens
{
    public class GameplayScreen : GameScreen
    {
        #region Variables

        NetworkSession networkSession;

        ContentManager content;

        byte gameMode;

        //GameLogic
        GamePlayLogic gameLogic;

        /// <summary>
        /// In mode 2 the match keeps updating while a pause menu or other screen has focus,
        /// stopping only when this screen exits; other modes follow the base activity. Update uses
        /// this property, while the pause-time session update relies on base.IsActive.
        /// </summary>
        bool IsActive
        {
            get
            {
                if (gameMode == 2)
                    return !IsExiting;
                else
                    return base.IsActive;
            }
        }

        /// <summary>
        /// Dimming level from 0 to 1 that builds up while another screen covers this one.
        /// </summary>
        float pauseAlpha;

        #endregion


        #region Constructor

        public GameplayScreen(NetworkSession networkSession, byte gameMode)
        {
            this.networkSession = networkSession;
            this.gameMode = gameMode;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            switch (gameMode)
            {
                case 0:
                    gameLogic = new BuildMapLogic(content, networkSession, ScreenManager.GraphicsDevice, (PlayerIndex)ControllingPlayer);
                    break;
                case 1:
                    gameLogic = new LocalGameLogic(content, networkSession, ScreenManager.GraphicsDevice);
                    break;
                case 2:
                    gameLogic = new NetworkGameLogic(content, networkSession, ScreenManager.GraphicsDevice);
                    break;
            }

            if (Program.menuMusic != null)
                if (Program.menuMusic.IsPlaying)
                    Program.menuMusic.Pause();

            // Tells the game loop not to try to catch up on the time spent loading.
            ScreenManager.Game.ResetElapsedTime();
        }


        public override void UnloadContent()
        {
            gameLogic.Dispose();

            ResetGamePadVibration();

            content.Unload();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false instead of coveredByOtherScreen keeps the covered state out of the
            // base update; covering is shown through pauseAlpha instead.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Steps of 1/32 per update take pauseAlpha from 0 to 1, or back, in 32 updates,
            // clamped at both ends.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // If we are a network game, tell the session we are still in the game
            // even if we have been paused
            if (networkSession != null)
            {
                // Runs for each local gamer whenever the screen lacks focus or the Guide is open;
                // in mode 2 the normal update below still runs as well.
                if (!base.IsActive || Guide.IsVisible)
                {
                    foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                    {
                        gameLogic.UpdateInPauseGame(gamer);
                    }
                }
            }

            if (IsActive)
            {
                gameLogic.Update(gameTime);
            }

            if (!base.IsActive)
            {
                ResetGamePadVibration();
            }

            if (networkSession != null && !IsExiting)
            {
                // When the session falls back to the lobby state, the screen loads the lobby that
                // matches its mode; mode 0 has no lobby to return to here.
                if (networkSession.SessionState == NetworkSessionState.Lobby)
                {
                    if (gameMode == 1)
                    {
                        LoadingScreen.Load(ScreenManager, true, null,
                                           new BackgroundScreen(),
                                           new LocalGameLobbyScreen(networkSession));
                    }

                    if (gameMode == 2)
                    {
                        LoadingScreen.Load(ScreenManager, true, null,
                                           new BackgroundScreen(),
                                           new NetworkGameLobbyScreen(networkSession));
                    }
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (ControllingPlayer.HasValue)
            {
                HandlePlayerInput(input, null, ControllingPlayer.Value);
            }
            else if (networkSession != null)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    // Stops at the first gamer whose input opened a pause or end screen, so at
                    // most one such screen is added per call.
                    bool inputAllowed =
                        HandlePlayerInput(input, gamer, gamer.SignedInGamer.PlayerIndex);

                    if (!inputAllowed)
                        break;
                }
            }
        }

        bool HandlePlayerInput(InputState input, LocalNetworkGamer gamer, PlayerIndex playerIndex)
        {
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // Counts as a disconnect only for a pad that was connected before and is not connected
            // now, and this opens the pause menu just as pressing pause does.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                        input.GamePadWasConnected[(int)playerIndex];

            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession, gameLogic), playerIndex);

                return false;
            }
            else if (gameLogic.gameHasEnded)
            {
                // Once the logic reports the game over, the end screen gets the winning team and
                // the player profiles, and the victory sound plays with the logic as its emitter.
                ScreenManager.AddScreen(new EndGameScreen(networkSession, gameLogic.winningTeam, gameLogic.playerProfiles), null);
                gameLogic.audioManager.Play3DSound("victory", false, gameLogic);
                return false;
            }
            else
            {
                gameLogic.HandlePlayerInput(gamer, input, playerIndex);

                return true;
            }
        }


        public override void Draw(GameTime gameTime)
        {
            gameLogic.Draw(gameTime, ScreenManager);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Example: fully transitioned on (TransitionAlpha 1) with pauseAlpha 1 gives
                // Lerp(0, 1, 0.5) = 0.5, a half fade; with pauseAlpha 0 the fade is just 1 -
                // TransitionAlpha.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        void ResetGamePadVibration()
        {
            // Reset any gamepad vibration that was left on when we exited.
            if (ControllingPlayer.HasValue)
            {
                GamePad.SetVibration((PlayerIndex)ControllingPlayer, 0, 0);
            }
            else if (networkSession != null)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    GamePad.SetVibration(gamer.SignedInGamer.PlayerIndex, 0, 0);
                }
            }
        }
    }
}
