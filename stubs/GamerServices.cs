// Stand-in for the console's gamer services (sign-in, profiles, the Guide and the marketplace),
// which MonoGame does not have. Nobody is signed in unless a test signs a gamer in, the game
// stays in trial mode unless a test's own call turns it off, and the marketplace buys nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// No purchase can be made here, so the game is in trial mode; only a test sets this.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// No Guide dialog is ever drawn over the game.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is no marketplace to open; nothing is bought and trial mode stays on.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// The selector picks the one storage device, this machine's disk, at once.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        internal static IAsyncResult Complete<T>(T value, AsyncCallback callback, object state)
        {
            Task<T> task = new Task<T>(s => value, state);
            task.RunSynchronously();
            if (callback != null)
                callback(task);
            return task;
        }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        readonly GamerProfile profile;

        protected Gamer(string gamertag, Texture2D gamerPicture)
        {
            Gamertag = gamertag;
            profile = new GamerProfile(gamerPicture);
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; private set; }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object state)
        {
            return Guide.Complete(profile, callback, state);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return ((Task<GamerProfile>)result).Result;
        }
    }

    /// <summary>
    /// A profile signed in on one pad; a test adds it to Gamer.SignedInGamers.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public SignedInGamer(string gamertag, PlayerIndex playerIndex, Texture2D gamerPicture)
            : base(gamertag, gamerPicture)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive { get; set; }

        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInGamerCollection : List<SignedInGamer>
    {
        /// <summary>
        /// The gamer signed in on that pad, or null when nobody is.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return Find(gamer => gamer.PlayerIndex == index); }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; set; }
    }

    public class GamerProfile
    {
        public GamerProfile(Texture2D gamerPicture)
        {
            GamerPicture = gamerPicture;
        }

        public Texture2D GamerPicture { get; private set; }
    }

    /// <summary>
    /// The console pumped its gamer services through this component; here there is nothing to pump.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
