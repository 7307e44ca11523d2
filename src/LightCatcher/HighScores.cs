using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LightCatcher
{
    /// <summary>
    /// This class represents a single high score and is responsible for drawing
    /// a high score to the screen in conjunction with the HighScoreListClass.
    /// </summary>
    [Serializable]
    public class HighScoreClass
    {
        [XmlIgnore]
        public Texture2D gamerPic1; ///< Gamerpic loaded (at high scores screen) in Game1.cs
        [XmlIgnore]
        public Texture2D gamerPic2; ///< Only used in 2-player mode; the second Gamerpic for two player high scores
        public String gamerTag1;    ///< The gamertag of player 1 when the high score was made
        public String gamerTag2;    ///< For 2-player scores, keep track of the second player's Gamertag
        public int score;           ///< The score of this specific high score

        /// <summary>
        /// Default constructor
        /// </summary>
        public HighScoreClass()
        {
            this.score = 0;
        }
    }

    /// <summary>
    /// This class represents an XML saved list of HighScoreClass objects on the hard drive.
    /// </summary>
    [Serializable]
    public class HighScoreListClass
    {
        public HighScoreClass[] highScores;     ///< Each specific high score

        /// <summary>
        /// Default Constructor
        /// </summary>
        public HighScoreListClass()
        {
            // Every entry starts with score 0 and null tags, so unused rows draw as 00000000 with
            // no name.
            this.highScores = new HighScoreClass[9];
            for (int x = 0; x < 9; x++)
            {
                this.highScores[x] = new HighScoreClass();
            }
        }

        /// <summary>
        /// Constructor that allows size of list to be changed or overridden.
        /// Currently not in use as only 9 high scores are saved to disk.
        /// </summary>
        /// <param name="listLength">The desired size of the array of high scores</param>
        public HighScoreListClass(int listLength)
        {
            this.highScores = new HighScoreClass[listLength];
            for (int x = 0; x < listLength; x++)
            {
                this.highScores[x] = new HighScoreClass();
            }
        }

        /// <summary>
        /// Add a single player's high score to this list of potential HighScoreClass objects.
        /// </summary>
        /// <param name="pic">The user's gamerpic</param>
        /// <param name="tag">The user's gamertag</param>
        /// <param name="points">The user's score</param>
        /// <returns>Whether the user was able to beat a high score</returns>
        public bool AddHighScore(Texture2D pic, String tag, int points)
        {
            int lowestEntry = 0;                        ///< Indicates which entry in this Class' array has the lowest score
            bool change = false;                        ///< Used to test if more comparisons on all entries need to happen.

            /// Iterate through the array each time we are adding a new one.
            /// The last element always has the lowest score initially.
            for (int x = highScores.Length - 1; x > 0; x--)
            {
                /// If this element has a lower score or equals the other, that index becomes the new 'lowest index'
                /// Default score of 0, so an entry with 0 score's index is guaranteed here.
                if (this.highScores[x].score <= this.highScores[lowestEntry].score)
                    lowestEntry = x;
            }

            /// If there's a high score below what we got to enter, okay, we'll add it individually then.
            if (this.highScores[lowestEntry].score > points)
            {
                return false;       // No high score made. We're done here.
            }

            /// Input the score and gamertag
            this.highScores[lowestEntry].gamerPic1 = pic;
            this.highScores[lowestEntry].gamerTag1 = tag;
            this.highScores[lowestEntry].score = points;

            /// Sort the high scores. Keep going until they're all in order.
            do
            {
                /// Reset the value for this run.
                change = false;

                /// Iterate through the list again.
                for (int x = 0; x < highScores.Length - 1; x++)
                {
                    /// And swap values if the next is higher than the current failing test above,
                    /// and continue the looping.
                    if (highScores[x].score < highScores[x + 1].score)
                    {
                        HighScoreClass KeepScore = highScores[x + 1];
                        highScores[x + 1] = highScores[x];
                        highScores[x] = KeepScore;
                        change = true;
                    }
                }
            } while (change);
            return true;
        }

        /// <summary>
        /// Overloaded version of this same function for 2-player mode
        /// </summary>
        /// <param name="pic1">Gamerpic 1 to use</param>
        /// <param name="pic2">Gamerpic 2 to use</param>
        /// <param name="tag1">Gamertag 1 to use</param>
        /// <param name="tag2">Gamertag 2 to use</param>
        /// <param name="points">High score to use and compare against</param>
        /// <returns>Whether an entry was made or not</returns>
        public bool AddHighScore(Texture2D pic1, Texture2D pic2, String tag1, String tag2, int points)
        {
            int lowestEntry = 0;                        ///< Indicates which entry in this Class' array has the lowest score
            bool change = false;                        ///< Used to test if more comparisons on all entries need to happen.

            /// Iterate through the array each time we are adding a new one.
            /// The last element always has the lowest score initially.
            for (int x = highScores.Length - 1; x > 0; x--)
            {
                /// If this element has a lower score or equals the other, that index becomes the new 'lowest index'
                /// Default score of 0, so an entry with 0 score's index is guaranteed here.
                if (highScores[x].score <= highScores[lowestEntry].score)
                    lowestEntry = x;
            }


            /// If there's a high score below what we got to enter, okay, we'll add it individually then.
            if (highScores[lowestEntry].score > points)
            {
                return false;   // No high score made, we're done here.
            }

            /// Input the score and gamertags for both players
            highScores[lowestEntry].gamerPic1 = pic1;
            highScores[lowestEntry].gamerTag1 = tag1;
            highScores[lowestEntry].gamerPic2 = pic2;
            highScores[lowestEntry].gamerTag2 = tag2;
            highScores[lowestEntry].score = points;

            /// Sort the high scores. Keep going until they're all in order.
            do
            {
                /// Reset the value for this run.
                change = false;

                /// Iterate through the list again
                for (int x = 0; x < highScores.Length - 1; x++)
                {

                    /// And swap values if the next is higher than the current failing test above,
                    /// and continue the looping.
                    if (highScores[x].score < highScores[x + 1].score)
                    {
                        HighScoreClass KeepScore = highScores[x + 1];
                        highScores[x + 1] = highScores[x];
                        highScores[x] = KeepScore;
                        change = true;
                    }
                }
            } while (change);
            return true;
        }

        /// <summary>
        /// Draws the high score list
        /// </summary>
        /// <param name="spriteBatch">The spritebatch to use</param>
        /// <param name="font">The font to write the high scores with</param>
        /// <param name="twoP">Whether we're in 2-player mode</param>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font, bool twoP)
        {
            // Rows are 65 pixels apart starting from 116 (140 minus padding 24), so row 8 is at
            // 636.
            String draw;    ///< Temporary string holder for padding string values

            /// Padding for the high score page
            int startX = 96;
            int startY = 140;
            int rowSpacing = 65;
            int padding = 24;

            /// Standard printing for 1-player mode
            if (!twoP)
            {
                for (int x = 0; x < highScores.Length; x++)
                {
                    /// Only draw narrower entries in 1-player mode.
                    if (this.highScores[x].gamerTag1 != null)
                    {
                        draw = this.highScores[x].gamerTag1;
                        spriteBatch.DrawString(font, draw, new Vector2(startX + padding, ((x * rowSpacing) + startY) - padding),
                                               new Color(220, 0, 0));
                    }

                    /// Always draw the scores
                    draw = this.highScores[x].score.ToString().PadLeft(8, '0');
                    // Scores are right-aligned to x 1160 (1280 - 96 - 64 + 24), assuming a 1280
                    // pixel wide screen; PadLeft gives eight digits, so 1500 shows as 00001500.
                    spriteBatch.DrawString(font, draw, new Vector2(1280 - startX - 64 - font.MeasureString(draw).X + padding,
                                           ((x * rowSpacing) + startY) - padding), Color.LightGray);
                }
            }
            /// 2-player mode drawing
            else
            {
                for (int x = 0; x < highScores.Length; x++)
                {
                    /// Draw with 2 gamertags
                    if (this.highScores[x].gamerTag1 != null && this.highScores[x].gamerTag2 != null)
                    {
                        String dash = "+";
                        draw = this.highScores[x].gamerTag1;
                        spriteBatch.DrawString(font, draw, new Vector2(startX + padding, ((x * rowSpacing) + startY) - padding),
                                               new Color(220, 0, 0));
                        // The plus sign sits 10 pixels after the first tag, and the second tag
                        // another 10 pixels after the sign.
                        spriteBatch.DrawString(font, dash, new Vector2(startX + padding + font.MeasureString(draw).X + 10,
                                               ((x * rowSpacing) + startY) - padding), Color.LightGray);
                        String tag = this.highScores[x].gamerTag2;
                        spriteBatch.DrawString(font, tag, new Vector2(startX + padding + font.MeasureString(draw).X + font.MeasureString(dash).X + 20,
                                               ((x * rowSpacing) + startY) - padding), new Color(0, 0, 220));
                    }

                    /// Always draw the score
                    draw = this.highScores[x].score.ToString().PadLeft(8, '0');
                    spriteBatch.DrawString(font, draw, new Vector2(1280 - startX - 64 - font.MeasureString(draw).X + padding,
                                           ((x * rowSpacing) + startY) - padding), Color.LightGray);
                }
            }
        }
    }
}
