/*
 * Carries one tile's texture ID, size and pixel array from TiledGeometryElement.TransferBitmapData
 * to whatever drains the texture update queue.
 */
namespace Aid.AgriBusNavi.Views
{
    /// <summary>
    /// テクスチャ情報。
    /// </summary>
    public class TiledGeometryTextureInfo
    {
        /// <summary>
        /// テクスチャID
        /// </summary>
        public int ID { get; private set; }


        /// <summary>
        /// 幅。
        /// </summary>
        public int Width { get; private set; }


        /// <summary>
        /// 高さ。
        /// </summary>
        public int Height { get; private set; }


        /// <summary>
        /// ビットマップピクセルバッファ。
        /// </summary>
        public int[] BitmapPixelBuffer { get; private set; }


        /// <summary>
        /// Keeps a reference to the given pixel array, not a copy, so later writes to that array
        /// show through BitmapPixelBuffer.
        /// </summary>
        public TiledGeometryTextureInfo(int id, int width, int height, int[] bitmapPixelBuffer)
        {
            ID = id;
            Width = width;
            Height = height;
            BitmapPixelBuffer = bitmapPixelBuffer;
        }
    }
}
