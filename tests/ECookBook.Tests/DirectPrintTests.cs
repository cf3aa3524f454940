/*
 * Checks DirectPrint through the IBusiness interface against a LibDal database that the
 * constructor rebuilds with two desk types, two desks and two users. xUnit makes a new instance
 * for each test, so every test starts from exactly these rows. Each list comes back as a DataSet,
 * and the tests read its first table.
 */
using System.Data;
using ECookBookStandard;
using IECookBook;
using Xunit;

namespace ECookBook.Tests
{
    public class DirectPrintTests
    {
        private readonly IBusiness business = new DirectPrint();

        public DirectPrintTests()
        {
            LibDalDatabase.Create(@"
                insert into desktype values (1, '大厅'), (2, '包间');
                insert into desk values ('A01', '一号桌', 1), ('B01', '牡丹厅', 2);
                insert into user values ('w01', '张三', 'secret'), ('w02', '李四', 'pw');");
        }

        [Fact]
        public void CheckUserAcceptsOnlyTheMatchingPassword()
        {
            // Only w01 with its own password gives "1"; another user's password or an unknown id
            // gives "0".
            Assert.Equal("1", business.CheckUser("w01", "secret"));
            Assert.Equal("0", business.CheckUser("w01", "pw"));
            Assert.Equal("0", business.CheckUser("nobody", "secret"));
        }

        [Fact]
        public void GetDeskListsTheDesks()
        {
            DataTable desks = business.GetDesk().Tables[0];
            Assert.Equal(2, desks.Rows.Count);
            Assert.Equal("A01", desks.Rows[0]["id"]);
            Assert.Equal("牡丹厅", desks.Rows[1]["name"]);
        }

        [Fact]
        public void GetDeskTypeListsTheDeskTypes()
        {
            DataTable types = business.GetDeskType().Tables[0];
            Assert.Equal(new object[] { "大厅", "包间" }, new object[] { types.Rows[0]["name"], types.Rows[1]["name"] });
        }

        [Fact]
        public void GetUserListsTheUsersWithoutPasswords()
        {
            DataTable users = business.GetUser().Tables[0];
            Assert.Equal(2, users.Rows.Count);
            Assert.Equal("张三", users.Rows[0]["name"]);
            // The user list must not carry the password column.
            Assert.False(users.Columns.Contains("password"));
        }
    }
}
