/*
 * Shows the post-match scoreboard for a network session: a banner naming the winning team, a table
 * of each player's name, origin, kills and deaths, and button prompts along the bottom. The
 * constructor sorts the supplied profile list in place, and Draw numbers the rows in that order.
 * Draw puts the first eight rows in a left column and any further rows in a second column 512
 * pixels to the right. HandleInput polls every local gamer each frame: the join button leaves the
 * session, and select or cancel ends the running game, but only on the host. LoadContent must run
 * before Draw, which needs the border and button textures.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.PlayerProfiles;
using ScreenManagement;

namespace AvatarBlockWar.Screens.GameScreens
{
    public class EndGameScreen : GameScreen
    {
        #region fields

        /// <summary>
        /// X_OFFSET is the left edge shared by the title, the score table and the first button
        /// icon; Y_OFFSET is the title's top edge.
        /// </summary>
        const int X_OFFSET = 128;
        const int Y_OFFSET = 72;

        NetworkSession networkSession;
        string winningTeam;
        /// <summary>
        /// This is the caller's own list, not a copy, so the in-place sort in the constructor also
        /// reorders it for the caller.
        /// </summary>
        List<PlayerProfile> players;
        Texture2D aButtonTexture;
        Texture2D xButtonTexture;
        Texture2D enterButtonTexture;
        Texture2D xKeyButtonTexture;
        Texture2D borderTexture;
       
        #endregion

        #region initialization

        public EndGameScreen(NetworkSession networkSession, string winningTeam, List<PlayerProfile> playerProfiles)
        {
            this.networkSession = networkSession;
            this.winningTeam = winningTeam;
            this.players = playerProfiles;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // Sorts with PlayerProfile's default comparer; the rank printed before each name in
            // Draw is the index in this order plus one.
            players.Sort();
        }

        public override void LoadContent()
        {
            // Loads through the game-wide ContentManager, which caches by asset name, so other
            // screens loading the same textures get the cached instances.
            ContentManager content = ScreenManager.Game.Content;

            aButtonTexture = content.Load<Texture2D>("MenuTextures/xboxControllerButtonA");
            xButtonTexture = content.Load<Texture2D>("MenuTextures/xboxControllerButtonX");
            enterButtonTexture = content.Load<Texture2D>("MenuTextures/enterKey");
            xKeyButtonTexture = content.Load<Texture2D>("MenuTextures/xKey");
            borderTexture = content.Load<Texture2D>("MenuTextures/border");
        }
        #endregion


        #region Handle Input

        /// <summary>
        /// Handles input for quitting the game.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Each local gamer is checked with their own signed-in PlayerIndex, so any local
            // player can act on this screen.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;
                // Only needed to satisfy the out parameters; its value is never read.
                PlayerIndex requestingIndex;

                // A gamer leaves the session with the join button; the host
                // returns to the lobby with the select or cancel button.
                if (input.IsMenuJoinGame(playerIndex, out requestingIndex))
                {
                    // The join check comes first, and the else-if means a press matched here is
                    // not also treated as select or cancel.
                    HandleEndSession(gamer);
                }
                else if (input.IsMenuSelect(playerIndex, out requestingIndex) ||
                         input.IsMenuCancel(playerIndex, out requestingIndex))
                {
                    // On a non-host machine, select and cancel do nothing.
                    if (networkSession.IsHost)
                        HandleReturnToLobby(gamer);
                }

            }
        }


        /// <summary>
        /// Leaves the network session.
        /// </summary>
        public void HandleEndSession(LocalNetworkGamer gamer)
        {
            Networking.NetworkSessionComponent.LeaveSession(ScreenManager, gamer.SignedInGamer.PlayerIndex);
        }


        /// <summary>
        /// Ends the running game, returning the session to the lobby.
        /// </summary>
        public void HandleReturnToLobby(LocalNetworkGamer gamer)
        {
            // The state guard means repeated presses after the session has left the Playing state
            // do nothing.
            if (networkSession.SessionState == NetworkSessionState.Playing)
            {
                networkSession.EndGame();
            }
        }
       
        #endregion
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.spriteBatch;
            SpriteFont font = ScreenManager.font;
            Texture2D texture = ScreenManager.blankTexture;

            spriteBatch.Begin();

            // Draw the "WINNING" Title
            string message = winningTeam + " WON THE GAME!";
            // Score rows are drawn at 0.8 scale, while the headers use 1.
            float scoreScale = .8f;
            // TransitionAlpha fades the text in over 1.5 seconds and out over 0.5 seconds; the
            // black bands stay fully opaque.
            Color menuColor = Color.White * TransitionAlpha;
            spriteBatch.Draw(texture, new Rectangle(0, 0, 1280, 150), Color.Black);
            // Drawing the same white title twice, one pixel apart, makes the 2x text look bolder.
            spriteBatch.DrawString(font, message, new Vector2(X_OFFSET + 1, Y_OFFSET + 1), menuColor, 0, Vector2.Zero, 2f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, message, new Vector2(X_OFFSET, Y_OFFSET), menuColor, 0, Vector2.Zero, 2f, SpriteEffects.None, 0);
            
            // The second column starts one column width (512) to the right, at x = 640. vertOffset1
            // and vertOffset2 are each column's row y offsets, which step by 25.
            int columnOffset = 512;
            int vertOffset1 = 25;
            int vertOffset2 = 25;
            // The header row sits at y = 175, with its columns at x offsets 0, 250, 392 and 452
            // from the column's left edge; the rows below reuse those offsets.
            spriteBatch.Draw(borderTexture, new Rectangle(X_OFFSET, 175, 512, 32), Color.White);
            spriteBatch.DrawString(font, "# Player", new Vector2(X_OFFSET, 175), menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "Origin", new Vector2(X_OFFSET + 250, 175), menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "K", new Vector2(X_OFFSET + 392, 175), menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "D", new Vector2(X_OFFSET + 452, 175), menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            // The second header appears only when there are more than eight players, which matches
            // the i < 8 split below.
            if (players.Count > 8)
            {
                // Draw Border
                spriteBatch.Draw(borderTexture, new Rectangle(X_OFFSET + columnOffset, 175, 512, 32), Color.White);
                spriteBatch.DrawString(font, "# Player", new Vector2(X_OFFSET + columnOffset, 175), menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, "Origin", new Vector2(X_OFFSET + columnOffset + 250, 175), menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, "K", new Vector2(X_OFFSET + columnOffset + 392, 175), menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, "D", new Vector2(X_OFFSET + columnOffset + 452, 175), menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }
            
            for (int i = 0; i < players.Count; i++)
            {
                // For example, index 0 gives " 1. " followed by the player's name.
                string name = " " + (i + 1) + ". " + players[i].playerName;
                string origin = (players[i].isNative) ? "Native" : "Settler";
                string kills = players[i].kills.ToString();
                string deaths = players[i].deaths.ToString();

                // Row y is 175 + 7 + the column's offset, so left rows fall at 207, 232, and so
                // on, ending at 382 for the eighth row. The right column has no row limit and
                // keeps growing downward.
                if (i < 8)
                {
                    spriteBatch.DrawString(font, name, new Vector2(X_OFFSET, 175 + 7 + vertOffset1), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, origin, new Vector2(X_OFFSET + 250, 175 + 7 + vertOffset1), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, kills, new Vector2(X_OFFSET + 392, 175 + 7 + vertOffset1), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, deaths, new Vector2(X_OFFSET + 452, 175 + 7 + vertOffset1), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    vertOffset1 += 25;
                }
                else
                {
                    spriteBatch.DrawString(font, name, new Vector2(X_OFFSET + columnOffset, 175 + 7 + vertOffset2), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, origin, new Vector2(X_OFFSET + columnOffset + 250, 175 + 7 + vertOffset2), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, kills, new Vector2(X_OFFSET + columnOffset + 392, 175 + 7 + vertOffset2), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, deaths, new Vector2(X_OFFSET + columnOffset + 452, 175 + 7 + vertOffset2), menuColor, 0, Vector2.Zero, scoreScale, SpriteEffects.None, 0);
                    vertOffset2 += 25;
                }
            }
            // Draw the buttons at the bottom of the screen
            spriteBatch.Draw(texture, new Rectangle(0, 600, 1280, 120), Color.Black);
            // The host's return prompt starts at 200 plus the width of the leave text plus 5. For
            // example, a leave text 150 pixels wide puts the A icon at x = 355 and its label at
            // 395.
            float buttonOffset = 200;
 
            float messageScale = 1f;
            // could be "leave game" or "end game" 
            string leaveMessage = (networkSession.IsHost) ? Resources.EndSession : Resources.LeaveSession;
            string returnMessage = Resources.ReturnToLobby;

            float aButtonOffset = buttonOffset + (font.MeasureString(leaveMessage).X) * messageScale + 5;
            spriteBatch.Draw(xButtonTexture, new Rectangle(X_OFFSET, 606, 32, 32), Color.White * TransitionAlpha);
            // The dark gray copy, one pixel down and right, is a drop shadow under the white text
            // drawn next. The label's x of 168 is the icon's left edge of 128, plus its 32-pixel
            // width, plus 8.
            spriteBatch.DrawString(font, leaveMessage, new Vector2(169, 608), Color.DarkGray * TransitionAlpha, 0, Vector2.Zero, messageScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, leaveMessage, new Vector2(168, 607), Color.White * TransitionAlpha, 0, Vector2.Zero, messageScale, SpriteEffects.None, 0);

            // only the host can return to lobby
            if (networkSession.IsHost)
            {
                // The A prompt and its label are drawn only for the host, matching the host check
                // in HandleInput.
                spriteBatch.Draw(aButtonTexture, new Rectangle((int)aButtonOffset, 606, 32, 32), Color.White * TransitionAlpha);
                spriteBatch.DrawString(font, returnMessage, new Vector2(aButtonOffset + 41, 608), Color.DarkGray * TransitionAlpha, 0, Vector2.Zero, messageScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, returnMessage, new Vector2(aButtonOffset + 40, 607), Color.White * TransitionAlpha, 0, Vector2.Zero, messageScale, SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }
        #endregion
    }
}
