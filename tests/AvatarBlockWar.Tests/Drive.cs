using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AvatarBlockWar.Screens.MenuScreens;
using ScreenManagement;

namespace AvatarBlockWar.Tests
{
    /// <summary>
    /// Drives the running game as a player would: screens get the input a key press gives, and the
    /// game runs frame by frame on the fixture's thread.
    /// </summary>
    static class Drive
    {
        public static ScreenManager Screens(GameFixture game)
        {
            return game.Game.Components.OfType<ScreenManager>().First();
        }

        /// <summary>
        /// An input state in which player one has just pressed the keys.
        /// </summary>
        public static InputState Keys(params Keys[] keys)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(keys);
            return input;
        }

        /// <summary>
        /// An input state in which player one holds the pad in the given state.
        /// </summary>
        public static InputState Pad(Vector2 rightStick, float leftTrigger, float rightTrigger)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[0] = new GamePadState(new GamePadThumbSticks(Vector2.Zero, rightStick),
                new GamePadTriggers(leftTrigger, rightTrigger),
                new GamePadButtons((leftTrigger > 0.5f ? Buttons.LeftTrigger : 0) | (rightTrigger > 0.5f ? Buttons.RightTrigger : 0)),
                new GamePadDPad());
            return input;
        }

        /// <summary>
        /// Replaces every screen with the given ones, added for the player, and lets them come on.
        /// </summary>
        public static void Show(GameFixture game, PlayerIndex? player, params GameScreen[] screens)
        {
            game.Run(() =>
            {
                ScreenManager manager = Screens(game);
                foreach (GameScreen screen in manager.GetScreens().Reverse())
                    manager.RemoveScreen(screen);
                foreach (GameScreen screen in screens)
                    manager.AddScreen(screen, player);
            });
            game.Frames(40);
        }

        /// <summary>
        /// The main menu over the background, for player one.
        /// </summary>
        public static MainMenuScreen MainMenu(GameFixture game)
        {
            Show(game, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen());
            return WaitFor<MainMenuScreen>(game);
        }

        public static GameScreen Top(GameFixture game)
        {
            return game.Run(() => Screens(game).GetScreens().LastOrDefault());
        }

        /// <summary>
        /// Runs frames until the top screen is of the type and fully on; returns it, or null.
        /// </summary>
        public static T WaitFor<T>(GameFixture game, int maxFrames = 900) where T : GameScreen
        {
            game.FramesUntil(() => Screens(game).GetScreens().LastOrDefault() is T top &&
                                   top.ScreenState == ScreenState.Active, maxFrames);
            return Top(game) as T;
        }

        /// <summary>
        /// Gives the screen one frame of input, then runs a frame.
        /// </summary>
        public static void Press(GameFixture game, GameScreen screen, InputState input)
        {
            game.Run(() => screen.HandleInput(input));
            game.Frames(1);
        }

        public static void Press(GameFixture game, GameScreen screen, Keys key)
        {
            Press(game, screen, Keys(key));
        }

        /// <summary>
        /// Moves down to the menu entry whose text starts with the given text and selects it.
        /// </summary>
        public static void Choose(GameFixture game, MenuScreen menu, string entryText)
        {
            int index = menu.menuEntries.FindIndex(entry => entry.Text.StartsWith(entryText));
            if (index < 0)
                throw new ArgumentException("No menu entry " + entryText);
            int count = menu.menuEntries.Count;
            int downs = (index - Field<int>(menu, "selectedEntry") + count) % count;
            for (int i = 0; i < downs; i++)
                Press(game, menu, Microsoft.Xna.Framework.Input.Keys.Down);
            Press(game, menu, Microsoft.Xna.Framework.Input.Keys.Enter);
        }

        /// <summary>
        /// Types the text into the game window, as the keyboard's text input does.
        /// </summary>
        public static void Type(GameFixture game, string text)
        {
            game.Run(() =>
            {
                FieldInfo field = typeof(GameWindow).GetField("TextInput", BindingFlags.Instance | BindingFlags.NonPublic);
                Delegate handler = (Delegate)field.GetValue(game.Game.Window);
                foreach (char c in text)
                    handler.DynamicInvoke(game.Game.Window, new TextInputEventArgs(c));
            });
            game.Frames(2);
        }

        public static T Field<T>(object owner, string name)
        {
            System.Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static string MapFile(GameFixture game, string mapName)
        {
            return Path.Combine(game.DataFolder, "AvatarBlockWar", "AvatarBlockWar-Maps", mapName + ".map");
        }
    }
}
