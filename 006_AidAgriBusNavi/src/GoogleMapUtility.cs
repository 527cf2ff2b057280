/*
 * Converts a real-world working width in metres into a line width in screen pixels for a map.
 */
using System;

namespace Aid.AgriBusNavi
{
    public static class GoogleMapUtility
    {
        public static float GetLineWidth(float workWidth, float zoom,
            double latitude, float density)
        {
            // Google Maps でのラインの描画幅はズームレベルによって台形補間されているように見えるが、
            // 合っているか疑わしい。よってここでは単純に画面倍率から求める。

            double mapPixelScale = 156543.03392 * Math.Cos(latitude * Math.PI / 180.0) / Math.Pow(2.0, zoom); // [m/pixel]
            // Dividing the width by metres per pixel gives map pixels, which density then scales
            // to screen pixels.
            return (float)(workWidth / mapPixelScale * density);
        }
    }
}
