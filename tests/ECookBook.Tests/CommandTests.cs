/*
 * Runs Command's dish-line operations on a database rebuilt from TableServiceTests.Seed, then
 * reads the lines back through Factory.GetTable to check both the returned status and the stored
 * rows. Each test calls SynodexDatabase.Create first, so no test depends on what another one
 * changed. The helpers Col, S, Line and BookedLine come from TableServiceTests through the static
 * using, and Lines is added here. Most calls return their status as a string such as "1", "0" or a
 * negative code, but Ensure returns an int and passes the sent lines out through a DataTable.
 */
using System.Data;
using SynoDex.DAL;
using SynoDex.DAL.Common;
using Xunit;
using static ECookBook.Tests.TableServiceTests;

namespace ECookBook.Tests
{
    /// <summary>Common.Command's jobs and status codes, on TableServiceTests.Seed.</summary>
    public class CommandTests
    {
        static string Lines(string tableid) => Col(Factory.GetTable().GetItemByTableidAndState(tableid, ""), "keyId");

        [Fact]
        public void ChangeNumberAddsADishToABookingAndRefusesUnknownOnes()
        {
            SynodexDatabase.Create(Seed);
            // A line id of -1 adds a new line for the dish instead of stepping an existing one,
            // and the last argument 1 sends it to A03's booking, which BookedLine(3) then reads.
            Assert.Equal("1", Command.ChangeNumber("A03", "-1", "D01", "1", "1", "1"));
            Assert.Equal("D01|10|1|1|1", S(BookedLine(3), "menuid", "realprice", "number", "state", "isalcohol"));
            // An unknown dish 99 is refused with 0 rather than with a negative code.
            Assert.Equal("0", Command.ChangeNumber("A01", "-1", "99", "1", "0", "-1"));
            // The known dish 1 is also refused with 0 when the last argument is 9.
            Assert.Equal("0", Command.ChangeNumber("A03", "-1", "1", "1", "0", "9"));
        }

        [Fact]
        public void ChangeNumberStepsOnlyUnsentLines()
        {
            SynodexDatabase.Create(Seed);
            Assert.Equal("1", Command.ChangeNumber("A01", "1", "1", "2", "0", "-1"));
            Assert.Equal("5", S(Line("A01", 1), "number"));
            Assert.Equal("-1015", Command.ChangeNumber("A01", "2", "2", "1", "0", "-1"));
            Assert.Equal("-1020", Command.ChangeNumber("A01", "4", "1", "1", "0", "-1"));
            // A02 gets 0, not a negative code.
            Assert.Equal("0", Command.ChangeNumber("A02", "1", "1", "1", "0", "-1"));

            Assert.Equal("1", Command.ChangeNumber("A03", "1", "1", "-1", "0", "1"));
            Assert.Equal("1", S(BookedLine(1), "number"));
            Assert.Equal("-1015", Command.ChangeNumber("A03", "2", "2", "1", "0", "1"));
        }

        [Fact]
        public void DeleteRefusesSentLinesAndRemovesUnsentOnes()
        {
            SynodexDatabase.Create(Seed);
            // By dish: only its NEW line 1 goes; its cancelled line 4 stays.
            Assert.Equal("1", Command.DeleteItem("A01", "-1", "1"));
            Assert.Equal("2,3,4", Lines("A01"));
            Assert.Equal("-1015", Command.DeleteItem("A01", "2", "2"));
            Assert.Equal("1", Command.DeleteItemAllNew("A01"));
            Assert.Equal("2,4", Lines("A01"));
            Assert.Equal("1", Command.DeleteItem("A01", "4", "1"));
            Assert.Equal("2", Lines("A01"));
            Assert.Equal("4", S(Line("A01", 4), "state"));

            Assert.Equal("-1015", Command.DeleteItemBySubscribeId("1", "2", "2"));
            Assert.Equal("1", Command.DeleteItemBySubscribeId("1", "1", "1"));
            Assert.Equal("2", Col(Factory.GetTable().GetTableMenuBySubscribeId("1", false), "indexid"));
            Assert.Equal("0", Command.DeleteItemBySubscribeId("9", "1", "1"));
        }

        [Fact]
        public void EnsureOneLineSendsOnlyThatLine()
        {
            SynodexDatabase.Create(Seed);
            Assert.Equal(1, Command.Ensure("A01", "3", out DataTable sent));
            Assert.Equal("202001010001|3|青岛啤酒|2|瓶", S(sent.Rows[0], "id", "indexid", "pname", "number", "unit"));
            Assert.Equal(1, sent.Rows.Count);
            Assert.Equal("3|1", S(Line("A01", 3), "state") + "|" + S(Line("A01", 1), "state"));
            Assert.Equal(1, Command.Ensure("A01", "3", out sent));
            Assert.Equal(0, sent.Rows.Count);
        }

        [Fact]
        public void EnsureReportsAFailedConfirmation()
        {
            SynodexDatabase.Create(Seed + "drop view v_menu;");
            Assert.Equal(-1007, Command.Ensure("A01", out DataTable sent));
            Assert.Null(sent);
            Assert.Equal(-1007, Command.Ensure("A01", "1", out sent));
            Assert.Equal("1", S(Line("A01", 1), "state"));
        }

        [Fact]
        public void CancelWholeOrPartOfUnsentAndSentLines()
        {
            SynodexDatabase.Create(Seed);
            Assert.Equal("1", Command.CancelItem("w01", "A01", "3", "D01", "2", "01"));
            Assert.Equal("4", S(Line("A01", 3), "state"));
            Assert.Equal("1", Command.CancelItem("w01", "A01", "1", "1", "1", "01"));
            Assert.Equal("2|1", S(Line("A01", 1), "number", "state"));
            Assert.Equal("1", Command.CancelItem("w01", "A01", "2", "2", "1", "01"));
            Assert.Equal("1|3", S(Line("A01", 2), "number", "state"));
            Assert.Equal("-1025", Command.CancelItem("w01", "A01", "2", "2", "5", "01"));
            Assert.Equal("1", Command.CancelItem("w01", "A01", "2", "2", "1", "01"));
            Assert.Equal("1|0", S(Line("A01", 2), "number", "state"));
            Assert.Equal("-1017", Command.CancelItem("w01", "A01", "2", "2", "1", "01"));
            Assert.Equal("0", Command.CancelItem("w01", "A01", "9", "1", "1", "01"));
            Assert.Equal("0", Command.CancelItem("w01", "A02", "1", "1", "1", "01"));
        }
    }
}
