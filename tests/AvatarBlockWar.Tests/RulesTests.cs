/*
 * Each test builds players, bullets, maps and effects by hand inside game.Run and then checks the
 * state the game's rule code leaves behind. Each test sets the static Program values it needs,
 * such as lives or the current map, before creating the objects that read them, so the order of
 * those statements matters. A hit is tested by setting a shooter's bullet field and calling
 * CheckIfPlayersIsHitByBullet on the target with the player list and a bare GamePlayLogic subclass
 * that counts the team lives. Respawn timing, the end of a game, cube sections and particle ageing
 * are stepped with hand-made GameTime values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using AvatarBlockWar.AudioManagers;
using CubeEngines;
using AvatarBlockWar.GameLogic;
using AvatarBlockWar.MapObjects;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.ParticleEngine;
using AvatarBlockWar.PlayerProfiles;
using AvatarBlockWar.Tools;
using ScreenManagement;
using Xunit;

namespace AvatarBlockWar.Tests
{
    /// <summary>
    /// The rules that play rests on: hits, deaths and team lives, the end of a game, respawning,
    /// and particles that age and die.
    /// </summary>
    [Collection("Game")]
    public class RulesTests
    {
        readonly GameFixture game;

        /// <summary>
        /// xUnit hands in the fixture shared by the "Game" collection. Tests in one collection do
        /// not run in parallel, which matters because they all write the same static Program
        /// fields.
        /// </summary>
        public RulesTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// The shared part of every game mode's logic, with nothing of its own.
        /// </summary>
        class Logic : GamePlayLogic
        {
            public Logic(ContentManager content, GraphicsDevice graphicsDevice)
                : base(content, null, graphicsDevice)
            {
                // The inherited audioManager field is assigned only after the base constructor
                // returns, so nothing that constructor runs can use it.
                audioManager = new AudioManager(content, 200, 0.5f);
            }

            /// <summary>
            /// These overrides are empty because the tests call the shared rule methods and life
            /// counters directly, so input, per-frame updates and drawing do nothing.
            /// </summary>
            public override void HandlePlayerInput(LocalNetworkGamer gamer, InputState input, PlayerIndex playerIndex) { }
            public override void Update(GameTime gameTime) { }
            public override void Draw(GameTime gameTime, ScreenManager screenManager) { }
        }

        ComputerPlayerProfile Player(string name, bool isNative, Vector3 position)
        {
            // Every player made here has id 1 and faces -Z, and isNative alone sets its team.
            return new ComputerPlayerProfile(1, name, isNative, position, new Vector3(0, 0, -1),
                                             game.Game.Content, game.Game.GraphicsDevice);
        }

        /// <summary>
        /// A shot from the shooter at the given height over the target's feet, 100 units in front.
        /// </summary>
        static void Shoot(PlayerProfile shooter, PlayerProfile target, float height)
        {
            // The bullet starts 100 units along +Z from the target and flies along -Z toward it.
            // For example, a height of 30 on a target at (1000,200,1000) gives an origin of
            // (1000,230,1100).
            Vector3 origin = target.playerPosition + new Vector3(0, height, 100);
            shooter.bullet = new Bullet(origin, new Vector3(0, 0, -1));
        }

        [Fact]
        public void ShotsCostHealthByToolAndHeadAndAtZeroALifeOfTheTargetsTeam()
        {
            game.Run(() =>
            {
                // This is set before the Logic is built because both teams are expected to start
                // with this many lives. After one death the target's team has 2 lives left and the
                // other team still has 3.
                Program.numberOfLives = 3;
                Logic logic = new Logic(game.Game.Content, game.Game.GraphicsDevice);
                ComputerPlayerProfile target = Player("Target", true, new Vector3(1000, 200, 1000));
                ComputerPlayerProfile enemy = Player("Enemy", false, new Vector3(0, 200, 0));
                ComputerPlayerProfile friend = Player("Friend", true, new Vector3(0, 200, 0));
                List<PlayerProfile> players = new List<PlayerProfile> { target, enemy, friend };
                // The avatar height sets the shot heights used below: 30 is a body shot, height-5
                // is a head shot and height+30 passes overhead.
                float height = target.playerModel.avatarHeight;

                // A friend's shot and a miss cost nothing.
                Shoot(friend, target, 30);
                target.CheckIfPlayersIsHitByBullet(players, logic);
                // The friend's bullet is cleared so it is not among the bullets checked on later
                // calls.
                friend.bullet = null;
                Shoot(enemy, target, height + 30);
                target.CheckIfPlayersIsHitByBullet(players, logic);
                Assert.Equal(100, target.health);

                // A body shot costs the tool's damage, a head shot 40.
                Shoot(enemy, target, 30);
                target.CheckIfPlayersIsHitByBullet(players, logic);
                // The damage comes from the shooter's current tool, so this assert holds whichever
                // tool the enemy starts with.
                Assert.Equal(100 - enemy.tools[enemy.currentTool].healthDamage, target.health);
                Shoot(enemy, target, height - 5);
                target.CheckIfPlayersIsHitByBullet(players, logic);
                // The target starts this shot at 100 minus the tool's damage, and the head shot
                // takes 40 more, which gives 60 minus the damage whatever the tool is.
                Assert.Equal(60 - enemy.tools[enemy.currentTool].healthDamage, target.health);

                // A block nearer than the target stops the shot.
                enemy.aimingCollisionDistanceCube = 50;
                Shoot(enemy, target, 30);
                target.CheckIfPlayersIsHitByBullet(players, logic);
                Assert.Equal(60 - enemy.tools[enemy.currentTool].healthDamage, target.health);
                // Setting this back to float.MaxValue puts no block in the way of the shots that
                // follow.
                enemy.aimingCollisionDistanceCube = float.MaxValue;

                // A computer shooter's reach of 2000 is its own: a human shot from 1000 away misses.
                Shoot(enemy, target, height + 30);
                // The enemy's bullet flies overhead so it cannot hit. The human has the same tools
                // and fires at body height from 1000 units out, so only the distance separates
                // this shot from a hit.
                PlayerProfile human = new PlayerProfile(2, "Human", false, Vector3.Zero, new Vector3(0, 0, -1));
                human.tools = enemy.tools;
                human.bullet = new Bullet(target.playerPosition + new Vector3(0, 30, 1000), new Vector3(0, 0, -1));
                target.CheckIfPlayersIsHitByBullet(new List<PlayerProfile> { target, enemy, human }, logic);
                Assert.Equal(60 - enemy.tools[enemy.currentTool].healthDamage, target.health);
                // The human's bullet is cleared so only the enemy's next shot is checked.
                human.bullet = null;

                // The last hit kills: the kill is the shooter's, and the target's team loses a life.
                target.health = 2;
                Shoot(enemy, target, 30);
                target.CheckIfPlayersIsHitByBullet(players, logic);
                Assert.True(target.isDead);
                Assert.Equal("Enemy", target.killedByGamerTag);
                Assert.Equal(1, enemy.kills);
                Assert.Equal(1, target.deaths);
                Assert.Equal(2, logic.numberOfNativeLives);
                Assert.Equal(3, logic.numberOfSettlerLives);
                logic.Dispose();
            });
        }

        [Fact]
        public void AGameEndsWhenATeamHasNoLivesLeftAndTheOtherTeamWins()
        {
            game.Run(() =>
            {
                Program.numberOfLives = 1;
                Logic logic = new Logic(game.Game.Content, game.Game.GraphicsDevice);
                // Neither team is at zero lives yet, so the game has not ended.
                logic.CheckIfGameHasEnded(new GameTime());
                Assert.False(logic.gameHasEnded);

                logic.numberOfSettlerLives = 0;
                logic.CheckIfGameHasEnded(new GameTime());
                Assert.True(logic.gameHasEnded);
                Assert.Equal("NATIVES", logic.winningTeam);

                // Once ended, the winner stays.
                logic.numberOfNativeLives = 0;
                logic.CheckIfGameHasEnded(new GameTime());
                Assert.Equal("NATIVES", logic.winningTeam);

                // A second logic is used because the first one keeps its winner. With the natives
                // at zero here, SETTLERS win.
                Logic other = new Logic(game.Game.Content, game.Game.GraphicsDevice);
                other.numberOfNativeLives = 0;
                other.CheckIfGameHasEnded(new GameTime());
                Assert.Equal("SETTLERS", other.winningTeam);
                logic.Dispose();
                other.Dispose();
            });
        }

        [Fact]
        public void ADeadPlayerRespawnsWithFullHealthAfterTenSeconds()
        {
            game.Run(() =>
            {
                // The current map is set before the player is created and respawned. After the
                // respawn, the player's position is expected to differ from where it fell.
                Program.currentBlockMap3D = new BlockMap3D(192, 192, 32, 40, 0, game.Game.Content);
                ComputerPlayerProfile player = Player("Fallen", false, new Vector3(1000, 200, 1000));
                player.isDead = true;
                // Health is set below zero so that the later value of 100 can only come from the
                // respawn.
                player.health = -5;

                // Each call advances the elapsed time by 0.9 s. After one call the player is still
                // dead. After twelve calls, 10.8 s in all and past ten seconds, the player is
                // alive again.
                player.UpdateSpawnTime(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(900)));
                Assert.True(player.isDead);
                for (int i = 0; i < 11; i++)
                    player.UpdateSpawnTime(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(900)));

                Assert.False(player.isDead);
                Assert.Equal(100, player.health);
                Assert.NotEqual(new Vector3(1000, 200, 1000), player.playerPosition);
            });
        }

        [Fact]
        public void AMapSmallerThanTheSectionGridGetsItsSectionsDrawnAndDisposed()
        {
            game.Run(() =>
            {
                Program.currentBlockMap3D = new BlockMap3D(64, 64, 32, 40, 0, game.Game.Content);
                HumanPlayerProfile player = new HumanPlayerProfile(1, "Small", true, new Vector3(1000, 200, 1000),
                    new Vector3(0, 0, -1), game.Game.GraphicsDevice.Viewport, game.Game.Content,
                    game.Game.GraphicsDevice, Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One]);
                // Section [3,1,2] starts at (48,16,32), which is 16 cubes per index on each axis:
                // 3*16, 1*16 and 2*16.
                CubeQuad section = player.cubeEngine.cubeQuads[3, 1, 2];
                Assert.Equal(new[] { 48, 16, 32 }, new[] { section.startX, section.startY, section.startZ });

                player.cubeEngine.UpdateQuad(player);
                // The 64*64*32 cubes make 32 sections of 16*16*16, so all of the map's sections
                // are expected to be drawn for this player.
                Assert.Equal(32, player.cubeEngine.cubeQuadsToDrawCounter);
                player.cubeEngine.Dispose();
            });
        }

        [Fact]
        public void ParticlesAgeOnceAFrameAndDieAfterTheirDurationAndAFullEffectDropsNewOnes()
        {
            game.Run(() =>
            {
                HammerShotEffect effect = new HammerShotEffect(game.Game.Content, game.Game.GraphicsDevice);
                // The effect's particleSystem field, and later that system's particleCount, are
                // read by their field names.
                ParticleSystem particles = Drive.Field<ParticleSystem>(effect, "particleSystem");
                Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 100), Vector3.Zero, Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(1, 16 / 9f, 1, 1000);

                // 150 particles are asked for but only 100 are expected, so a full effect drops
                // the rest.
                effect.AddParticles(150, Vector3.Zero, Vector3.Zero);
                Assert.Equal(100, Drive.Field<int>(particles, "particleCount"));

                // Drawn twice in one frame (two split screens), the particles age once.
                GameTime frame = new GameTime(TimeSpan.FromSeconds(0.9), TimeSpan.FromSeconds(0.9));
                effect.DrawEffect(frame, view, projection);
                effect.DrawEffect(frame, view, projection);
                Assert.Equal(100, Drive.Field<int>(particles, "particleCount"));

                // At a total of 1.2 s, 0.3 s later, every particle is expected to have outlived
                // its duration, which empties the system.
                effect.DrawEffect(new GameTime(TimeSpan.FromSeconds(1.2), TimeSpan.FromSeconds(0.3)), view, projection);
                Assert.Equal(0, Drive.Field<int>(particles, "particleCount"));
            });
        }
    }
}
