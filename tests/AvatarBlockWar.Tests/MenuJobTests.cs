/*
 * Drives the splash, the main menu and the map editor's screens through the shared game with
 * made-up keys and typed text, checking which screen comes up, which player controls it, and what
 * changes in Program's static settings and in map files under the fixture's data folder. SaveMap
 * seeds maps through the game's own save and waits until the file is complete. Most tests start
 * from Drive.MainMenu, which replaces every screen, but all share one game, its static state and
 * its stored maps.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AvatarBlockWar.DataStorage;
using AvatarBlockWar.GameLogic;
using AvatarBlockWar.MapObjects;
using AvatarBlockWar.Screens.GameScreens;
using AvatarBlockWar.Screens.MenuScreens;
using AvatarBlockWar.Screens.NetworkScreens;
using ScreenManagement;
using Xunit;

namespace AvatarBlockWar.Tests
{
    /// <summary>
    /// The start, the main menu and the map editor's jobs, played through the screens.
    /// </summary>
    [Collection("Game")]
    public class MenuJobTests
    {
        readonly GameFixture game;

        public MenuJobTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Saves a flat map under the name through the program's own save.
        /// </summary>
        void SaveMap(string mapName)
        {
            game.Run(() =>
            {
                Program.selectedMapName = mapName;
                // Replaces the current map with a new 192 by 192 by 32 one, which the save then
                // writes under the selected name.
                Program.currentBlockMap3D = new BlockMap3D(192, 192, 32, 40, 0, game.Game.Content);
                // The save finishes over later frames, so the file is checked below rather than
                // here.
                MapDataStorage.BeginSaveMapToFile(Drive.Screens(game));
            });
            // The 4 size bytes plus one byte for each of the 192 × 192 × 32 cells make 1,179,652
            // bytes.
            Assert.True(game.FramesUntil(() => File.Exists(Drive.MapFile(game, mapName)) &&
                                              new FileInfo(Drive.MapFile(game, mapName)).Length == 4 + 192 * 192 * 32));
            game.Frames(60);
        }

        [Fact]
        public void StartShowsTheSplashThenTheMainMenuWithMusic()
        {
            // No controlling player is given; the Enter from player one below makes player one the
            // menu's controller.
            Drive.Show(game, null, new SplashScreen());
            GameScreen splash = Drive.WaitFor<SplashScreen>(game);

            Drive.Press(game, splash, Keys.Enter);
            MainMenuScreen menu = Drive.WaitFor<MainMenuScreen>(game);

            Assert.NotNull(menu);
            Assert.Equal(PlayerIndex.One, menu.ControllingPlayer);
            Assert.IsType<BackgroundScreen>(Drive.Screens(game).GetScreens()[0]);
            // A storage device is chosen on the way from the splash to the menu.
            Assert.NotNull(Program.commonStorageDevice);
            Assert.True(game.Run(() => Program.menuMusic.IsPlaying));
        }

        [Theory]
        [InlineData("System Link", typeof(CreateOrFindSessionScreen))]
        [InlineData("Xbox LIVE", typeof(CreateOrFindSessionScreen))]
        [InlineData("New map", typeof(NewMapScreen))]
        [InlineData("Edit map", typeof(EditMapScreen))]
        [InlineData("Delete map", typeof(DeleteMapScreen))]
        [InlineData("Controller settings", typeof(ControllerSettingsScreen))]
        [InlineData("How to play", typeof(HowToPlayScreen))]
        [InlineData("About us", typeof(AboutUsScreen))]
        public void MainMenuEntryOpensItsScreenForTheChoosingPlayer(string entry, System.Type screenType)
        {
            Drive.Choose(game, Drive.MainMenu(game), entry);
            // Only five frames run, and the top screen is checked without waiting for it to be
            // fully on.
            game.Frames(5);

            GameScreen top = Drive.Top(game);
            Assert.IsType(screenType, top);
            Assert.Equal(PlayerIndex.One, top.ControllingPlayer);
        }

        [Fact]
        public void NewMapTakesTheTypedNameIntoBuildModeOnTheChosenTerrain()
        {
            Drive.Choose(game, Drive.MainMenu(game), "New map");
            NewMapScreen newMap = Drive.WaitFor<NewMapScreen>(game);
            // One choice of "Terrain type" should move it on by one, wrapping at 4: from 3 it
            // becomes 0.
            byte terrain = (byte)((Program.terrainType + 1) % 4);

            Drive.Choose(game, newMap, "Terrain type");
            Drive.Choose(game, newMap, "Create a new map");
            // Three backspaces, then "Castle", then Enter to finish; the check below expects the
            // prefilled name to lose its last three characters.
            Drive.Type(game, "\b\b\bCastle\r");

            GameplayScreen gameplay = Drive.WaitFor<GameplayScreen>(game);
            Assert.NotNull(gameplay);
            Assert.Equal("NameOfNewCastle", Program.selectedMapName);
            Assert.Equal(terrain, Program.terrainType);
            Assert.IsType<BuildMapLogic>(Drive.Field<GamePlayLogic>(gameplay, "gameLogic"));
        }

        [Fact]
        public void EditMapListsTheSavedMapsAndOpensTheChosenOneAsSaved()
        {
            // A dot in the name is part of it.
            SaveMap("Edited.v2");
            // Clearing cell (0,0,0) after the save means a non-zero cell after opening can only
            // come from the file.
            game.Run(() => Program.currentBlockMap3D.SetCubeValue(0, 0, 0, 0));

            Drive.Choose(game, Drive.MainMenu(game), "Edit map");
            EditMapScreen edit = Drive.WaitFor<EditMapScreen>(game);
            // Enter on the first entry steps through the saved maps, at most 20 times, until the
            // new one is shown.
            for (int i = 0; i < 20 && !edit.menuEntries[0].Text.EndsWith("Edited.v2"); i++)
                Drive.Press(game, edit, Keys.Enter);
            Drive.Choose(game, edit, "Edit the selected map");

            Assert.NotNull(Drive.WaitFor<GameplayScreen>(game));
            Assert.Equal("Edited.v2", Program.selectedMapName);
            Assert.NotEqual(0, game.Run(() => Program.currentBlockMap3D.GetCubeValue(0, 0, 0)));
        }

        [Fact]
        public void DeleteMapAsksThenRemovesTheFileAndTheListEntry()
        {
            SaveMap("Doomed");
            Drive.Choose(game, Drive.MainMenu(game), "Delete map");
            DeleteMapScreen delete = Drive.WaitFor<DeleteMapScreen>(game);
            // Steps through the saved maps until the first entry shows the one to delete.
            while (!delete.menuEntries[0].Text.Contains("Doomed"))
                Drive.Press(game, delete, Keys.Enter);

            Drive.Choose(game, delete, "Delete the selected map");
            MessageBoxScreen confirm = Drive.WaitFor<MessageBoxScreen>(game);
            // The file must still exist while the confirmation is open.
            Assert.True(File.Exists(Drive.MapFile(game, "Doomed")));
            Drive.Press(game, confirm, Keys.Enter);
            // The deletion is given 60 frames to finish before the file and the list are checked.
            game.Frames(60);

            Assert.False(File.Exists(Drive.MapFile(game, "Doomed")));
            Assert.DoesNotContain("Doomed", delete.menuEntries[0].Text);
        }

        [Fact]
        public void ControllerSettingsInvertTheLookOfTheChoosingPlayer()
        {
            Drive.Choose(game, Drive.MainMenu(game), "Controller settings");
            ControllerSettingsScreen settings = Drive.WaitFor<ControllerSettingsScreen>(game);
            // Only player one's entry should change; player two's entry, checked below, stays as
            // it was.
            bool wasInverted = Program.invertedAxisX[0];

            Drive.Choose(game, settings, "Inverted X-axis");
            Drive.Choose(game, settings, "Save and exit");

            Assert.Equal(!wasInverted, Program.invertedAxisX[0]);
            Assert.Equal(wasInverted, Program.invertedAxisX[1]);
        }

        [Fact]
        public void HowToPlayTurnsThroughThreePagesAndAboutUsOpens()
        {
            Drive.Choose(game, Drive.MainMenu(game), "How to play");
            HowToPlayScreen howToPlay = Drive.WaitFor<HowToPlayScreen>(game);
            // Reading the page before each of four presses of X gives 0, 1, 2, 0: three pages,
            // then back to the first.
            int[] pages = new int[4];
            for (int i = 0; i < 4; i++)
            {
                pages[i] = Drive.Field<int>(howToPlay, "currentPage");
                Drive.Press(game, howToPlay, Keys.X);
            }
            Assert.Equal(new[] { 0, 1, 2, 0 }, pages);

            // Escape returns to the main menu for the next choice.
            Drive.Press(game, howToPlay, Keys.Escape);
            Drive.Choose(game, Drive.WaitFor<MainMenuScreen>(game), "About us");
            Assert.NotNull(Drive.WaitFor<AboutUsScreen>(game));
        }
    }
}
