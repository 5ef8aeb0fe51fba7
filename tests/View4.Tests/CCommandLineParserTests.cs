using Xunit;

namespace IXRIRIO.View4.Tests
{
    public class CCommandLineParserTests
    {
        [Fact]
        public void valueAndFlagSwitchesAreReadWithoutCaseAndTheFileIsTheLastPlainArgument()
        {
            // "/DB" and "/Save" each take the next argument as their value. "/PDLG" sets both
            // print flags, and "second.tro" replaces "first.tro".
            CCommandLineParser tmpParser = new CCommandLineParser(new[] { "first.tro", "/DB", "Family\\Valve:2", "/R", "/Save", "Out.TRO", "/PDLG", "second.tro" });
            Assert.Equal("Family\\Valve", tmpParser.moduleKey);
            Assert.Equal("2", tmpParser.version);
            Assert.True(tmpParser.read);
            Assert.False(tmpParser.write);
            Assert.Equal("Out.TRO", tmpParser.saveFileName);
            Assert.True(tmpParser.print);
            Assert.True(tmpParser.printWithDialog);
            Assert.Equal("second.tro", tmpParser.fileName);
        }

        [Fact]
        public void aValueIsNeverTakenAsSwitchOrFileAndTheLaterValueWins()
        {
            // The first "/export" takes "/r" as its value, so read stays false. The second
            // "/export" then replaces it with "x.xml", and no plain argument is left for fileName.
            CCommandLineParser tmpParser = new CCommandLineParser(new[] { "/export", "/r", "/export", "x.xml", "/s" });
            Assert.Equal("x.xml", tmpParser.exportFileName);
            Assert.False(tmpParser.read);
            Assert.True(tmpParser.invisible);
            Assert.Null(tmpParser.fileName);
        }

        [Fact]
        public void aValueSwitchGivenLastReadsAsAbsent()
        {
            // "/l" has no argument after it, so language stays null, while "/e" alone turns on
            // invisible mode.
            CCommandLineParser tmpParser = new CCommandLineParser(new[] { "/e", "/l" });
            Assert.Null(tmpParser.language);
            Assert.True(tmpParser.invisible);
        }

        [Fact]
        public void keyAndLevelAreSplitAtTheFirstColon()
        {
            // Only the first colon splits, so the version "1:2" and the password "pa:ss" keep
            // their later colons. Without a colon both parts are null.
            CCommandLineParser tmpParser = new CCommandLineParser(new[] { "/db", "A:1:2", "/u", "Service:pa:ss" });
            Assert.Equal("A", tmpParser.moduleKey);
            Assert.Equal("1:2", tmpParser.version);
            Assert.Equal("Service", tmpParser.userLevel);
            Assert.Equal("pa:ss", tmpParser.userLevelPassword);

            tmpParser = new CCommandLineParser(new[] { "/db", "A", "/u", "Operator" });
            Assert.Null(tmpParser.version);
            Assert.Null(tmpParser.userLevelPassword);
        }

        [Fact]
        public void deleteAllNeedsTheExactValue()
        {
            // The switch name ignores case, but its value must be exactly "deleteAll".
            Assert.True(new CCommandLineParser(new[] { "/A", "deleteAll" }).deleteAll);
            Assert.False(new CCommandLineParser(new[] { "/a", "deleteall" }).deleteAll);
        }
    }
}
