/*
 * Tests the two-player flow through the game fixture: joining and leaving the menu, toggling the
 * mode, setting the point limit, coop and versus rounds, catcher collisions, gamer profiles and
 * the buy prompt. Each test drives the game with pad taps and stick input, then reads or sets game
 * state inside game.On and polls it with game.Until. The helpers at the end reach the two-player
 * menu, join both pads, pick a mode and start a round, or fill a catcher until it drains. Most
 * tests finish with game.ToTitle so the next one starts from the title screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static LightCatcher.Tests.GameFixture;

namespace LightCatcher.Tests
{
    public partial class GameTests
    {
        [Fact]
        public void TwoPlayerMenuJoinsLeavesTogglesAndSetsTheLimit()
        {
            Menu menu = EnterTwoPlayerMenu();
            // Takes the second player before joining, so the same object is checked after it signs
            // in and after B signs it out.
            playerObj second = game.Player(1);
            JoinBoth();
            // Item 4 only turns alive once the second pad has joined, and pressing B on that pad
            // hides it again.
            Assert.True(game.On(g => second.signedIn && second.playerIndex == PlayerIndex.Two && menu.menuItems[4].alive));
            game.Tap(B, 1);
            Assert.False(game.On(g => second.signedIn || menu.menuItems[4].alive));

            ToggleMenu mode = (ToggleMenu)menu.menuItems[0];
            game.Tap(DPadRight);
            Assert.True(game.On(g => mode.toggle));

            game.Paid(() =>
            {
                game.Tap(DPadRight);
                Assert.False(game.On(g => mode.toggle));
                game.Tap(DPadDown);
                game.Tap(DPadRight);
                game.Tap(DPadDown);
                // Down, Right, Down moves past item 1 to item 2, the point-limit entry.
                Assert.Equal(2, game.On(g => menu.selectedItem));

                // Sets the limit and returns the same number in one step on the game side, so the
                // tracking value matches it from the first polled frame.
                int last = game.On(g => { game.Set("vsPointLimit", 796000); return 796000; });
                game.Button(0, DPadRight, true);
                game.Until(g =>
                {
                    int limit = game.Get<int>("vsPointLimit");
                    // While Right is held, each polled frame the limit either stays or rises by
                    // exactly 1000, so 796000 takes four steps to reach 800000.
                    Assert.True(limit == last || limit == last + 1000);
                    last = limit;
                    return limit == 800000;
                });
                // Thirty more frames with Right still held must leave the limit at 800000, which
                // makes it the top of the range.
                game.Frames(30);
                Assert.Equal(800000, game.On(g => game.Get<int>("vsPointLimit")));
                game.Button(0, DPadRight, false);

                // Lowers the limit to 15000 before leaving the menu.
                game.On(g => game.Set("vsPointLimit", 15000));
                // From item 2, Up and Left act on item 1, and a second Up and Left act on item 0,
                // the mode toggle.
                game.Tap(DPadUp);
                game.Tap(DPadLeft);
                game.Tap(DPadUp);
                game.Tap(DPadLeft);
                Assert.True(game.On(g => mode.toggle && ((ToggleMenu)menu.menuItems[1]).toggle));
            });

            game.ToTitle();
        }

        [Fact]
        public void TwoPlayerCoopDrainsBothStacksIntoTheRedBoxAndScoresTogether()
        {
            StartTwoPlayerGame(false, false);
            // With neither versus nor points chosen, the menu starts a coop game, and the second
            // player shows up alive without its own box.
            Assert.Equal("COOPTIME", game.On(g => game.Get("gametype").ToString()));
            playerObj second = game.Player(1);
            Assert.True(game.On(g => second.alive && !second.box.alive));

            // In coop both catchers drain toward the same box, so every target of the second
            // player's wire particles lies left of x = 500.
            Assert.True(DrainTargets(second).All(t => t.X < 500));

            // Two rounds ended with 8000 and 8000 give a coop win on the first round and a loss on
            // the second, and the game then returns to the two-player menu.
            game.EndRound(8000, 8000);
            game.Until(g => game.State == "COOPWIN");
            game.Until(g => game.State == "GAME");
            game.EndRound(8000, 8000);
            game.Until(g => game.State == "COOPLOSE");
            game.Until(g => game.State == "TWOPPLAYERMENU");
            game.ToTitle();
        }

        [Fact]
        public void VersusTimeDrainsIntoEachBoxAndEndsInAWinOrADraw()
        {
            game.Paid(() =>
            {
                StartTwoPlayerGame(true, false);
                Assert.Equal("VSTIME", game.On(g => game.Get("gametype").ToString()));
                // In versus the second player's stack drains into its own box at x 500 or more.
                Assert.True(DrainTargets(game.Player(1)).All(t => t.X >= 500));

                game.EndRound(1000, 2000);
                game.Until(g => game.State == "P2WIN");
                game.Frames(20);
                // Twenty frames after player two wins, at least one live particle has scale .1 and
                // a color with full blue and no red.
                Assert.True(game.On(g => game.Get<obj_t[]>("particleList")
                    .Any(p => p.alive && p.scale == .1f && p.color.B == 255 && p.color.R == 0)));
                game.Until(g => game.State == "TWOPPLAYERMENU");

                StartTwoPlayerGame(true, false);
                // Equal scores of 3000 end the versus time round in a draw.
                game.EndRound(3000, 3000);
                game.Until(g => game.State == "DRAW");
                game.Until(g => game.State == "TWOPPLAYERMENU");
            });
            game.ToTitle();
        }

        [Fact]
        public void VersusPointsEndsWhenAPlayerReachesTheLimit()
        {
            game.Paid(() =>
            {
                StartTwoPlayerGame(true, true);
                Assert.Equal("VSPOINT", game.On(g => game.Get("gametype").ToString()));

                // 14000 keeps the round in GAME for three frames; setting player two to 15000 ends
                // it with P2WIN.
                game.On(g => game.Player(0).score = 14000);
                game.Frames(3);
                Assert.Equal("GAME", game.On(g => game.State));
                game.On(g => game.Player(1).score = 15000);
                game.Until(g => game.State == "P2WIN");
                game.Until(g => game.State == "TWOPPLAYERMENU");
            });
            game.ToTitle();
        }

        [Fact]
        public void BumpingCatchersBounceApart()
        {
            StartTwoPlayerGame(false, false);
            playerObj first = game.Player(0), second = game.Player(1);

            // Pushes the first stick right and the second left so the catchers drive into each
            // other.
            game.Stick(LeftX, 1, 0);
            game.Stick(LeftX, -1, 1);
            game.Until(g => first.velocity.X > 0 && second.velocity.X < 0);
            // After contact both velocities flip to a speed of at least 3 while the first catcher
            // stays on the left, and both pads get a vibration timer.
            game.Until(g => first.velocity.X <= -3 && second.velocity.X >= 3 && first.pos.X < second.pos.X);
            Assert.True(game.On(g => first.vibrationTimer > 0 && second.vibrationTimer > 0));
            game.Stick(LeftX, 0, 0);
            game.Stick(LeftX, 0, 1);

            QuitRound();
        }

        [Fact]
        public void GamerProfilesShowASignedInGamerAndAGuest()
        {
            // The texture is made on the game side because it needs the graphics device.
            Texture2D picture = game.On(g => new Texture2D(g.GraphicsDevice, 64, 64));
            SignedInGamer gamer = new SignedInGamer("Tester", PlayerIndex.One, picture);
            game.On(g => Gamer.SignedInGamers.Add(gamer));
            playerObj first = game.Player(0), second = game.Player(1);
            try
            {
                EnterTwoPlayerMenu();
                JoinBoth();
                // Waits at most 200 for the first player's profile to load.
                game.Until(g => first.profile != null, 200);
                Assert.True(game.On(g => first.signedInGamer.Gamertag == "Tester" && first.profile.GamerPicture == picture));
                Assert.Null(game.On(g => second.signedInGamer));
            }
            finally
            {
                // Removes the gamer and clears the profile so later tests see no signed-in gamer.
                game.On(g =>
                {
                    Gamer.SignedInGamers.Remove(gamer);
                    first.signedInGamer = null;
                    first.profile = null;
                });
            }
            game.ToTitle();
        }

        [Fact]
        public void BuyRefusesWithoutPurchaseRightsAndAsksTheMarketplaceWithThem()
        {
            game.ToTitle();
            SFXInstance refusal = game.On(g => game.Get<SFXInstance>("SFXMenuBad"));
            // Clears the refusal sound's instances so a non-null slot 0 shows it played after the
            // tap.
            game.On(g => Array.Clear(refusal.instance));
            game.Tap(Y, 1);
            Assert.NotNull(game.On(g => refusal.instance[0]));

            // This gamer is signed in to Live and may purchase content.
            SignedInGamer buyer = new SignedInGamer("Buyer", PlayerIndex.One, null) { IsSignedInToLive = true };
            buyer.Privileges.AllowPurchaseContent = true;
            game.On(g => { Array.Clear(refusal.instance); Gamer.SignedInGamers.Add(buyer); });
            try
            {
                game.Tap(Y);
                // With purchase rights, pressing Y plays no refusal sound, and the game stays in
                // trial mode.
                Assert.Null(game.On(g => refusal.instance[0]));
                Assert.True(game.On(g => Guide.IsTrialMode));
            }
            finally
            {
                game.On(g => Gamer.SignedInGamers.Remove(buyer));
            }
        }

        Menu EnterTwoPlayerMenu()
        {
            game.Choose(1);
            Assert.Equal("TWOPPLAYERMENU", game.On(g => game.State));
            return game.On(g =>
            {
                Menu menu = game.Get<Menu>("twoPlayerMenu");
                // Resets the selection to item 0 so the taps in callers count from the top.
                menu.selectedItem = 0;
                return menu;
            });
        }

        void JoinBoth()
        {
            // Start is tapped only for a pad whose player is not signed in yet.
            if (!game.On(g => game.Player(0).signedIn))
                game.Tap(Start, 0);
            if (!game.On(g => game.Player(1).signedIn))
                game.Tap(Start, 1);
        }

        /// <summary>
        /// Starts a two-player game from the menu with the pad: coop, or versus on time or points.
        /// </summary>
        void StartTwoPlayerGame(bool versus, bool points)
        {
            Menu menu = EnterTwoPlayerMenu();
            JoinBoth();
            // Right on item 0 turns on versus, Down moves to item 1, and a further Right there
            // picks points over time.
            if (versus)
            {
                game.Tap(DPadRight);
                game.Tap(DPadDown);
                if (points)
                    game.Tap(DPadRight);
            }
            // Moves down until item 4 is selected, the entry that A then uses to start the round.
            while (game.On(g => menu.selectedItem) != 4)
                game.Tap(DPadDown);
            game.Tap(A);
            Assert.Equal("GAME", game.On(g => game.State));
        }

        /// <summary>
        /// Fills a catcher's stack and gives the box targets of the wire particles it queues.
        /// </summary>
        Vector2[] DrainTargets(playerObj player)
        {
            // Feeds the catcher each frame until it starts draining, then returns the targets of
            // its live wire particles.
            game.Until(g => { game.Feed(player); return player.draining; });
            return game.On(g => game.Get<obj_t[]>("particleList").OfType<wireParticle>()
                .Where(w => w.owner == player && w.alive).Select(w => w.target).ToArray());
        }
    }
}
