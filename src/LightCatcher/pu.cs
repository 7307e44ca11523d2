using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace LightCatcher
{
    /// <summary>
    /// An enum to hold potential power up situations
    /// </summary>
    public enum pu
    {
        /// <summary>
        /// NONE comes first, so it is the zero value a pu field starts with.
        /// </summary>
        NONE,
        GRAVITYUP,
        LIGHTUP,
        HOTUP
    }
}
