using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LightCatcher
{
    /// <summary>
    /// The menu item's MenuItem class is used to determine how the items are drawn on
    /// the screen in our ingame menus. This specific class handles two-state menu choices
    /// </summary>
    class ToggleMenu : MenuItem
    {
        /// <summary>
        /// secondSprite is drawn whenever toggle is false.
        /// </summary>
        public Texture2D secondSprite;  ///< The sprite to use when this ToggleMenu is toggles to its second state
        public bool toggle;             ///< Indicates which state this ToggleMenu is currently in
        
        /// <summary>
        /// This constructor takes in two sprites and uses one for an alternate state
        /// </summary>
        /// <param name="tex">Sprite to show on the 'normal' state of this ToggleMenu</param>
        /// <param name="tex2">Sprite to show for the 'toggled' state of this ToggleMenu</param>
        /// <param name="Index">Which menu item slot this ToggleMenu item will take up on its parent menu screen</param>
        public ToggleMenu(Texture2D tex, Texture2D tex2, int Index) : base(tex, Index)
        {
            this.secondSprite = tex2;
            // A new toggle item starts in its first state, which shows sprite; secondSprite is
            // shown only after an odd number of DoToggle calls.
            this.toggle = true;
        }

        public void DoToggle()
        {
            this.toggle = !this.toggle;
        }
    }
}
