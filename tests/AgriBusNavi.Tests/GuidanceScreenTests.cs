using Aid.IsoNetwork.VT.View;
using Xunit;

namespace AgriBusNavi.Tests
{
    public class GuidanceScreenTests
    {
        /// <summary>
        /// VT colour codes: 0-15 the standard colours, 16-231 the 6x6x6 cube in steps of 0x33, the rest black.
        /// </summary>
        [Theory]
        [InlineData(0, 0x00, 0x00, 0x00)]
        [InlineData(1, 0xFF, 0xFF, 0xFF)]
        [InlineData(12, 0xFF, 0x00, 0x00)]
        [InlineData(15, 0x00, 0x00, 0x99)]
        [InlineData(16, 0x00, 0x00, 0x00)]
        [InlineData(16 + 36 * 5 + 6 * 2 + 1, 0xFF, 0x66, 0x33)]
        [InlineData(231, 0xFF, 0xFF, 0xFF)]
        [InlineData(240, 0x00, 0x00, 0x00)]
        public void VtColourCodesGiveThePaletteColours(int code, int r, int g, int b)
        {
            var color = VTObjectViewRenderer.GetColorFrom((byte)code);
            Assert.Equal((r, g, b), ((int)color.R, (int)color.G, (int)color.B));
        }
    }
}
