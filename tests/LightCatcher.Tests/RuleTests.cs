/*
 * Checks the rules that the rounds rest on, directly against game objects rather than through the
 * pads. Covered are wire particle scoring by colour and their flight to a box, menu skipping, the
 * sound instance pool, vibration replacement, purchase checks, loading the save files, and round
 * outcomes. Code that needs graphics or audio runs inside On, on the game's thread. Most objects
 * are built fresh from the loaded particle texture, so the round state is left alone; the outcome
 * test sets Game1 fields and resets them in finally.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using static LightCatcher.Tests.GameFixture;

namespace LightCatcher.Tests
{
    /// <summary>
    /// The rules the jobs rest on, run on the game's thread where they need its graphics or audio.
    /// </summary>
    public partial class GameTests
    {
        /// <summary>
        /// Full-channel colours used for wire particle mixes: each channel is 0 or 255.
        /// </summary>
        static readonly Color Red = new Color(255, 0, 0), Yellow = new Color(255, 255, 0), Green = new Color(0, 255, 0),
            Cyan = new Color(0, 255, 255), Blue = new Color(0, 0, 255), Magenta = new Color(255, 0, 255);

        /// <summary>
        /// A set of three wire particles of one owner, friends of each other, as QueueWireParticles links them.
        /// </summary>
        static wireParticle[] WireSet(Texture2D tex, playerObj owner, Vector2[] targets, Color[] colors, byte[] powerIndexes)
        {
            // Three particles, each with its own colour and power index, linked cyclically:
            // particle i's friends are i + 1 and i + 2 mod 3, so set[2] has set[0] and set[1].
            wireParticle[] set = Enumerable.Range(0, 3).Select(i =>
                new wireParticle(tex, owner, 0, targets[i]) { color = colors[i], powerIndex = powerIndexes[i] }).ToArray();
            for (int i = 0; i < 3; i++)
                set[i].friends = new[] { set[(i + 1) % 3], set[(i + 2) % 3] };
            return set;
        }

        [Fact]
        public void WireParticlesScoreByTheirColourMix()
        {
            game.On(g =>
            {
                Texture2D tex = game.Get<Texture2D>("particleTex");
                // phase is private on wireParticle, so it is set through reflection.
                FieldInfo phase = FieldOf(typeof(wireParticle), "phase");
                int Award(pu mode, Color a, byte ia, Color b, byte ib, Color c, byte ic, int lastPhase = 5)
                {
                    // A new owner each call starts at score 0, so its score afterwards is this one
                    // award.
                    playerObj owner = new playerObj(tex);
                    wireParticle[] set = WireSet(tex, owner, new Vector2[3], new[] { a, b, c }, new[] { ia, ib, ic });
                    // All three at phase 5 score; with the last one at 4 the set scores nothing,
                    // as the final case shows.
                    phase.SetValue(set[0], 5);
                    phase.SetValue(set[1], 5);
                    phase.SetValue(set[2], lastPhase);
                    // Calling MoveToBox on the first particle is enough to score the whole set.
                    set[0].MoveToBox(mode);
                    return owner.score;
                }

                // Three of one colour score by their shared index: 4 gives 1000, 3 gives 700, 2
                // gives 500 and 1 gives 300.
                Assert.Equal(1000, Award(pu.NONE, Red, 4, Red, 4, Red, 4));
                Assert.Equal(1000, Award(pu.NONE, Yellow, 4, Yellow, 4, Yellow, 4));
                Assert.Equal(700, Award(pu.NONE, Cyan, 3, Cyan, 3, Cyan, 3));
                Assert.Equal(500, Award(pu.NONE, Magenta, 2, Magenta, 2, Magenta, 2));
                Assert.Equal(300, Award(pu.NONE, Blue, 1, Blue, 1, Blue, 1));
                // A full trio, red, green and blue or yellow, cyan and magenta, scores 2000.
                Assert.Equal(2000, Award(pu.NONE, Red, 4, Green, 3, Blue, 1));
                Assert.Equal(2000, Award(pu.NONE, Yellow, 4, Cyan, 3, Magenta, 2));
                // These mixed sets each score by the index two of the three share: 3 gives 700, 2
                // gives 500, 1 gives 300.
                Assert.Equal(700, Award(pu.NONE, Green, 3, Cyan, 3, Magenta, 2));
                Assert.Equal(500, Award(pu.NONE, Magenta, 2, Magenta, 2, Blue, 1));
                Assert.Equal(300, Award(pu.NONE, Blue, 1, Blue, 1, Magenta, 2));
                // LIGHTUP doubles the award: 1000 becomes 2000 and 2000 becomes 4000.
                Assert.Equal(2000, Award(pu.LIGHTUP, Red, 4, Red, 4, Red, 4));
                Assert.Equal(4000, Award(pu.LIGHTUP, Red, 4, Green, 3, Blue, 1));
                Assert.Equal(0, Award(pu.NONE, Red, 4, Red, 4, Red, 4, lastPhase: 4));
            });
        }

        [Fact]
        public void WireParticlesTravelToEitherBoxScoreOnceAndDieAtTheLamp()
        {
            game.On(g =>
            {
                Texture2D tex = game.Get<Texture2D>("particleTex");
                foreach (bool red in new[] { true, false })
                {
                    // The owner sits at x 640, with its lamp on the left at x 101 for the red run
                    // or on the right at x 1171.
                    playerObj owner = new playerObj(tex) { pos = new Vector2(640, 617) };
                    owner.lamp = new obj_t(tex) { pos = red ? new Vector2(101, 475) : new Vector2(1171, 475) };
                    // Each box's three targets straddle its centre: 84, 124 and 104 average 104 on
                    // the red side, and 1154, 1194 and 1174 average 1174 on the other.
                    Vector2[] targets = red
                        ? new[] { new Vector2(84, 570), new Vector2(124, 570), new Vector2(104, 600) }
                        : new[] { new Vector2(1154, 570), new Vector2(1194, 570), new Vector2(1174, 600) };
                    wireParticle[] set = WireSet(tex, owner, targets, new[] { Blue, Blue, Blue }, new byte[] { 1, 1, 1 });
                    // Released as SpawnWireParticle releases them, then moved as UpdateParticle moves them.
                    foreach (wireParticle w in set)
                    {
                        w.velocity.Y = 5;
                        w.scale = .5f;
                    }

                    // Runs at most 2000 frames, stopping as soon as every particle has dying set
                    // to 1.
                    for (int frame = 0; frame < 2000 && set.Any(w => w.dying != 1); frame++)
                    {
                        foreach (wireParticle w in set)
                        {
                            // Each frame adds velocity first and then lets MoveToBox steer, in
                            // that order.
                            w.pos += w.velocity;
                            w.MoveToBox(pu.NONE);
                        }
                    }

                    // All three must die at the lamp, lined up on the box's middle x within a
                    // pixel or so of the lamp's y of 475, and three blues of index 1 score 300
                    // only once.
                    Assert.All(set, w => Assert.Equal(1, w.dying));
                    Assert.All(set, w => Assert.Equal(red ? 104 : 1174, w.pos.X));
                    Assert.All(set, w => Assert.InRange(w.pos.Y, 474, 477));
                    Assert.Equal(300, owner.score);
                }
            });
        }

        [Fact]
        public void MenuSelectionSkipsDeadAndDisabledItemsAndStopsAtTheEnds()
        {
            game.On(g =>
            {
                Texture2D tex = game.Get<Texture2D>("particleTex");
                // Four items; item 1 is dead and item 2 disabled, so only 0 and 3 can be picked.
                Menu menu = new Menu(4);
                for (int i = 0; i < 4; i++)
                    menu.AddItem(tex, Vector2.Zero, 1);
                menu.menuItems[1].alive = false;
                menu.menuItems[2].disabled = true;

                // Up from item 0 returns false, since the top has been reached.
                Assert.False(menu.MoveSelectionUp());
                // Down skips the dead and disabled items, going from 0 straight to 3.
                Assert.True(menu.MoveSelectionDown());
                Assert.Equal(3, menu.selectedItem);
                Assert.False(menu.MoveSelectionDown());
                Assert.Equal(3, menu.selectedItem);
                // Up skips them back the same way, from 3 to 0.
                Assert.True(menu.MoveSelectionUp());
                Assert.Equal(0, menu.selectedItem);
            });
        }

        [Fact]
        public void SoundInstancesRefusePastTheirSizeAndReuseStoppedOnes()
        {
            game.On(g =>
            {
                // A pool of at most two playing instances of the bump sound.
                SFXInstance sound = new SFXInstance(game.Get<SoundEffect>("bump"), 2);
                Assert.True(sound.Play());
                Assert.True(sound.Play());
                // With both instances playing, a third Play is refused.
                Assert.False(sound.Play());

                SoundEffectInstance first = sound.instance[0];
                // Once the first instance is stopped, the next Play reuses that same object at
                // index 0 and starts it again.
                first.Stop();
                Assert.True(sound.Play());
                Assert.Same(first, sound.instance[0]);
                Assert.Equal(SoundState.Playing, first.State);
            });
        }

        [Fact]
        public void VibrationIsReplacedOnlyByALongerOneOrAStop()
        {
            game.On(g =>
            {
                playerObj player = new playerObj(game.Get<Texture2D>("particleTex"));
                // A shorter rumble of 5 over one of 10 is ignored, a longer one of 20 replaces it,
                // and all zeros stops it, leaving the timer at 0.
                player.SetVibration(1, 1, 10);
                player.SetVibration(1, 1, 5);
                Assert.Equal(10, player.vibrationTimer);
                player.SetVibration(1, 1, 20);
                Assert.Equal(20, player.vibrationTimer);
                player.SetVibration(0, 0, 0);
                Assert.Equal(0, player.vibrationTimer);
            });
        }

        [Fact]
        public void BuyingNeedsTheServiceAndThePurchasePrivilege()
        {
            // A gamer on pad Three, where no virtual pad is attached, with no picture.
            SignedInGamer gamer = new SignedInGamer("Buyer", PlayerIndex.Three, null);
            game.On(g =>
            {
                // The static sign-in list is shared, so the gamer is added only for this check and
                // removed in finally.
                Gamer.SignedInGamers.Add(gamer);
                try
                {
                    // The privilege alone, without being signed in to Live, is refused, and so is
                    // being signed in to Live without the privilege.
                    gamer.Privileges.AllowPurchaseContent = true;
                    Assert.False(PlayerIndex.Three.CanBuyGame());
                    gamer.IsSignedInToLive = true;
                    gamer.Privileges.AllowPurchaseContent = false;
                    Assert.False(PlayerIndex.Three.CanBuyGame());
                }
                finally
                {
                    Gamer.SignedInGamers.Remove(gamer);
                }
            });
        }

        [Fact]
        public void LoadingWithATableFileMissingOrDamagedFailsAndKeepsTheTables()
        {
            string first = Path.Combine(game.SaveFolder, "highscores1.sav"), second = Path.Combine(game.SaveFolder, "highscores2.sav");
            game.On(g =>
            {
                HighScoreListClass before = game.Get<HighScoreListClass>("highScoreList");
                // A null device cannot load.
                Assert.False(g.DoLoadGame(null));
                // With the second table's file moved away, loading fails even though the first
                // file is there; finally puts it back for later tests.
                File.Move(second, second + ".away");
                try
                {
                    Assert.False(g.DoLoadGame(game.Get<StorageDevice>("device")));
                }
                finally
                {
                    File.Move(second + ".away", second);
                }
                // Neither failed load replaced the game's table object.
                Assert.Same(before, game.Get<HighScoreListClass>("highScoreList"));
            });

            // A damaged file fails the same way, and the start-up's load writes both tables again.
            File.WriteAllText(first, "<HighScoreListClass><highScores>");
            // The first file now holds unclosed XML, and the load fails.
            game.On(g => Assert.False(g.DoLoadGame(game.Get<StorageDevice>("device"))));
            game.On(g =>
            {
                // As at start-up.
                game.Set("device", null);
                // With the device cleared and tryToGetDevice set, the game gets the device again
                // on its next frames; after that a load succeeds, so the damaged file has been
                // written again.
                game.Set("tryToGetDevice", true);
            });
            game.Until(g => !game.Get<bool>("tryToGetDevice"));
            Assert.True(game.On(g => g.DoLoadGame(game.Get<StorageDevice>("device"))));
        }

        [Fact]
        public void RoundOutcomesFollowTheClockAndWhoseScoresCount()
        {
            game.ToTitle();
            game.On(g =>
            {
                // CheckTimeAndScore is private, so it is called through reflection.
                MethodInfo check = typeof(Game1).GetMethod("CheckTimeAndScore", BindingFlags.Instance | BindingFlags.NonPublic);
                // Sets every field the check reads, runs it once and returns the state;
                // coopPointLimit goes back to 15000 after each call, because a co-op win raises
                // it.
                string Outcome(string type, bool twoplayer, int time, int score0, int score1)
                {
                    game.Set("gamestate", "GAME");
                    game.Set("gametype", type);
                    game.Set("twoplayer", twoplayer);
                    game.Set("timeLeft", time);
                    game.Player(0).score = score0;
                    game.Player(1).score = score1;
                    check.Invoke(g, null);
                    game.Set("coopPointLimit", 15000);
                    return game.State;
                }

                try
                {
                    // Five ticks left with 20000 is still GAME, so a co-op round is decided only
                    // when the clock reaches 0.
                    Assert.Equal("GAME", Outcome("COOPTIME", false, 5, 20000, 0));
                    // In two-player co-op both scores count, 7000 + 8000 = 15000 and a win; alone,
                    // only player one's 7000 counts, and the round is lost.
                    Assert.Equal("COOPWIN", Outcome("COOPTIME", true, 0, 7000, 8000));
                    Assert.Equal("COOPLOSE", Outcome("COOPTIME", false, 0, 7000, 8000));
                    // In VSPOINT, 15000 ends the match with 50 ticks still left, and equal scores
                    // give P1WIN; at 0 with 14000 the match goes on.
                    Assert.Equal("P1WIN", Outcome("VSPOINT", true, 50, 15000, 15000));
                    Assert.Equal("GAME", Outcome("VSPOINT", true, 0, 14000, 0));
                }
                finally
                {
                    // Resets the state, the fade, the new-high-score flag and every player's score
                    // and total, so the next test starts from a plain title screen.
                    game.Set("gamestate", "TITLESCREEN");
                    game.Set("screenFading", false);
                    game.Set("newHighScore", false);
                    foreach (playerObj p in game.Get<playerObj[]>("players"))
                        p.score = p.totalScore = 0;
                }
            });
        }
    }
}
