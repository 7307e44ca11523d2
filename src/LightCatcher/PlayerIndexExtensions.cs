using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace LightCatcher
{
    /// <summary>
    /// Checks if the user is able to buy the game right now
    /// </summary>
    public static class PlayerIndexExtensions
    {
        /// <summary>
        /// We're only allowed to let people buy the game if they meet some requirements
        /// </summary>
        /// <param name="player">The user playing the game</param>
        /// <returns>True if all requirements are met</returns>
        public static bool CanBuyGame(this PlayerIndex player)
        {
            /// If player is signed in to a gamertag
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            // A null entry means no profile is signed in on that controller, which rules out
            // purchase before Live status or privileges can be checked.
            if (gamer == null)
                return false;

            /// And said gamertag is logged in to xbox live
            if (!gamer.IsSignedInToLive)
                return false;

            /// And that gamertag is allowed to purchases on live
            if (!gamer.Privileges.AllowPurchaseContent)
                return false;

            /// Then they are allowed to purchase the game!
            return true;
        }
    }
}
