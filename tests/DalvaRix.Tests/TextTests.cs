/*
 * Tests StringFormater, which measures text by display width: in these cases a Latin letter counts
 * one unit and a Chinese character counts two.
 */
using DalvaRix.Text;
using Xunit;

namespace DalvaRix.Tests
{
    public class StringFormaterTests
    {
        [Fact]
        public void Wrap_BreaksByDisplayWidth()
        {
            // Wrap inserts <br /> every 2 width units, so each Chinese character fills a line on
            // its own, and null gives an empty string.
            Assert.Equal("ab<br />cd<br />e", StringFormater.Wrap("abcde", 2));
            Assert.Equal("中<br />文<br />ab", StringFormater.Wrap("中文ab", 2));
            Assert.Equal(string.Empty, StringFormater.Wrap(null, 2));
        }

        [Fact]
        public void CutStrLeftRight_KeepTheDisplayWidth()
        {
            Assert.Equal("abc...", StringFormater.CutStr("abcdef", 3, "..."));
            Assert.Equal("ab", StringFormater.CutStr("ab", 3, "..."));
            // Width 3 fits 中 (2) but not 中文 (4), so the cut keeps one character and adds the
            // ellipsis. Text already within the width, like ab, comes back unchanged.
            Assert.Equal("中…", StringFormater.CutStr("中文字", 3, "…"));
            Assert.Equal("中文…", StringFormater.Left("中文字", 4, "…"));
            Assert.Equal("..cd", StringFormater.Right("abcd", 2, ".."));
            // Right keeps the rightmost characters that fit the width: 文 takes 2 of the 3 units,
            // and adding 中 would exceed it.
            Assert.Equal("..文", StringFormater.Right("中文", 3, ".."));
            Assert.Equal("abc", StringFormater.Right("abc", 5, ".."));
        }

        [Fact]
        public void IsHalfWord()
        {
            Assert.True(StringFormater.IsHalfWord("a"));
            Assert.False(StringFormater.IsHalfWord("中"));
        }
    }
}
