/*
 * Plays rounds of the running game through the pads: moving and catching lights, scoring, ending a
 * round on the clock against the co-op target, powerups, pausing, rumble and the high-score
 * tables. A round is started from the title with Choose, and most tests leave it through the pause
 * menu with QuitRound, so the next test finds the title screen. Game1's private fields are read
 * and set by name through the fixture. A round's end is forced by setting its clock to one tick
 * with the scores wanted.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using static LightCatcher.Tests.GameFixture;

namespace LightCatcher.Tests
{
    public partial class GameTests
    {
        /// <summary>
        /// The amounts one caught set of lights can score, as WireParticlesScoreByTheirColourMix
        /// works them out.
        /// </summary>
        static readonly int[] Awards = { 300, 500, 700, 1000, 2000 };

        [Fact]
        public void SinglePlayerRoundCatchesDrainsScoresAndEndsOnTheTarget()
        {
            // The storage selector is closed with no device: it is not opened again, and the goal
            // banner counts down undisturbed.
            StorageDevice chosen = game.On(g => game.Get<StorageDevice>("device"));
            // GetDevice is called through reflection with a finished task that holds a null
            // device, as if the selector were closed with no choice; the old device is kept in
            // chosen and put back below, so later saves still have a device.
            game.On(g =>
            {
                game.Set("tryToGetDevice", true);
                typeof(Game1).GetMethod("GetDevice", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(g, new object[] { Task.FromResult<StorageDevice>(null) });
            });
            game.Choose(0);
            Assert.Equal("GAME", game.On(g => game.State));
            game.Frames(20);
            // Twenty frames into the round, the intro timer must still read 4 or 5.
            Assert.InRange(game.On(g => game.Get<byte>("introTimer")), 4, 5);
            Assert.Null(game.On(g => game.Get<StorageDevice>("device")));
            game.On(g => game.Set("device", chosen));
            playerObj p = game.Player(0);
            float start = game.On(g => p.pos.X);

            // Full right on the stick; the catcher must reach x 1154 with its X velocity turned
            // negative.
            game.Stick(LeftX, 1);
            game.Until(g => p.velocity.X < 0 && p.pos.X == 1154);
            // Centring the stick again, so later steps in this test and later tests start with no
            // movement.
            game.Stick(LeftX, 0);
            Assert.True(start < 1154);

            // Feed runs inside the condition on every frame, moving one light onto the catcher
            // until the third brick lights; by then the first two bricks are lit and draining is
            // set.
            game.Until(g => { game.Feed(p); return p.bricks[2].alive; });
            Assert.True(game.On(g => p.bricks[0].alive && p.bricks[1].alive && p.draining));
            // The score comes after the bricks drain, not at the catch, and must be one of Awards.
            game.Until(g => p.score > 0);
            Assert.Contains(game.On(g => p.score), Awards);
            Assert.True(game.On(g => game.Get<byte>("totScoreText") > 0));

            // With 15000 and one tick left, the round ends on the target: COOPWIN, a target raised
            // to 20000, and a new round whose clock starts at 119 or more.
            game.EndRound(15000);
            game.Until(g => game.State == "COOPWIN");
            Assert.Equal(20000, game.On(g => game.Get<int>("coopPointLimit")));
            game.Until(g => game.State == "GAME");
            Assert.True(game.On(g => game.Get<int>("timeLeft")) >= 119);

            // A scoreless round is lost back to the title, and the target drops back to 15000.
            game.EndRound(0);
            game.Until(g => game.State == "COOPLOSE");
            game.Until(g => game.State == "TITLESCREEN");
            Assert.Equal(15000, game.On(g => game.Get<int>("coopPointLimit")));
        }

        [Fact]
        public void PowerupsFallEvery28TicksAndLastTenTicks()
        {
            game.Choose(0);
            playerObj p = game.Player(0);
            obj_t powerup = null;

            // With powerupSpawn set to 28, a powerup must fall within 70 frames, and the counter
            // then reads 0.
            game.On(g => game.Set("powerupSpawn", (byte)28));
            game.Until(g => (powerup = game.Get<obj_t[]>("particleList").FirstOrDefault(o => o.alive && o.powerup != pu.NONE)) != null, 70);
            Assert.Equal(0, game.On(g => game.Get<byte>("powerupSpawn")));

            // Put on the catcher, the powerup is caught within five frames; its kind becomes
            // powerupMode, with a timer of 9 or 10.
            game.On(g => powerup.pos = p.pos);
            game.Until(g => game.Get<pu>("powerupMode") == powerup.powerup, 5);
            Assert.InRange(game.On(g => game.Get<byte>("powerupTimer")), 9, 10);
            // A timer of 1 ends the powerup on its next tick, so the test need not wait out all
            // ten.
            game.On(g => game.Set("powerupTimer", (byte)1));
            game.Until(g => game.Get<pu>("powerupMode") == pu.NONE, 70);

            QuitRound();
        }

        [Fact]
        public void PauseResumesAndReturnsToTheTitleDrivenByWhoPaused()
        {
            // Alone, with no pad where the unused second player is polled, play goes on.
            game.ToTitle();
            // Player two is moved to pad Three, which has no virtual pad attached, and a
            // one-player round must still be in GAME after five frames.
            game.On(g => game.Player(1).playerIndex = PlayerIndex.Three);
            game.Choose(0);
            game.Frames(5);
            Assert.Equal("GAME", game.On(g => game.State));
            QuitRound();

            StartTwoPlayerGame(false, false);
            Menu menu = game.On(g => game.Get<Menu>("pauseMenu"));

            // Pad Two pauses, and only the pausing pad drives the menu: pad One's Down leaves item
            // 0, pad Two's Down moves to 1, and pad Two's Up and A resume.
            game.Tap(Start, 1);
            Assert.Equal("PAUSED", game.On(g => game.State));
            game.Tap(DPadDown, 0);
            Assert.Equal(0, game.On(g => menu.selectedItem));
            game.Tap(DPadDown, 1);
            Assert.Equal(1, game.On(g => menu.selectedItem));
            game.Tap(DPadUp, 1);
            game.Tap(A, 1);
            Assert.Equal("GAME", game.On(g => game.State));

            // Score popups still on screen are let go with the round.
            DrainTargets(game.Player(0));
            // Once score popups are showing, returning to the title from the pause menu must clear
            // their count to 0.
            game.Until(g => game.Get<byte>("totScoreText") > 0);
            game.Tap(Start);
            Assert.Equal("PAUSED", game.On(g => game.State));
            game.Tap(DPadDown);
            game.Tap(A);
            Assert.Equal("TITLESCREEN", game.On(g => game.State));
            Assert.Equal(0, game.On(g => game.Get<byte>("totScoreText")));
        }

        [Fact]
        public void RumbleFromACatchCountsDownAndStops()
        {
            game.Choose(0);
            playerObj p = game.Player(0);
            game.Until(g => p.vibrationTimer == -1, 130);

            game.Until(g => { game.Feed(p); return p.vibrationTimer > 0; });
            // No other light is caught while the rumble counts down.
            game.On(g => Array.ForEach(game.Get<obj_t[]>("particleList"), light => light.alive = false));
            game.Until(g => p.vibrationTimer == -1, 12);
            game.Frames(5);
            Assert.Equal(-1, game.On(g => p.vibrationTimer));

            QuitRound();
        }

        [Fact]
        public void HighScoresTakeALostRoundsTotalAndSaveIt()
        {
            // The one-player table's file, read after each round below.
            string saved = Path.Combine(game.SaveFolder, "highscores1.sav");
            game.Paid(() =>
            {
                game.Choose(0);
                // In paid mode a lost round's 7777 total enters the table under the gamertag Guest
                // and is written to the file as a score element.
                game.EndRound(7777);
                game.Until(g => game.State == "HIGHSCORE");
                Assert.True(game.On(g => game.Get<HighScoreListClass>("highScoreList").highScores
                    .Any(h => h.score == 7777 && h.gamerTag1 == "Guest")));
                Assert.Contains("<score>7777</score>", File.ReadAllText(saved));

                // The table is replaced with an empty one of nine and loaded from the device, so
                // 7777 can only have come from the file.
                game.On(g =>
                {
                    game.Set("highScoreList", new HighScoreListClass(9));
                    Assert.True(g.DoLoadGame(game.Get<StorageDevice>("device")));
                    Assert.Contains(game.Get<HighScoreListClass>("highScoreList").highScores, h => h.score == 7777);
                });

                // The shoulders page between the one-player and two-player tables, and B goes back
                // to the title.
                game.Tap(RightShoulder);
                Assert.Equal("HIGHSCORE2P", game.On(g => game.State));
                game.Tap(LeftShoulder);
                Assert.Equal("HIGHSCORE", game.On(g => game.State));
                game.Tap(B);
                Assert.Equal("TITLESCREEN", game.On(g => game.State));
            });

            // Back in trial mode, a lost 9999 skips the table screen, passing through COOPLOSE to
            // the title, and is neither kept nor written.
            game.Choose(0);
            game.EndRound(9999);
            game.Until(g => game.State == "COOPLOSE");
            game.Until(g => game.State == "TITLESCREEN");
            Assert.False(game.On(g => game.Get<HighScoreListClass>("highScoreList").highScores.Any(h => h.score == 9999)));
            Assert.DoesNotContain("9999", File.ReadAllText(saved));
        }

        /// <summary>
        /// Leaves a round through the pause menu's return to title.
        /// </summary>
        void QuitRound()
        {
            // Start pauses on pad One, and Down then A picks item 1, the return to title.
            game.Tap(Start);
            game.Tap(DPadDown);
            game.Tap(A);
            Assert.Equal("TITLESCREEN", game.On(g => game.State));
        }
    }
}
