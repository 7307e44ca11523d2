/*
 * Returns the centred rectangle covering the given fraction of the device's viewport, caching each
 * result by fraction, so the viewport is read only on the first call for each value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

public static class SafeZone
{
    public static Rectangle GetTitleSafeArea(GraphicsDevice device, float percent)
    {
        if (prevValues.ContainsKey(percent))
            return prevValues[percent];

        var ret = new Rectangle(device.Viewport.X, device.Viewport.Y, device.Viewport.Width, device.Viewport.Height);

        // For 0.8 on 1280 by 720 the edge is 0.1, giving (128, 72, 1024, 576).
        float edge = (1 - percent) / 2;

        ret.X = (int)System.Math.Round(edge * ret.Width);
        ret.Y = (int)System.Math.Round(edge * ret.Height);
        ret.Width = (int)(percent * ret.Width);
        ret.Height = (int)(percent * ret.Height);

        prevValues.Add(percent, ret);

        return ret;
    }

    static Dictionary<float, Rectangle> prevValues = new Dictionary<float, Rectangle>();
}
