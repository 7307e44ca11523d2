using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LightCatcher
{
    /// <summary>
    /// This class represents an entire menu of MenuItems on a screen
    /// </summary>
    class Menu
    {
        public MenuItem[] menuItems;    ///< An array of MenuItems contained on this menu
        public int selectedItem;        ///< This indicates which of the MenuItems the user currently selected
        public bool alive;              ///< Whether or not this menu is alive
        public int totalItems;          ///< A running tally of how many MenuItems we have now

        /// <summary>
        /// Constructor to set up our Menu with a certain number of MenuItems.
        /// </summary>
        /// <param name="numItems">The number of MenuItems this menu can hold</param>
        public Menu(int numItems)
        {
            selectedItem = 0;
            alive = false;
            // Slots stay null until filled by AddItem; Draw visits every slot, so a menu must be
            // filled to numItems before it is drawn.
            menuItems = new MenuItem[numItems];
        }

        /// <summary>
        /// Add a normal MenuItem by passing a sprite.
        /// </summary>
        /// <param name="tex">The texture to use for the sprite of our MenuItem</param>
        /// <param name="position">Position on the screen to show this MenuItem</param>
        /// <param name="scale">Scale of this MenuItem's sprite</param>
        public void AddItem(Texture2D tex, Vector2 position, float scale)
        {
            // Every item takes its index from the running count, which keeps index equal to its
            // array slot; adding more than numItems items throws IndexOutOfRangeException.
            this.menuItems[totalItems] = new MenuItem(tex, totalItems);
            menuItems[totalItems].pos = position;
            menuItems[totalItems].scale = scale;
            totalItems++;
        }

        /// <summary>
        /// Add a ToggleMenu item by passing two sprites and letting that object
        /// handle toggles
        /// </summary>
        /// <param name="tex">Sprite to use in the normal state for this item</param>
        /// <param name="tex2">Sprite to use for the alt. state for this item</param>
        /// <param name="position">Position of this MenuItem on the screen</param>
        /// <param name="scale">Scale of this item's sprite</param>
        public void AddItem(Texture2D tex, Texture2D tex2, Vector2 position, float scale)
        {
            this.menuItems[totalItems] = new ToggleMenu(tex, tex2, totalItems);
            menuItems[totalItems].pos = position;
            menuItems[totalItems].scale = scale;
            totalItems++;
        }

        /// <summary>
        /// This is used to allow our users to move the cursor down a menu, but to for sure
        /// pick up items on the menu that are not disabled by design
        /// </summary>
        /// <returns>Whether the user was able to move the cursor selection down</returns>
        public bool MoveSelectionDown()
        {
            // The search looks at most 19 items past the current one and skips any that are not
            // alive or are disabled; on failure the selection stays where it was.
            for (int x = 1; x < 20; x++)
            {
                if (this.selectedItem + x < this.totalItems &&
                    this.menuItems[selectedItem + x].alive &&
                    !this.menuItems[selectedItem + x].disabled)
                {
                    selectedItem += x;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This is used to allow our users to move the cursor up a menu, but to for sure
        /// pick up items on the menu that are not disabled by design
        /// </summary>
        /// <returns>Whether the user was able to move the cursor selection up</returns>
        public bool MoveSelectionUp()
        {
            // The search looks at most 19 items above the current one, stopping at index 0; dead
            // and disabled items are skipped.
            for (int x = 1; x < 20; x++)
            {
                if (this.selectedItem - x > -1 &&
                    this.menuItems[selectedItem - x].alive &&
                    !this.menuItems[selectedItem - x].disabled)
                {
                    selectedItem -= x;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This draws all of our MenuItems to the screen.
        /// </summary>
        /// <param name="spriteBatch">The spriteBatch object to use when drawing this to the screen</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            ToggleMenu toggle;              ///< We use this to check what kind of MenuItem we have
            foreach (MenuItem menuItem in this.menuItems)
            {
                // Disabled items are not drawn at all, while items that are not alive are drawn at
                // alpha 50.
                if (!menuItem.disabled)
                {
                    /// Yes, if this is the selected item, yellow draw
                    if (menuItem.index == this.selectedItem)
                    {
                        /// A toggle menu item that has a toggle
                        if (menuItem is ToggleMenu)
                        {
                            toggle = (ToggleMenu)menuItem;

                            if (toggle.toggle)
                                spriteBatch.Draw(toggle.sprite, menuItem.pos, null, Color.Yellow, 0, menuItem.center,
                                                 menuItem.scale * 1.2f, 0, 0);
                            else
                                spriteBatch.Draw(toggle.secondSprite, menuItem.pos, null, Color.Yellow, 0,
                                                 menuItem.center, menuItem.scale * 1.2f, 0, 0);
                        }
                        else
                        {
                            spriteBatch.Draw(menuItem.sprite, menuItem.pos, null, Color.Yellow, 0, menuItem.center,
                                             menuItem.scale * 1.2f, 0, 0);
                        }
                    }
                    else
                    {
                        /// A toggle item that is not toggled
                        if (menuItem is ToggleMenu)
                        {
                            toggle = (ToggleMenu)menuItem;

                            if (toggle.toggle)
                            {
                                if (menuItem.alive)
                                    spriteBatch.Draw(toggle.sprite, menuItem.pos, null, Color.White, 0, menuItem.center,
                                                    menuItem.scale, 0, 0);
                                else
                                    spriteBatch.Draw(toggle.sprite, menuItem.pos, null, new Color(255, 255, 255, 50), 0,
                                                    menuItem.center, menuItem.scale, 0, 0);
                            }
                            else
                            {
                                if (menuItem.alive)
                                    spriteBatch.Draw(toggle.secondSprite, menuItem.pos, null, Color.White, 0,
                                                    menuItem.center, menuItem.scale, 0, 0);
                                else
                                    spriteBatch.Draw(toggle.secondSprite, menuItem.pos, null, new Color(255, 255, 255, 50),
                                                    0, menuItem.center, menuItem.scale, 0, 0);
                            }
                        }
                        else
                        {
                            if (menuItem.alive)
                                spriteBatch.Draw(menuItem.sprite, menuItem.pos, null, Color.White, 0, menuItem.center,
                                                menuItem.scale, 0, 0);
                            else                            
                                spriteBatch.Draw(menuItem.sprite, menuItem.pos, null, new Color(255, 255, 255, 50), 0,
                                                 menuItem.center, menuItem.scale, 0, 0);
                        }
                    }
                }
            }
        }
    
    }
}
