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

        /// <summary>
        /// A task record's points are saved with their section states and read back with them, so
        /// the guidance map can draw the sections of a record it fetches.
        /// </summary>
        [Fact]
        public void TaskRecordPointsKeepTheirSectionStatesThroughTheBlob()
        {
            var shape = new Aid.GeoInfo.Points();
            var sections0 = shape.AddNumericAttributeInfo("SectionStatusList0", "", "0", "");
            var sections3 = shape.AddNumericAttributeInfo("SectionStatusList3", "", "0", "");
            var point = shape.AddNew(new Aid.GeoInfo.LatLonPoint(35.0, 139.0, 0));
            shape.SetNumericAttributeValue(point, sections0, 0b1011);
            shape.SetNumericAttributeValue(point, sections3, 0b0100);

            byte[] blob = Aid.AgriBusConnect.FirestoreUtility.GetTaskRecordItemsGeometriesBlob(new System.Collections.Generic.List<Aid.GeoInfo.GeoPoint> { point }, shape);
            var document = new Aid.AgriBusNavi.TaskRecordItemGeoDocument { GeoPointsBytes = blob };

            Assert.Equal(0b1011, document.GeoPoints[0].SectionStatusList0);
            Assert.Equal(0, document.GeoPoints[0].SectionStatusList1);
            Assert.Equal(0b0100, document.GeoPoints[0].SectionStatusList3);
        }
    }
}
