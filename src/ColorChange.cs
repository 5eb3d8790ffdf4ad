/*
 * Extension that parses a hex color string, with an optional leading '#', as RRGGBB or RRGGBBAA
 * into a Unity Color.
 */
using UnityEngine;

public static class ColorChange
{
    public static Color ToColor(this string color)
    {
        if (color.StartsWith("#", System.StringComparison.InvariantCulture))
            color = color.Substring(1);

        //check if has alpha
        if (color.Length == 6)
            color += "FF";

        // Six digits get "FF" appended, so "#FF8000" becomes FF8000FF, giving r=1, g≈0.502, b=0,
        // a=1.
        uint hex = System.Convert.ToUInt32(color, 16);
        float r = ((hex & 0xff000000) >> 0x18) / 255.0f;
        float g = ((hex & 0x00ff0000) >> 0x10) / 255.0f;
        float b = ((hex & 0x0000ff00) >> 0x8) / 255.0f;
        float a = ((hex & 0x000000ff) >> 0x0) / 255.0f;

        return new Color(r, g, b, a);
    }
}
