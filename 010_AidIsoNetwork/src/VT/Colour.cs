/*
 * Maps a virtual terminal colour code to a newly allocated R, G, B byte array, so callers may
 * change the array. The first 16 codes index the fixed table, codes 16 to 231 are computed as a
 * 6×6×6 grid, and every higher code gives zeros.
 */
namespace Aid.IsoNetwork.VT
{
    /// <summary>
    /// 仮想端末の標準カラーパレット（ISO 11783-6）です。
    /// </summary>
    public static class Colour
    {
        /// <summary>
        /// 0～15 の基本16色。
        /// </summary>
        private static readonly byte[,] StandardColours =
        {
            { 0x00, 0x00, 0x00 }, { 0xFF, 0xFF, 0xFF }, { 0x00, 0x99, 0x00 }, { 0x00, 0x99, 0x99 },
            { 0x99, 0x00, 0x00 }, { 0x99, 0x00, 0x99 }, { 0x99, 0x99, 0x00 }, { 0xCC, 0xCC, 0xCC },
            { 0x99, 0x99, 0x99 }, { 0x00, 0x00, 0xFF }, { 0x00, 0xFF, 0x00 }, { 0x00, 0xFF, 0xFF },
            { 0xFF, 0x00, 0x00 }, { 0xFF, 0x00, 0xFF }, { 0xFF, 0xFF, 0x00 }, { 0x00, 0x00, 0x99 },
        };

        /// <summary>
        /// 色コードから R, G, B の順の3バイトを取得します。
        /// 16～231 は R, G, B を 0x33 刻みの6段階で並べた色、232～255 は黒です。
        /// </summary>
        public static byte[] GetColour( byte vtColourCode )
        {
            if ( vtColourCode < 16 )
                return new byte[] { StandardColours[vtColourCode, 0], StandardColours[vtColourCode, 1], StandardColours[vtColourCode, 2] };
            if ( vtColourCode < 232 ) {
                int index = vtColourCode - 16;
                // The offset index splits into base-6 digits for R, G and B, each scaled by 0x33.
                // For code 100 the index is 84: 84 / 36 = 2 gives R 0x66, 14 % 6 = 2 gives G 0x66,
                // and 84 % 6 = 0 gives B 0x00.
                return new byte[] { (byte)( index / 36 * 0x33 ), (byte)( index / 6 % 6 * 0x33 ), (byte)( index % 6 * 0x33 ) };
            }
            return new byte[] { 0x00, 0x00, 0x00 };
        }
    }
}
