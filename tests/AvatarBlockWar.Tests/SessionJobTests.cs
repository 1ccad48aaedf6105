/*
 * Whole sessions are driven through the real screens. Drive helpers choose menu entries, press
 * keys and pads, wait for a screen of a given type and read private fields by name, while game.Run
 * executes code on the game between frames. The single player test plays a one-life round until an
 * enemy falls, then follows the end screen back to the lobby and out. The network test hosts a
 * System Link session through the menus and joins it with a second NetworkSession for gamers two
 * and three. That client's lobby screen and logic are pumped by hand, and static Program fields
 * are saved and reset between steps.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using AvatarBlockWar.GameLogic;
using AvatarBlockWar.MapObjects;
using AvatarBlockWar.PlayerProfiles;
using AvatarBlockWar.Screens.GameScreens;
using AvatarBlockWar.Screens.LobbyScreens;
using AvatarBlockWar.Screens.MenuScreens;
using AvatarBlockWar.Screens.NetworkScreens;
using ScreenManagement;
using Xunit;

namespace AvatarBlockWar.Tests
{
    /// <summary>
    /// The single player game and the network game, from the main menu through the lobby, play,
    /// the end screen, back to the lobby and out of the session.
    /// </summary>
    [Collection("Game")]
    public class SessionJobTests
    {
        readonly GameFixture game;

        public SessionJobTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Leaves the session through the lobby, as the host does, and confirms.
        /// </summary>
        void LeaveFromLobby(LocalGameLobbyScreen lobby)
        {
            // Choosing End Session opens a MessageBoxScreen, and Enter confirms it before the main
            // menu is expected back.
            Drive.Choose(game, lobby, Resources.EndSession);
            Drive.Press(game, Drive.WaitFor<MessageBoxScreen>(game), Keys.Enter);
            Assert.NotNull(Drive.WaitFor<MainMenuScreen>(game));
        }

        [Fact]
        public void SinglePlayerGameIsPlayedToItsEndAndBackToTheLobby()
        {
            Drive.Choose(game, Drive.MainMenu(game), "Single player game");
            LocalGameLobbyScreen lobby = Drive.WaitFor<LocalGameLobbyScreen>(game);
            NetworkSession session = Drive.Field<NetworkSession>(lobby, "networkSession");
            // Each choice of Lives changes the value, so it is chosen until Program.numberOfLives
            // is 1. A single kill then ends the round.
            while (Program.numberOfLives != 1)
                Drive.Choose(game, lobby, "Lives");

            Drive.Choose(game, lobby, "Start the game");
            GameplayScreen gameplay = Drive.WaitFor<GameplayScreen>(game);
            LocalGameLogic logic = Assert.IsType<LocalGameLogic>(Drive.Field<GamePlayLogic>(gameplay, "gameLogic"));
            // The human's profile is the Tag of the session's first local gamer.
            HumanPlayerProfile human = (HumanPlayerProfile)session.LocalGamers[0].Tag;
            ComputerPlayerProfile enemy = logic.computerPlayerProfiles.First(computer => computer.isNative != human.isNative);

            // The assault rifle, aimed at an enemy held in front of the player, until it falls.
            Drive.Press(game, gameplay, Keys.T);
            Drive.Press(game, gameplay, Keys.T);
            Assert.Equal(2, human.currentTool);
            // The loop makes up to 600 pad presses. Before each one, the enemy is put back in the
            // line of fire.
            for (int i = 0; i < 600 && !enemy.isDead; i++)
            {
                game.Run(() =>
                {
                    // The human's health is refilled each time, because with one life a death on
                    // the human's own team could end the game the other way.
                    human.health = 100;
                    // The human's own team holds its fire, so the kill is the human's.
                    foreach (ComputerPlayerProfile friend in logic.computerPlayerProfiles.Where(computer => computer.isNative == human.isNative))
                        friend.isShooting = false;
                    // The enemy is placed 100 units along the human's direction and raised by 50 -
                    // (avatarHeight - 20)/2. For example, an avatarHeight of 80 gives 50 - 30 = 20
                    // units.
                    enemy.playerPosition = human.playerPosition + human.playerDirection * 100 +
                        new Vector3(0, 50 - (enemy.playerModel.avatarHeight - 20) / 2, 0);
                });
                Drive.Press(game, gameplay, Drive.Pad(Vector2.Zero, 0, 1));
            }
            Assert.True(enemy.isDead, "the enemy was never killed");
            Assert.Equal(1, human.kills);
            Assert.Equal(human.playerName, enemy.killedByGamerTag);
            // The enemy's team had a single life, so after this one kill it has none.
            Assert.Equal(0, enemy.isNative ? logic.numberOfNativeLives : logic.numberOfSettlerLives);
            Assert.True(logic.gameHasEnded);

            // The end screen names the winner; the host goes back to the lobby, then leaves.
            EndGameScreen end = Drive.WaitFor<EndGameScreen>(game);
            Assert.Equal(human.isNative ? "NATIVES" : "SETTLERS", logic.winningTeam);
            // Enter on the end screen returns the host to a lobby screen, and the session's state
            // goes back to Lobby.
            Drive.Press(game, end, Keys.Enter);
            LocalGameLobbyScreen nextLobby = Drive.WaitFor<LocalGameLobbyScreen>(game);
            Assert.Equal(NetworkSessionState.Lobby, session.SessionState);

            LeaveFromLobby(nextLobby);
            // Leaving through the lobby disposes the session.
            Assert.True(session.IsDisposed);
        }

        [Fact]
        public void NetworkGameCarriesTheHostsMapAndStateToAClientAndItsMovesBack()
        {
            // The host creates a System Link session through the menus.
            Drive.Choose(game, Drive.MainMenu(game), "System Link");
            Drive.Choose(game, Drive.WaitFor<CreateOrFindSessionScreen>(game), Resources.CreateSession);
            NetworkGameLobbyScreen lobby = Drive.WaitFor<NetworkGameLobbyScreen>(game);
            // The lobby's private networkSession field is the host's session.
            NetworkSession host = Drive.Field<NetworkSession>(lobby, "networkSession");
            Assert.True(host.IsHost);

            // Players two and three find and join it as another machine would.
            NetworkSession client = game.Run(() =>
            {
                // Gamers Two and Three are passed in, so the joined session adds two local gamers
                // to the host's one, three in all.
                IAsyncResult find = NetworkSession.BeginFind(NetworkSessionType.SystemLink,
                    new[] { Gamer.SignedInGamers[PlayerIndex.Two], Gamer.SignedInGamers[PlayerIndex.Three] }, null, null, null);
                // Each wait is capped at 5000 ms before the End call collects the result.
                find.AsyncWaitHandle.WaitOne(5000);
                AvailableNetworkSessionCollection found = NetworkSession.EndFind(find);
                // The first session found is joined and is expected to be the host's.
                IAsyncResult join = NetworkSession.BeginJoin(found.First(), null, null);
                join.AsyncWaitHandle.WaitOne(5000);
                return NetworkSession.EndJoin(join);
            });
            // This test pumps the client session itself, so client.Update is called on every check
            // until both sides list all three gamers.
            Assert.True(game.FramesUntil(() => { client.Update(); return host.AllGamers.Count == 3 && client.AllGamers.Count == 3; }));

            // The host starts: its map reaches the client's lobby, and the client's logic starts on it.
            NetworkGameLobbyScreen clientLobby = new NetworkGameLobbyScreen(client);
            clientLobby.ScreenManager = Drive.Screens(game);
            // ReadPackets is private, so it is invoked by reflection to read what the host sends
            // to the client's lobby.
            MethodInfo readPackets = typeof(NetworkGameLobbyScreen).GetMethod("ReadPackets", BindingFlags.Instance | BindingFlags.NonPublic);
            // Program.isNative is shared by the host and the client in this process. The host's
            // value is saved and then flipped, so the later assert passes only if reading the
            // host's packets sets it back.
            bool hostIsNative = Program.isNative;
            Drive.Choose(game, lobby, "Start the game");
            // The host's map object is kept so the wait can tell when the client installs a
            // different one.
            BlockMap3D hostMap = Program.currentBlockMap3D;
            Program.isNative = !hostIsNative;
            Assert.True(game.FramesUntil(() =>
            {
                client.Update();
                readPackets.Invoke(clientLobby, null);
                return Program.currentBlockMap3D != hostMap && client.SessionState == NetworkSessionState.Playing;
            }));
            Assert.Equal(hostIsNative, Program.isNative);
            // The loop samples every seventh cube in x and z over all 32 layers, and the client's
            // copy must match the host's cube for cube.
            for (int y = 0; y < 32; y++)
                for (int z = 0; z < 192; z += 7)
                    for (int x = 0; x < 192; x += 7)
                        Assert.Equal(hostMap.GetCubeValue(x, y, z), Program.currentBlockMap3D.GetCubeValue(x, y, z));

            GameplayScreen gameplay = Drive.WaitFor<GameplayScreen>(game);
            NetworkGameLogic hostLogic = Assert.IsType<NetworkGameLogic>(Drive.Field<GamePlayLogic>(gameplay, "gameLogic"));
            // The client's logic gets a ContentManager of its own over the same Content root.
            ContentManager clientContent = new ContentManager(game.Game.Services, "Content");
            NetworkGameLogic clientLogic = game.Run(() =>
            {
                Program.isNative = hostIsNative;
                return new NetworkGameLogic(clientContent, client, game.Game.GraphicsDevice);
            });
            LocalNetworkGamer clientGamer = client.LocalGamers[0];
            HumanPlayerProfile clientPlayer = (HumanPlayerProfile)clientGamer.Tag;
            // On the client the only remote gamer is the host. On the host, the first remote gamer
            // is taken as the client's first local gamer.
            NetworkGamer clientOnHost = host.AllGamers.First(g => !g.IsLocal);
            NetworkGamer hostOnClient = client.AllGamers.First(g => !g.IsLocal);
            Assert.Equal(((HumanPlayerProfile)clientOnHost.Tag).isNative, clientPlayer.isNative);

            // The client walks; the host sees it, and the client gets the host's position and lives.
            InputState walk = new InputState();
            // Keys.W is placed in slot 1 of the keyboard states, the slot read for
            // PlayerIndex.Two.
            walk.CurrentKeyboardStates[1] = new KeyboardState(Keys.W);
            // The host sets native lives to 7, a value the client can learn only from the host.
            game.Run(() => hostLogic.numberOfNativeLives = 7);
            for (int i = 0; i < 60; i++)
            {
                game.Run(() =>
                {
                    clientLogic.HandlePlayerInput(clientGamer, walk, PlayerIndex.Two);
                    // Each of the 60 steps advances the client by 1/30 s, with a total of i/30 s,
                    // and lets the host run one frame.
                    clientLogic.Update(new GameTime(TimeSpan.FromSeconds(i / 30.0), TimeSpan.FromSeconds(1 / 30.0)));
                });
                game.Frames(1);
            }
            HumanPlayerProfile clientSeenByHost = (HumanPlayerProfile)clientOnHost.Tag;
            HumanPlayerProfile hostSeenByClient = (HumanPlayerProfile)hostOnClient.Tag;
            HumanPlayerProfile hostPlayer = (HumanPlayerProfile)host.LocalGamers[0].Tag;
            // The host's copy of the client must be within 40 units, and the client's copy of the
            // host within 1 unit.
            Assert.True(Vector3.Distance(clientPlayer.playerPosition, clientSeenByHost.playerPosition) < 40);
            Assert.True(Vector3.Distance(hostPlayer.playerPosition, hostSeenByClient.playerPosition) < 1);
            Assert.Equal(7, clientLogic.numberOfNativeLives);

            // What the host relays of a client's own gamer, read by the other local gamer there,
            // does not set that gamer back.
            Vector3 moved = clientPlayer.playerPosition + new Vector3(40, 0, 0);
            // The client's player moves 40 units along x locally, while the host may still relay
            // the old position.
            game.Run(() => clientPlayer.playerPosition = moved);
            game.Frames(3);
            // The frames and the short sleep give the relayed packet time to arrive before the
            // client's next Update reads it.
            Thread.Sleep(200);
            game.Run(() => clientLogic.Update(new GameTime(TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(1 / 30.0))));
            // The client's own position stays where it was set rather than taking the relayed
            // value.
            Assert.Equal(moved, clientPlayer.playerPosition);

            // The pause menu opens in play; the host ends the round, and both are in the lobby.
            Drive.Press(game, gameplay, Keys.Escape);
            PauseMenuScreen pause = Drive.WaitFor<PauseMenuScreen>(game);
            // Resume closes the pause menu so that the round continues.
            Drive.Choose(game, pause, "Resume");
            // With the settlers at zero lives, the host's round ends within the next frames.
            game.Run(() => hostLogic.numberOfSettlerLives = 0);
            game.Frames(2);
            Drive.Press(game, Drive.WaitFor<EndGameScreen>(game), Keys.Enter);
            // The client session follows the host back to the Lobby state.
            Assert.True(game.FramesUntil(() => { client.Update(); return client.SessionState == NetworkSessionState.Lobby; }));
            game.Run(() => clientLogic.Dispose());
            lobby = Drive.WaitFor<NetworkGameLobbyScreen>(game);

            // The host leaves.
            LeaveFromLobby(lobby);
            // The client session is disposed after the host has left.
            client.Dispose();
        }
    }
}
