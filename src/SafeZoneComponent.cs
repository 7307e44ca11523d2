/*
 * Draws a full-screen overlay for checking layout near the screen edges. At load it builds two
 * viewport-sized textures from SafeZone's 80 and 90 percent areas: one tints the band between the
 * two areas yellow, the other tints everything outside the 90 percent area red. Each Draw puts
 * both over the whole screen after everything else.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

/// <summary>
/// Draws yellow and red highlights for the title-safe and fail zones of a
/// display for testing purposes.
/// </summary>
public class SafeZoneComponent : DrawableGameComponent
{
    private SpriteBatch spriteBatch;
    private Texture2D safeZoneTexture;
    private Texture2D failZoneTexture;

    public SafeZoneComponent(Game game) : base(game)
    {
        // Draw on top of everything else.
        DrawOrder = Int32.MaxValue; 
    }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(GraphicsDevice);

        int width = GraphicsDevice.Viewport.Width;
        int height = GraphicsDevice.Viewport.Height;

        safeZoneTexture = new Texture2D(GraphicsDevice, width, height,
                                   false, SurfaceFormat.Color);

        failZoneTexture = new Texture2D(GraphicsDevice, width, height,
                                   false, SurfaceFormat.Color);

        Color[] safeData = new Color[width * height];
        Color[] failData = new Color[width * height];

        Rectangle safe = SafeZone.GetTitleSafeArea(GraphicsDevice, .8f);
        Rectangle fail = SafeZone.GetTitleSafeArea(GraphicsDevice, .9f);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                int index = y * width + x;
                // A pixel inside the 80 percent area stays clear, one between the two areas turns
                // yellow at alpha 150, and one outside both is left to the red texture.
                safeData[index] = safe.Contains(x, y) ? Color.Transparent :
                    fail.Contains(x, y) ? new Color(255, 255, 0, 150) : Color.Transparent;
                failData[index] = fail.Contains(x, y) ? Color.Transparent : new Color(255, 0, 0, 150);
            }
        }

        safeZoneTexture.SetData(safeData);
        failZoneTexture.SetData(failData);

        base.LoadContent();
    }

    public override void Draw(GameTime gameTime)
    {
        // Non-premultiplied blending lets the alpha 150 tints show the game underneath.
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        spriteBatch.Draw(safeZoneTexture, Vector2.Zero, Color.White);
        spriteBatch.Draw(failZoneTexture, Vector2.Zero, Color.White);
        spriteBatch.End();

        base.Draw(gameTime);
    }
}
