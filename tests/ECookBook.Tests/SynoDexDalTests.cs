/*
 * Exercises the SynoDex DAL table, command and setting services against a database rebuilt before
 * every test. The constructor seeds desk A01, dishes at 28 and 22.5, pay style XJ and cashier u01.
 * OrderTwoDishes then opens A01, adds one of each dish and sends them with Ensure, and the order
 * and payment tests build on that.
 */
using System.Data;
using SynoDex.DAL;
using SynoDex.DAL.Common;
using SynoDex.DAL.Objects;
using Xunit;

namespace ECookBook.Tests
{
    public class SynoDexDalTests
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so this is taken before the
        /// database is rebuilt.
        /// </summary>
        private readonly Table table = Factory.GetTable();

        public SynoDexDalTests()
        {
            // xUnit makes a new instance for each test, so this rebuild gives every test the same
            // rows.
            SynodexDatabase.Create(@"
                insert into systemoption(optionid, optioncode, optionname, reserve1, reserve2, state) values
                  (10, 'A01', '一号桌', '01', '', '1'), (13, '01', '全天', '00:00', '23:59', '1'), (8, 'XJ', '现金', '1', '', '1');
                insert into menu(id, menuname, unit, price, printto, state, canabate) values (1, '宫保鸡丁', '份', 28, '1', '1', 1), (2, '鱼香肉丝', '份', 22.5, '2', '1', 1);
                insert into setting(identifier, setting) values ('BillItemValidState', '1'), ('BillItemValidState', '2'), ('BillItemValidState', '3');
                insert into pb_staff(pb_login_id, pb_name) values ('u01', '赵收银');");
        }

        private DataTable OrderTwoDishes()
        {
            Assert.True(table.AddTableInfo("A01", 4, "w01", "", "", "u01", "王先生"));
            Assert.Equal("1", Command.ChangeNumber("A01", "-1", "1", "1", "0", "-1"));
            Assert.Equal("1", Command.ChangeNumber("A01", "-1", "2", "1", "0", "-1"));
            DataTable ensured;
            Assert.Equal(1, Command.Ensure("A01", out ensured));
            return ensured;
        }

        [Fact]
        public void OpeningATableMakesItOpen()
        {
            Assert.Equal("9", table.GetTableCurrentStateById("A01"));
            Assert.True(table.AddTableInfo("A01", 4, "w01", "", "", "u01", "王先生"));
            Assert.Equal("1", table.GetTableCurrentStateById("A01"));
        }

        [Fact]
        public void EnsureSendsTheOrderedDishesAndHandsThemBackToPrint()
        {
            DataTable ensured = OrderTwoDishes();

            Assert.Equal(new object[] { "宫保鸡丁", "鱼香肉丝" }, new[] { ensured.Rows[0]["pname"], ensured.Rows[1]["pname"] });
            Assert.Equal("2", ensured.Rows[1]["printto"]);
            Assert.Equal(((int)Emenuitemstate.UP).ToString(), table.GetTableItemState("A01", "2", "2"));
            // The dishes were already sent, so a second Ensure hands back no rows to print.
            Command.Ensure("A01", out ensured);
            Assert.Equal(0, ensured.Rows.Count);
        }

        [Fact]
        public void PayRecordsTheSaleAndFreesTheTable()
        {
            OrderTwoDishes();

            Assert.True(table.Pay("A01", "", "XJ_100", "u01"));

            string saleId = table.GetLastSaleIdByTableId("A01");
            DataRow sale = table.GetSaleById(saleId).Rows[0];
            // 50.5 is 28 + 22.5. 'XJ_100' pays 100 with style XJ, so the change is 100 − 50.5 =
            // 49.
            Assert.Equal(50.5m, sale["total"]);
            Assert.Equal(100m, sale["paymoney"]);
            Assert.Equal("赵收银", sale["usercashier"]);
            Assert.Equal(2, table.GetSaleItemById(saleId).Rows.Count);
            Assert.Equal(49m, table.GetLastConsumeByTableid("A01").Rows[0]["givechange"]);
            // After payment A01 reads state 9 again, as it did before it was opened.
            Assert.Equal("9", table.GetTableCurrentStateById("A01"));
        }

        [Fact]
        public void HotelNameIsSavedAndReadThroughSetting()
        {
            Setting setting = Factory.GetSetting();
            // With no HotelName row the name reads as empty, and the second save replaces the
            // first.
            Assert.Equal("", setting.GetHotelName());
            Assert.True(setting.SaveSetting("HotelName", "悦来酒家"));
            Assert.True(setting.SaveSetting("HotelName", "同福客栈"));
            Assert.Equal("同福客栈", setting.GetHotelName());
        }
    }
}
