/*
 * Plays one build-mode session on the shared game: it opens a gameplay screen for player one on a
 * map named "Built", steers it with made-up pad and key input, and checks adding and removing
 * blocks, free flight, a failed and a working save, and the return to the main menu. CountBlocks
 * measures block changes by scanning the whole map on the game thread. The steps depend on each
 * other, since the gameplay screen, the player profile and Program's static settings carry over
 * from one step to the next.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using AvatarBlockWar.GameLogic;
using AvatarBlockWar.PlayerProfiles;
using AvatarBlockWar.Screens.GameScreens;
using AvatarBlockWar.Screens.MenuScreens;
using ScreenManagement;
using Xunit;

namespace AvatarBlockWar.Tests
{
    /// <summary>
    /// Build mode, played through the gameplay screen and its pause menu; the menu music waits meanwhile.
    /// </summary>
    [Collection("Game")]
    public class BuildModeTests
    {
        readonly GameFixture game;

        public BuildModeTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Counts the non-zero cells over 32 layers of 192 by 192, the same size the save check
        /// below expects; it runs on the game thread so the map is read between frames.
        /// </summary>
        int CountBlocks()
        {
            return game.Run(() =>
            {
                int count = 0;
                for (int y = 0; y < 32; y++)
                    for (int z = 0; z < 192; z++)
                        for (int x = 0; x < 192; x++)
                            if (Program.currentBlockMap3D.GetCubeValue(x, y, z) != 0)
                                count++;
                return count;
            });
        }


        [Fact]
        public void BuildModeAddsAndRemovesBlocksFliesSavesTheMapAndQuits()
        {
            // Set on the game thread before the gameplay screen is added.
            game.Run(() => { Program.selectedMapName = "Built"; Program.terrainType = 0; });
            Drive.Show(game, PlayerIndex.One, new GameplayScreen(null, 0));
            GameplayScreen gameplay = Drive.WaitFor<GameplayScreen>(game);
            // The signed-in gamer's Tag holds the human profile whose position and block delay the
            // steps below watch.
            HumanPlayerProfile player = (HumanPlayerProfile)Gamer.SignedInGamers[PlayerIndex.One].Tag;
            Assert.True(game.Run(() => Program.menuMusic.IsPaused));

            // Look down at the ground in front, then hold the right trigger with the hammer.
            for (int i = 0; i < 30; i++)
                Drive.Press(game, gameplay, Drive.Pad(new Vector2(0, -1), 0, 0));
            int before = CountBlocks();
            // Holds the right trigger until the count changes, for at most 300 frames; a trigger
            // value of 1 also sets the RightTrigger button, since Pad sets it above 0.5.
            for (int i = 0; i < 300 && CountBlocks() == before; i++)
                Drive.Press(game, gameplay, Drive.Pad(Vector2.Zero, 0, 1));
            int added = CountBlocks();
            Assert.True(added > before, "the hammer added no block");

            // The left trigger, held the same way, must remove a block.
            for (int i = 0; i < 300 && CountBlocks() == added; i++)
                Drive.Press(game, gameplay, Drive.Pad(Vector2.Zero, 1, 0));
            Assert.True(CountBlocks() < added, "the hammer removed no block");

            // Aimed at the open sky, the held trigger adds nothing.
            int removed = CountBlocks();
            // Sixty frames of the stick held up turn the view to the sky.
            for (int i = 0; i < 60; i++)
                Drive.Press(game, gameplay, Drive.Pad(new Vector2(0, 1), 0, 0));
            // Waits for the hammer's delay to run out, so a missing block can only come from the
            // aim.
            Assert.True(game.FramesUntil(() => player.blockDelayCounter <= 0));
            for (int i = 0; i < 30; i++)
                Drive.Press(game, gameplay, Drive.Pad(Vector2.Zero, 0, 1));
            Assert.Equal(removed, CountBlocks());

            // Free flight from the pause menu: Page Up lifts the player.
            Drive.Press(game, gameplay, Keys.Escape);
            PauseMenuScreen pause = Drive.WaitFor<PauseMenuScreen>(game);
            // The gameplay screen dims under the pause menu.
            Assert.True(Drive.Field<float>(gameplay, "pauseAlpha") > 0);
            bool wasFlying = Program.freeFlightCamera;
            Drive.Choose(game, pause, "Free flight");
            Assert.Equal(!wasFlying, Program.freeFlightCamera);
            // A second toggle puts flight back on, so flight is on either way before Page Up is
            // tested.
            if (wasFlying)
                Drive.Choose(game, pause, "Free flight");
            Drive.Choose(game, pause, "Resume");
            Drive.WaitFor<GameplayScreen>(game);
            float height = player.playerPosition.Y;
            for (int i = 0; i < 10; i++)
                Drive.Press(game, gameplay, Drive.Keys(Keys.PageUp));
            Assert.True(player.playerPosition.Y > height, "free flight did not rise");

            // A save that fails is reported, and the device is chosen again.
            Drive.Press(game, gameplay, Keys.Escape);
            pause = Drive.WaitFor<PauseMenuScreen>(game);
            // A 300-character name is used so the save fails and its error is shown.
            game.Run(() => Program.selectedMapName = new string('x', 300));
            Drive.Choose(game, pause, "Save map");
            // A MapBusyScreen is also a message box, so it is excluded to catch only the error
            // report.
            Assert.True(game.FramesUntil(() => Drive.Screens(game).GetScreens().LastOrDefault() is MessageBoxScreen box &&
                                              !(box is MapBusyScreen)));
            // Enter dismisses the report; the storage device must be set again afterwards.
            Drive.Press(game, Drive.Top(game), Keys.Enter);
            Assert.NotNull(Program.commonStorageDevice);
            game.Run(() => Program.selectedMapName = "Built");

            // Save, and quit to the main menu.
            pause = Drive.WaitFor<PauseMenuScreen>(game);
            // Removing any earlier file means the size check can pass only on a fresh write.
            File.Delete(Drive.MapFile(game, "Built"));
            Drive.Choose(game, pause, "Save map");
            // The map's 4 size bytes and one byte a block.
            Assert.True(game.FramesUntil(() => File.Exists(Drive.MapFile(game, "Built")) &&
                                              new FileInfo(Drive.MapFile(game, "Built")).Length == 4 + 192 * 192 * 32));

            // The pause menu must be fully on again before it takes the next choice.
            Drive.WaitFor<PauseMenuScreen>(game);
            Drive.Choose(game, pause, "Quit to main menu");
            Assert.NotNull(Drive.WaitFor<MainMenuScreen>(game));
            // Leaving gameplay resumes the menu music that was paused at the start.
            Assert.True(game.Run(() => Program.menuMusic.IsPlaying && !Program.menuMusic.IsPaused));
        }
    }
}
