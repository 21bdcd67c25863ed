/*
 * Checks that byte counts convert to MB or GB rounding any partial unit up, and that 1 MB is
 * 1048576 bytes.
 */
using Xunit;

namespace Mellaza.Tests
{
    public class UnitConvertTests
    {
        [Fact]
        public void PartialUnitsRoundUp()
        {
            Assert.Equal(0, UnitConvert.ByteToMB(0));
            Assert.Equal(1, UnitConvert.ByteToMB(1));
            // 1048577 is one byte over 1 MB, so it rounds up to 2.
            Assert.Equal(2, UnitConvert.ByteToMB(1048577));
            Assert.Equal(1, UnitConvert.ByteToGB(1));
            Assert.Equal(1048576, UnitConvert.MBToByte(1));
        }
    }
}
