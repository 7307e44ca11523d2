/*
 * Checks the game's front end: the press-start screen and the save files written at start-up,
 * title menu movement with and without trial mode, the how-to-play and credits screens, the
 * title-safe overlay, and quitting. Each test drives the shared game only through the fixture,
 * whose On, Tap and Until calls block until the game thread has run them. An assertion right after
 * a Tap therefore sees the frame that handled the press. Quitting ends the game for every later
 * test, so the class is ordered by QuitLastOrderer.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static LightCatcher.Tests.GameFixture;

namespace LightCatcher.Tests
{
    /// <summary>
    /// One test a job, each driving the shared running game with the pads and leaving it on the
    /// title screen. The class is split over several files, one per part of the game.
    /// </summary>
    [Collection("Game")]
    [TestCaseOrderer("LightCatcher.Tests.QuitLastOrderer", "LightCatcher.Tests")]
    public partial class GameTests
    {
        /// <summary>
        /// The one fixture xunit shares across the "Game" collection; these tests and those in the
        /// class's other files all drive this same Game1.
        /// </summary>
        readonly GameFixture game;

        public GameTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void StartOnThePressStartScreenOpensTheTitleAndStartUpWroteBothTables()
        {
            // Forces the press-start state whatever the previous test left behind; Set turns the
            // string into the gamestate enum member.
            game.On(g => game.Set("gamestate", "GAMEINIT"));
            // Two frames with no input must leave the state unchanged.
            game.Frames(2);
            Assert.Equal("GAMEINIT", game.On(g => game.State));
            // The with expression zeroes the window position, so only the 1280 by 720 client size
            // is compared, wherever the window was placed.
            Assert.Equal(new Rectangle(0, 0, 1280, 720), game.On(g => g.Window.ClientBounds with { X = 0, Y = 0 }));
            Assert.Equal(MediaState.Playing, game.On(g => MediaPlayer.State));

            // Tap presses on one step and releases on the next, so the press has been handled by
            // the time it returns.
            game.Tap(Start);

            Assert.Equal("TITLESCREEN", game.On(g => game.State));
            // The table files are checked only once the game has stopped trying to get a storage
            // device; both then exist under SaveFolder.
            game.Until(g => !game.Get<bool>("tryToGetDevice"));
            Assert.True(File.Exists(Path.Combine(game.SaveFolder, "highscores1.sav")));
            Assert.True(File.Exists(Path.Combine(game.SaveFolder, "highscores2.sav")));
        }

        [Fact]
        public void TitleMenuMovesAndSkipsTheHighScoresInTrialMode()
        {
            // ToTitle also sets selectedItem to 0, so the moves below start from the top item.
            game.ToTitle();
            Menu menu = game.On(g => game.Get<Menu>("titleMenu"));

            // Up from item 0 stays at 0, because the selection stops at the top.
            game.Tap(DPadUp);
            Assert.Equal(0, game.On(g => menu.selectedItem));
            game.Tap(DPadDown);
            game.Tap(DPadDown);
            Assert.Equal(2, game.On(g => menu.selectedItem));
            // From 2, one Down lands on 4: item 3, the high scores, is skipped while IsTrialMode
            // keeps its default of true.
            game.Tap(DPadDown);
            Assert.Equal(4, game.On(g => menu.selectedItem));
            game.Tap(DPadUp);
            Assert.Equal(2, game.On(g => menu.selectedItem));

            // Paid turns trial mode off for the body and back on afterwards, even when an
            // assertion inside fails.
            game.Paid(() =>
            {
                // With trial mode off, item 3 can be reached.
                game.Tap(DPadDown);
                Assert.Equal(3, game.On(g => menu.selectedItem));
                game.Tap(A);
                Assert.Equal("HIGHSCORE", game.On(g => game.State));
                game.Tap(Back);
                Assert.Equal("TITLESCREEN", game.On(g => game.State));
            });
        }

        [Fact]
        public void HowToPlayOpensFromTheTitleAndReturns()
        {
            // From item 0, two Downs and A open item 2, the how-to-play screen.
            game.Choose(2);
            Assert.Equal("HOWTOPLAY", game.On(g => game.State));
            game.Frames(3);

            game.Tap(B);

            Assert.Equal("TITLESCREEN", game.On(g => game.State));
        }

        [Fact]
        public void CreditsOpenWithXAndReturn()
        {
            game.ToTitle();
            // X opens the credits straight from the title, whatever item is highlighted.
            game.Tap(X);
            Assert.Equal("CREDITS", game.On(g => game.State));
            game.Frames(3);

            game.Tap(A);

            Assert.Equal("TITLESCREEN", game.On(g => game.State));
        }

        [Fact]
        public void TitleSafeOverlayDrawsYellowBetweenTheAreasAndRedOutside()
        {
            game.ToTitle();
            // The overlay is added for this test only and removed before the checks, so it does
            // not stay on the shared game.
            SafeZoneComponent zone = game.On(g =>
            {
                SafeZoneComponent added = new SafeZoneComponent(g);
                g.Components.Add(added);
                return added;
            });
            game.Frames(3);
            game.On(g =>
            {
                g.Components.Remove(zone);
                // 0.8 of 1280 by 720 is 1024 by 576, centred: (1280 - 1024) / 2 = 128 and (720 -
                // 576) / 2 = 72.
                Assert.Equal(new Rectangle(128, 72, 1024, 576), SafeZone.GetTitleSafeArea(g.GraphicsDevice, .8f));
                Color[] safe = new Color[1280 * 720], fail = new Color[1280 * 720];
                ((Texture2D)FieldOf(typeof(SafeZoneComponent), "safeZoneTexture").GetValue(zone)).GetData(safe);
                ((Texture2D)FieldOf(typeof(SafeZoneComponent), "failZoneTexture").GetValue(zone)).GetData(fail);
                // Texture pixels are indexed row * 1280 + column; (100, 100) lies left of the safe
                // area's x of 128 and is yellow, the centre (640, 360) is clear, and the corner
                // (10, 10) is coloured only in the red texture.
                Assert.Equal(new Color(255, 255, 0, 150), safe[100 * 1280 + 100]);
                Assert.Equal(Color.Transparent, safe[360 * 1280 + 640]);
                Assert.Equal(Color.Transparent, safe[10 * 1280 + 10]);
                Assert.Equal(new Color(255, 0, 0, 150), fail[10 * 1280 + 10]);
                Assert.Equal(Color.Transparent, fail[100 * 1280 + 100]);
            });
        }

        [Fact]
        public void QuitOnTheTitleEndsTheGame()
        {
            // Item 4, the last title item, quits; Run then returns and the fixture sets Exited.
            game.Choose(4);

            Assert.True(game.Exited.Wait(10000));
        }
    }
}
