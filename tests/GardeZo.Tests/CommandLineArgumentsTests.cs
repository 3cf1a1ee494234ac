/*
 * Checks that CommandLineArguments reads NAME:value arguments with the name matched in any case
 * and name and value trimmed, and that calling Parse again on the same instance overwrites what it
 * set before.
 */
using Xunit;

namespace GardeZo.Tests
{
    public class CommandLineArgumentsTests
    {
        [Fact]
        public void Parse_ReadsServerDatabasesDocumentAndLogin()
        {
            // " db.local " is expected trimmed to "db.local", "Main,Archive" split at the comma
            // into two names, and "sql" mapped to 1.
            CommandLineArguments arguments = new CommandLineArguments(new[] { "SERVER: db.local ", "db:Main,Archive", "DGUID:6f1c", "DKEY: k-1", "Authentication:sql" });

            Assert.Equal("db.local", arguments.Server);
            Assert.Equal(new[] { "Main", "Archive" }, arguments.DBs);
            Assert.Equal("6f1c", arguments.DocGUID);
            Assert.Equal("k-1", arguments.DocKey);
            Assert.Equal(1, arguments.Authentication);
        }

        [Fact]
        public void Parse_SkipsArgumentsWithoutValueOrName_AndMapsEachLogin()
        {
            // "SERVER:" still sets Server, to an empty string; ":db.local", "plain" and the
            // unknown "OTHER" set nothing, so DBs stays null and Authentication keeps its default
            // of -1.
            CommandLineArguments arguments = new CommandLineArguments(new[] { "SERVER:", ":db.local", "plain", "OTHER:x" });
            Assert.Equal("", arguments.Server);
            Assert.Null(arguments.DBs);
            Assert.Equal(-1, arguments.Authentication);

            arguments.Parse(new[] { "AUTHENTICATION:Windows" });
            Assert.Equal(0, arguments.Authentication);
            // An unrecognised login such as "kerberos" sets Authentication back to -1 rather than
            // keeping the 0 from the previous call.
            arguments.Parse(new[] { "AUTHENTICATION:kerberos" });
            Assert.Equal(-1, arguments.Authentication);
        }
    }
}
