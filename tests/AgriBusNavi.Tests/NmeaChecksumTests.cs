using Aid.Utility;
using Xunit;

namespace AgriBusNavi.Tests
{
    public class NmeaChecksumTests
    {
        [Fact]
        public void ValidSentencePassesAndBrokenOneFails()
        {
            Assert.True(NmeaChecksum.IsChecksumValid("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76"));
            Assert.False(NmeaChecksum.IsChecksumValid("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*77"));
        }
    }
}
