/*
 * Checks the high-score table on its own, without the running game. The table keeps its entries
 * sorted from highest down and holds at most the count given to its constructor. AddHighScore
 * returns whether the score got in, with single-player and two-player overloads.
 */
using System.Linq;
using Xunit;

namespace LightCatcher.Tests
{
    public class HighScoreListTests
    {
        static int[] Scores(HighScoreListClass list)
        {
            return list.highScores.Select(h => h.score).ToArray();
        }

        [Fact]
        public void ScoresGoInInOrderAndOneBelowTheLowestIsRefused()
        {
            HighScoreListClass list = new HighScoreListClass(3);
            Assert.True(list.AddHighScore(null, "a", 100));
            Assert.True(list.AddHighScore(null, "b", 300));
            Assert.True(list.AddHighScore(null, "c", 200));
            Assert.Equal(new[] { 300, 200, 100 }, Scores(list));

            // The table is full at 300, 200 and 100, so 50, below the lowest, is refused.
            Assert.False(list.AddHighScore(null, "d", 50));
            // 250 goes in between 300 and 200 and pushes 100 out; each gamertag stays with its own
            // score.
            Assert.True(list.AddHighScore(null, "e", 250));
            Assert.Equal(new[] { 300, 250, 200 }, Scores(list));
            Assert.Equal(new[] { "b", "e", "c" }, list.highScores.Select(h => h.gamerTag1));
        }

        [Fact]
        public void TwoPlayerScoresKeepBothGamertags()
        {
            HighScoreListClass list = new HighScoreListClass(2);
            Assert.True(list.AddHighScore(null, null, "red", "blue", 500));
            Assert.True(list.AddHighScore(null, null, "one", "two", 900));
            // 400 is below both entries of a full table of two.
            Assert.False(list.AddHighScore(null, null, "low", "lower", 400));

            Assert.Equal(new[] { 900, 500 }, Scores(list));
            Assert.Equal("two", list.highScores[0].gamerTag2);
            Assert.Equal("blue", list.highScores[1].gamerTag2);
        }
    }
}
