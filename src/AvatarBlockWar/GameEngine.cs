/*
 * Sets up the game window and the components the screens rely on, starts the menu music, and keeps
 * the audio engine running. The constructor asks for a 1280x720 HiDef back buffer, registers the
 * screen manager, a message display and gamer services as components, queues the splash screen and
 * hooks accepted invites to the networking code. LoadContent builds the audio engine, banks and
 * music cue into static fields on Program, which the gameplay screen later reads. Update advances
 * the audio engine before the components update, and Draw clears to black before the components
 * draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;
using ScreenManagement;
using AvatarBlockWar.Networking;
using AvatarBlockWar.Screens.MenuScreens;

namespace AvatarBlockWar
{
    public class GameEngine : Game
    {
        #region Variables

        GraphicsDeviceManager graphics;

        ScreenManager screenManager;

        #endregion


        #region Constructor

        public GameEngine()
        {
            graphics = new GraphicsDeviceManager(this);
            // The cube texture atlas is 4096 pixels wide, past the Reach profile's limit.
            graphics.GraphicsProfile = GraphicsProfile.HiDef;
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Window.Title = "Avatar Block War";

            // Create the screen manager component.
            screenManager = new ScreenManager(this);

            // Add all of our components
            Components.Add(screenManager);

            Components.Add(new MessageDisplayComponent(this));

            Components.Add(new GamerServicesComponent(this));

            screenManager.AddScreen(new SplashScreen(), null);

            // Invites accepted while the game runs are handed to NetworkSessionComponent together
            // with the screen manager; the handler is attached once, for the lifetime of the game.
            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(
                (sender, e) => NetworkSessionComponent.InviteAccepted(screenManager, e));
        }

        #endregion


        #region Initialize, LoadContent and UnloadContent Methods

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The wave and sound banks both need the audio engine, so it is created first, and the
            // music cue can only be fetched once the sound bank exists.
            Program.audioEngine = new AudioEngine("Content/MenuMusic/AvatarBlockWarMenuMusic.xgs");
            Program.waveBank = new WaveBank(Program.audioEngine, "Content/MenuMusic/waveBank.xwb");
            Program.soundBank = new SoundBank(Program.audioEngine, "Content/MenuMusic/soundBank.xsb");
            Program.menuMusic = Program.soundBank.GetCue("menuMusic");
            Program.menuMusic.Play();
        }

        protected override void UnloadContent()
        {
            Content.Unload();

        }

        #endregion


        #region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            // The XACT audio engine has to be updated every frame for its cues to keep advancing.
            Program.audioEngine.Update();

            base.Update(gameTime);


        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // draw all components currently in Components
            base.Draw(gameTime);
        }

        #endregion
    }
}
