/*
 * Converts between Unity Colors and hue, saturation and value, with hue in degrees and saturation
 * and value from 0 to 1. ColorFromHSV splits the hue circle into six 60-degree sectors and builds
 * the RGB triple from the sector and the position inside it. ColorToHSV goes the other way and
 * reports a hue of -1 for black and greys, where hue has no meaning.
 */
using UnityEngine;

public class HSVColor {

    public static Color ColorFromHSV(float h, float s, float v, float a = 1) {
        // With zero saturation the hue is ignored and the result is a grey of brightness v.
        if (s == 0) return new Color(v, v, v, a);

        float sector = h / 60f; // sector 0 to 5
        int i = (int)sector;
        // For h = 90, s = 1, v = 1 the sector is 1.5, so i = 1 and f = 0.5, giving p = 0 and q =
        // 0.5; case 1 then yields (0.5, 1, 0).
        float f =  sector - i; // get frac from sector

        float p = v * ( 1 - s );
        float q = v * ( 1 - s * f );
        float t = v * ( 1 - s * ( 1 - f ) );

        Color color = new Color(0, 0, 0, a);

        switch(i) {
            case 0:
                color.r = v;
                color.g = t;
                color.b = p;
                break;

            case 1:
                color.r = q;
                color.g = v;
                color.b = p;
                break;

            case 2:
                color.r = p;
                color.g = v;
                color.b = t;
                break;

            case 3:
                color.r = p;
                color.g = q;
                color.b = v;
                break;

            case 4:
                color.r = t;
                color.g = p;
                color.b = v;
                break;

            // Sector 5, hues from 300 to 360 degrees, lands here.
            default:
                color.r = v;
                color.g = p;
                color.b = q;
                break;
        }

        return color;
    }

    public static void ColorToHSV(Color color, out float h, out float s, out float v) {
        float min = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
        float max = Mathf.Max(Mathf.Max(color.r, color.g), color.b);
        float delta = max - min;

        v = max;

        // Black has no saturation or hue; returning early also avoids dividing by a zero max.
        if(!Mathf.Approximately(max, 0)) {
            s = delta / max;
        }
        else {
            s = 0;
            h = -1;
            return;
        }

        // Equal channels mean a grey, whose zero delta would otherwise be divided by below.
        if(Mathf.Approximately(min, max)) {
            v = max;
            s = 0;
            h = -1;
            return;
        }

        // Hue starts as a position from -1 to 5 in sector units, chosen by the strongest channel:
        // pure green (0, 1, 0) gives 2, which becomes 120 degrees.
        if(color.r == max) {
            h = (color.g - color.b) / delta;
        }
        else if(color.g == max) {
            h = 2f + (color.b - color.r) / delta;
        }
        else {
            h = 4f + (color.r - color.g) / delta;
        }

        h = h * 60;

        // Red-dominant colors with more blue than green come out negative: (1, 0, 0.5) gives -30
        // degrees, wrapped to 330.
        if(h < 0) {
            h = h + 360f;
        }
    }

}
