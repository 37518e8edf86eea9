/*
 * Tests SqlInjectDetection. Check flags SQL keywords in any case, and characters such as quotes
 * and semicolons, and Filter strips them from the text.
 */
using DalvaRix.Database;
using Xunit;

namespace DalvaRix.Tests
{
    public class SqlInjectDetectionTests
    {
        [Fact]
        public void Check_FindsKeywordsAndCharacters()
        {
            Assert.False(SqlInjectDetection.Check("Hello World"));
            Assert.True(SqlInjectDetection.Check("1 or 1"));
            Assert.True(SqlInjectDetection.Check("drop table users"));
            Assert.True(SqlInjectDetection.Check("x'"));
            Assert.True(SqlInjectDetection.Check("a;b"));
            // "selection" contains "select" but is not flagged, so keywords only match as whole
            // words.
            Assert.False(SqlInjectDetection.Check("selection"));
            Assert.True(SqlInjectDetection.Check("DROP TABLE users"));
        }

        [Fact]
        public void Filter_RemovesDangerousText()
        {
            Assert.Equal("a  11 ", SqlInjectDetection.Filter(" a' or 1=1; -- "));
            Assert.Equal("  from users", SqlInjectDetection.Filter("select * from users"));
            Assert.Equal("plain", SqlInjectDetection.Filter("plain"));
            Assert.Equal("  from users", SqlInjectDetection.Filter("SELECT * from users"));
            // Keywords inside longer words, such as or and and within Gordon, ordered and candy,
            // are left untouched.
            Assert.Equal("Gordon ordered candy", SqlInjectDetection.Filter("Gordon ordered candy"));
        }
    }
}
