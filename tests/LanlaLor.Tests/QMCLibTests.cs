/*
 * Tests QMCLib's quote escaping, its number encoding, its bridge check and its page fetch. The
 * bridge check compares reflected method lists of three nested classes with those of
 * ZensaDexJSInterfaceDefinition. The fetch goes to EchoServer.
 */
using Xunit;

namespace LanlaLor.Tests
{
    public class QMCLibTests
    {
        [Fact]
        public void EscapeQuotesMakesALineSafeForAJsString()
        {
            // The double quote, single quote and backslash each gain a backslash in the expected
            // text, and the \r\n pair becomes two spaces.
            string line = "a\"b'c\\d\r\ne";

            Assert.Equal("'a\\\"b\\'c\\\\d  e'", QMCLib.EscapeQuotes(line));
            Assert.Equal("a\\\"b\\'c\\\\d  e", QMCLib.EscapeQuotes(line, addQuotes: false));
        }

        [Fact]
        public void EncryptGivesAKnownEncodingThatDecryptReverses()
        {
            // Two characters give two numbers joined by a comma.
            Assert.Equal("195,196", QMCLib.Encrypt("ab"));
            Assert.Equal("ab", QMCLib.Decrypt("195,196"));
            // The round trip also covers non-ASCII letters and punctuation.
            Assert.Equal("Zensa Dex: ü, ¿?", QMCLib.Decrypt(QMCLib.Encrypt("Zensa Dex: ü, ¿?")));
        }

        // A platform's bridge with every method of the definition.
        class FullBridge : ZensaDex.ZensaDexJSInterfaceDefinition { }

        /// <summary>
        /// Only two methods, and no tie to the definition, so the check fails.
        /// </summary>
        class PartialBridge
        {
            public string test(string data) { return data; }
            public void log(string data) { }
        }

        // Reflection lists this class's own navigate before the hidden one, so the check meets it first.
        class OtherSignatureBridge : ZensaDex.ZensaDexJSInterfaceDefinition
        {
            public new string navigate(string url, string callback) { return ""; }
        }

        [Fact]
        public void ClassHasMinimalsChecksTheBridgeAgainstTheDefinition()
        {
            // GetMethods also lists the inherited object methods on both sides.
            var minimals = typeof(ZensaDex.ZensaDexJSInterfaceDefinition).GetMethods();

            Assert.True(QMCLib.ClassHasMinimals(typeof(FullBridge).GetMethods(), minimals));
            Assert.False(QMCLib.ClassHasMinimals(typeof(PartialBridge).GetMethods(), minimals));
            Assert.False(QMCLib.ClassHasMinimals(typeof(OtherSignatureBridge).GetMethods(), minimals));
        }

        [Fact]
        public async Task GetUrlGivesThePageText()
        {
            string page = await QMCLib.GetUrl(EchoServer.Url + "page");

            Assert.Contains(" GET /page\n", page);
        }
    }
}
