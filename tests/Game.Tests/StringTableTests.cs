/*
 * Writes a four-line table and checks that text follows the first space. One quote pair around the
 * text is stripped, and a later duplicate key wins. A missing key reads as "null=" plus the key,
 * and a missing file gives false.
 */
using System.IO;
using Game;
using Xunit;

namespace Game.Tests
{
    public class StringTableTests
    {
        [Fact]
        public void LoadsKeyTextLinesStrippingOneQuotePairAndMarksMissingKeys()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "Title \"Hello world\"", "nospace", "Tip a \"b\"", "Title Later" });
            var table = new StringTable();

            Assert.True(table.LoadFromFile(path));
            Assert.Equal("Later", table.GetString("Title"));
            Assert.Equal("a \"b\"", table.GetString("Tip"));
            Assert.Equal("null=nospace", table.GetString("nospace"));
            Assert.False(table.LoadFromFile(path + ".missing"));
        }
    }
}
