/*
 * Exercises three utilities: checking and appending NMEA checksums, a converter that buffers raw
 * bytes and hands back whole text lines, and a decoder that turns tab-indented text into nested
 * dictionaries. The converter facts feed bytes in pieces, and across Clear, then read lines with
 * GetNextLine, which returns an empty string when no complete line is waiting. Each fact builds
 * its own objects, so no state is shared between tests.
 */
using System.Collections.Generic;
using System.Text;
using Aid.Utility;
using Xunit;

namespace AgriBusNavi.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void NmeaChecksumIsCheckedAndAppended()
        {
            // A trailing CRLF after the checksum still validates.
            Assert.True(NmeaChecksum.IsChecksumValid("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76\r\n"));
            // Lowercase hex digits in the checksum are accepted.
            Assert.True(NmeaChecksum.IsChecksumValid("$PAID,Z*6a"));
            // The same sentence with its last checksum digit changed must fail.
            Assert.False(NmeaChecksum.IsChecksumValid("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*77"));
            // A lone start marker with no body or star must be rejected without throwing.
            Assert.False(NmeaChecksum.IsChecksumValid("$"));
            // AddChecksum appends the star and digits, giving the valid sentence above without its
            // CRLF.
            Assert.Equal("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76",
                NmeaChecksum.AddChecksum("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,"));
        }

        [Fact]
        public void ByteStreamIsSplitIntoLinesAcrossAppends()
        {
            var converter = new BytesToLineStringConverter();
            var bytes = Encoding.ASCII.GetBytes("$GPGSA,A*00\r\n$GPRMC,1");
            // The first 10 bytes stop inside the first sentence, so no line is complete yet.
            converter.AppendByteArray(bytes, 0, 10);
            Assert.Equal(string.Empty, converter.GetNextLine());
            converter.AppendByteArray(bytes, 10, bytes.Length - 10);
            // The second sentence ends with a bare LF, which also terminates a line.
            converter.AppendByteArray(Encoding.ASCII.GetBytes("23*11\n"));
            Assert.Equal("$GPGSA,A*00", converter.GetNextLine());
            Assert.Equal("$GPRMC,123*11", converter.GetNextLine());
            // An empty string, not null, signals that no whole line is buffered.
            Assert.Equal(string.Empty, converter.GetNextLine());
            // A line of the full line length is kept whole.
            var longLine = "STR;" + new string('M', BytesToLineStringConverter.DefaultLineStringLength - 4);
            converter.AppendByteArray(Encoding.ASCII.GetBytes(longLine + "\r\n"));
            Assert.Equal(longLine, converter.GetNextLine());
        }

        [Fact]
        public void EmptyLineAfterTheRingOfLinesWrapsIsEmpty()
        {
            var converter = new BytesToLineStringConverter(16, 4);
            // All three lines are read before more bytes arrive, so the next lines reuse the slots
            // the earlier ones held.
            converter.AppendByteArray(Encoding.ASCII.GetBytes("$OLD1\r\n$OLD2\r\n$OLD3\r\n"));
            Assert.Equal(new[] { "$OLD1", "$OLD2", "$OLD3" }, new[] { converter.GetNextLine(), converter.GetNextLine(), converter.GetNextLine() });
            // The empty line takes the first slot again.
            converter.AppendByteArray(Encoding.ASCII.GetBytes("$X1\r\n\r\n$X2\r\n"));
            Assert.Equal(new[] { "$X1", "", "$X2" }, new[] { converter.GetNextLine(), converter.GetNextLine(), converter.GetNextLine() });
        }

        [Fact]
        public void EmptyLineRightAfterClearIsEmpty()
        {
            var converter = new BytesToLineStringConverter();
            converter.AppendByteArray(Encoding.ASCII.GetBytes("SOURCETABLE 200 OK\r\n"));
            Assert.Equal("SOURCETABLE 200 OK", converter.GetNextLine());
            converter.Clear();
            // The CRLF right after Clear must yield an empty line before the next entry.
            converter.AppendByteArray(Encoding.ASCII.GetBytes("\r\nSTR;MP01\r\n"));
            Assert.Equal(new[] { "", "STR;MP01" }, new[] { converter.GetNextLine(), converter.GetNextLine() });
        }

        [Fact]
        public void NestedValuesAreRestoredFromIndentedTsv()
        {
            var text = "Polygon\r\n\tPoints\r\n\t\tLat\tLon\r\n\t\t35.1\t139.2\r\n\tName\r\nNext\r\n\tId\r\n\t\t7\t8\r\n";
            // Each tab of indent nests one level deeper. A key with indented rows maps to a
            // dictionary that holds those rows, under the same key, as a list of string arrays.
            var top = TabSeparatedValuesHandler.DecodeTsvStringToRestore(text, 0);

            var polygon = (Dictionary<string, object>)top["Polygon"];
            var rows = (List<object>)((Dictionary<string, object>)polygon["Points"])["Points"];
            Assert.Equal(new[] { "Lat", "Lon" }, (string[])rows[0]);
            Assert.Equal(new[] { "35.1", "139.2" }, (string[])rows[1]);
            // A key with nothing indented under it becomes an empty dictionary.
            Assert.Empty((Dictionary<string, object>)polygon["Name"]);
            // A key after an empty key one level deeper is a sibling of the first key, not its child.
            Assert.False(polygon.ContainsKey("Next"));
            var id = (Dictionary<string, object>)((Dictionary<string, object>)top["Next"])["Id"];
            Assert.Equal(new[] { "7", "8" }, (string[])((List<object>)id["Id"])[0]);
        }
    }
}
