using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LightCatcher
{
    /// <summary>
    /// This is a class representing a single MenuItem on the screen, like a main
    /// menu or pause menu.
    /// </summary>
    class MenuItem
    {
        public Texture2D sprite;    ///< The sprite to use for this menu choice
        public Vector2 pos;         ///< Position to draw the sprite
        public Vector2 center;      ///< Center of the sprite for rotations
        public float scale;         ///< Scale to show the sprite and scale about the sprite's center
        public Color color;         ///< Sprite tint used (probably don't need this)
        public int dying;           ///< Determines which choice the user selectec on this menu item
        /// <summary>
        /// index must equal this item's slot in Menu.menuItems, because Menu.Draw compares it with
        /// selectedItem to pick the highlighted item.
        /// </summary>
        public int index;           ///< The index of this menu item relative to the Menu class. Used for mouse testing
        public bool alive;          ///< Whether this menu item can be selected; otherwise it is drawn faded
        public bool disabled;       ///< Used in our Menu class to disable test detection on this menu item

        /// <summary>
        /// Basic constructor to initialize the object on a menu screen.
        /// </summary>
        /// <param name="tex">The texture to use for this MenuItem</param>
        /// <param name="Index">The index in the Menu class for mouseTesting locations.</param>
        public MenuItem(Texture2D tex, int Index)
        {
            // pos is drawn as the sprite's centre because center is passed as the origin, so menu
            // positions name the middle of each item.
            pos = Vector2.Zero;
            sprite = tex;
            center = new Vector2(( sprite.Width / 2 ), (sprite.Height / 2));
            scale = 1;
            color = Color.White;
            // -1 means nothing has been chosen on this item yet.
            dying = -1;
            this.index = Index;
            alive = true;
            this.disabled = false;
        }
    }
}
