/*
 * Checks that LCID 0x409, English (United States), and 0x7C04 both resolve to US.
 */
using Xunit;

namespace Mellaza.Tests
{
    public class LangIniParserTests
    {
        [Fact]
        public void EnglishIsUSAndAnUnlistedLCIDFallsBackToUS()
        {
            Assert.Equal("US", LangIniParser.GetLang(0x409));
            Assert.Equal("US", LangIniParser.GetLang(0x7C04));
        }
    }
}
