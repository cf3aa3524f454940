/*
 * Exercises the SynoDex table service on a database rebuilt from Seed at the start of each test,
 * with A02Open appended where two open desks are needed. S and Col flatten rows into '|'- and
 * ','-joined text, so one assertion checks several columns. Line and BookedLine fetch one line of
 * a desk's current order or of booking 1. The tests check both the return codes and the rows left
 * behind.
 */
using System;
using System.Data;
using System.Linq;
using SynoDex.DAL;
using SynoDex.DAL.Objects;
using Xunit;

namespace ECookBook.Tests
{
    /// <summary>The table service of SynoDex (Factory.GetTable()) on the stand-in database.</summary>
    public class TableServiceTests
    {
        /// <summary>
        /// Desks A01-A03, an all-day period, pay styles A (1) and B (6.5), member 1 at level V (80%),
        /// member 2 whose level has no row, dishes 1 (28, discountable) and 2 (2), drink D01 (10).
        /// A01 is open (order 202001010001): line 1 dish 1 x3 NEW, 2 dish 2 x2 UP, 3 D01 x2 NEW,
        /// 4 dish 1 x1 CANCEL. A03 is booked for 2099 (booking 1, order 209901010001): line 1 dish 1
        /// x2 NEW, 2 dish 2 x1 UP.
        /// </summary>
        internal const string Seed = @"
insert into systemoption(optionid,optioncode,optionname,orderid,reserve1,reserve2,state) values
 (10,'A01','一号桌',1,'1','w01','1'),(10,'A02','二号桌',2,'1','w01','1'),(10,'A03','三号桌',3,'1','w01','1'),
 (7,'1','大厅',1,null,null,'1'),(13,'01','全天',1,'00:00','23:59','1'),
 (8,'A','现金',1,'1',null,'1'),(8,'B','美元',2,'6.5',null,'1'),(12,'V','金卡',1,'80',null,'1');
insert into member(id,name,level,state) values (1,'李四','V','1'),(2,'王五','X','1');
insert into menu(id,menuname,unit,price,state,printto,canabate) values (1,'宫保鸡丁','份',28,'1','01',1),(2,'米饭','碗',2,'1','02',0);
insert into classmode(id,modename,state) values (10001,'酒水','1');
insert into class(id,classname,classmodeid,state) values (1,'啤酒',10001,'1');
insert into product(code,productname,classid,unit,price,stockprice,canabate,storageid,state) values ('D01','青岛啤酒',1,'瓶',10,4,0,'S1','1');
insert into setting(identifier,setting,state) values ('AlcoholClassMode','10001','1'),('BillItemValidState','1','1'),('BillItemValidState','2','1'),('BillItemValidState','3','1');
insert into pb_staff values ('w01','张三');
insert into tableinfo(id,tableid,datetm,period,intime,number,useridopen,waiter,memberid,memo,state,printcounter,clientname) values
 ('202001010001','A01','20200101','01',now(),4,'w01','w01','','','1',0,''),('209901010001','A03','20990101','01',now(),6,'w01','w01','','','2',0,'赵六');
insert into tableitem(id,indexid,menuid,originalprice,realprice,number,state,largess,pause,hurry,isalcohol,ensuretime) values
 ('202001010001',1,'1',28,28,3,'1','0','0',0,'0',now()),('202001010001',2,'2',2,2,2,'3','0','0',0,'0',now()),
 ('202001010001',3,'D01',10,10,2,'1','0','0',0,'1',now()),('202001010001',4,'1',28,28,1,'0','0','0',0,'0',now()),
 ('209901010001',1,'1',28,28,2,'1','0','0',0,'0',now()),('209901010001',2,'2',2,2,1,'3','0','0',0,'0',now());
insert into subscribe(id,name,period,tm,tableid,number,state,saleid) values (1,'赵六','01','2099-01-01','A03',6,'1','209901010001');
";

        /// <summary>A02 open too (order 202001010002, 2 people): line 1 dish 2 x1 NEW.</summary>
        const string A02Open = @"
insert into tableinfo(id,tableid,datetm,period,intime,number,useridopen,waiter,memberid,memo,state,printcounter,clientname) values
 ('202001010002','A02','20200101','01',now(),2,'w01','w01','','','1',0,'');
insert into tableitem(id,indexid,menuid,originalprice,realprice,number,state,largess,pause,hurry,isalcohol,ensuretime) values
 ('202001010002',1,'2',2,2,1,'1','0','0',0,'0',now());";

        static Table T => Factory.GetTable();

        /// <summary>The given columns of a row, '|'-joined; decimals without trailing zeros.</summary>
        internal static string S(DataRow row, params string[] columns) =>
            string.Join("|", columns.Select(c => row[c] is decimal d ? d.ToString("0.##") : row[c].ToString()));

        /// <summary>One column of every row, ','-joined.</summary>
        internal static string Col(DataTable table, string column) =>
            string.Join(",", table.Rows.Cast<DataRow>().Select(r => S(r, column)));

        /// <summary>
        /// Rows[0] throws when the line is missing, so tests that expect a line to be gone count
        /// the rows instead.
        /// </summary>
        internal static DataRow Line(string tableid, int index) => T.GetTableItem(tableid, index.ToString()).Rows[0];

        internal static DataRow BookedLine(int index) => T.GetTableItemBySubscribeId("1", index.ToString()).Rows[0];

        [Fact]
        public void EditHeaderAttachMemberAndDeleteOrder()
        {
            SynodexDatabase.Create(Seed);
            // This changes the party from 4 to 5 and sets memo and client name; the read-back also
            // joins the desk, period and waiter names.
            Assert.True(T.UpdateTableInfo("A01", 5, "w01", "", "靠窗", "王先生"));
            Assert.Equal("5|靠窗|王先生|一号桌|全天|张三", S(T.GetTableInfoByInfoId("202001010001").Rows[0], "number", "memo", "clientname", "tablename", "periodname", "username"));

            Assert.True(T.UpdateTableMemberByTableid("A01", "1"));
            // A02 has no open order in Seed, so there is nothing to attach the member to.
            Assert.False(T.UpdateTableMemberByTableid("A02", "1"));
            Assert.Equal("1", T.GetTableMenuMemberByTableId("A01"));
            Assert.Equal("李四|金卡|80", S(T.GetTableInfoBillListById("A01").Rows[0], "membername", "level", "rebate"));
            // Member 2's level has no row, yet attaching it to booking 1 still succeeds; booking 9
            // does not exist.
            Assert.True(T.UpdateTableMemberBySubscribeId("1", "2"));
            Assert.False(T.UpdateTableMemberBySubscribeId("9", "2"));
            Assert.Equal("2", T.GetTableMenuMemberBySubscribeId("1", false));

            // Deleting the order frees A01, and no sale item is left under its id.
            Assert.True(T.DeleteTableinfo("202001010001"));
            Assert.False(T.CheckTableIsUsed("A01"));
            Assert.Equal(0, T.GetSaleItemByIndex("202001010001", "1").Rows.Count);
        }

        [Fact]
        public void AddCopyAndReplaceUnsentDishesWithASuggestedList()
        {
            SynodexDatabase.Create(Seed);
            Assert.True(T.AddItem("A01", "D01", 10, 9, 2, "1"));
            Assert.Equal("D01|10|9|2|1|1", S(Line("A01", 5), "menuid", "originalprice", "realprice", "number", "state", "isalcohol"));
            Assert.Equal("1", T.CopyItem("A01", "2"));
            Assert.Equal("2|2|1", S(Line("A01", 6), "menuid", "number", "state"));
            Assert.Equal("0", T.CopyItem("A01", "9"));
            Assert.True(T.AddItemByTableinfoId("209901010001", "D01", 10, 10, 1, "1"));
            Assert.Equal("1", T.CopyItemBySubscribeId("1", "1"));
            Assert.Equal("D01|1,1|2", S(BookedLine(3), "menuid", "number") + "," + S(BookedLine(4), "menuid", "number"));

            // Lines not sent yet (NEW, CANCEL) give way to the list; the sent line 2 stays. The
            // suggested dishes are dishes, not drinks.
            Assert.Equal("1", T.EnsureIntellective("A01", "1,2"));
            DataTable items = T.GetItemByTableidAndState("A01", "");
            Assert.Equal("2,7,8", Col(items, "keyId"));
            Assert.Equal("0,0,0", Col(items, "isalcohol"));
            Assert.Equal("1", T.EnsureIntellectiveBySubscribeId("1", "2"));
            Assert.Equal("2|1|0", S(BookedLine(1), "menuid", "state", "isalcohol"));
            Assert.Equal(0, T.GetTableItemBySubscribeId("1", "2").Rows.Count);
        }

        [Fact]
        public void SetQuantityAndPriceOnATableAndOnABooking()
        {
            SynodexDatabase.Create(Seed);
            Assert.Equal("1", T.ModifyNumber("A01", "2", "5"));
            Assert.Equal("1", T.ModifyPrice("A01", "1", "25", "w01"));
            Assert.Equal("5", S(Line("A01", 2), "number"));
            Assert.Equal("28|25|3", S(Line("A01", 1), "originalprice", "realprice", "number"));

            Assert.Equal("1", T.ModifyNumberBySubscribeId("1", "1", "4"));
            Assert.Equal("1", T.ModifyPriceBySubscribeId("1", "1", "20", "w01"));
            Assert.Equal("20|4", S(BookedLine(1), "realprice", "number"));
            // Booking 9 does not exist, so both changes return "0".
            Assert.Equal("0", T.ModifyNumberBySubscribeId("9", "1", "4"));
            Assert.Equal("0", T.ModifyPriceBySubscribeId("9", "1", "20", "w01"));
        }

        [Fact]
        public void CompPauseAndHurryFollowTheLineState()
        {
            SynodexDatabase.Create(Seed);
            Assert.Equal("-1043", T.Largess("A01", "1", "w01"));
            Assert.Equal("-1019", T.Largess("A01", "4", "w01"));
            Assert.Equal("1", T.Largess("A01", "2", "w01"));
            Assert.Equal("1", T.GetLargess("A01", "2"));
            Assert.Equal("1", T.UnLargess("A01", "2", "w01"));
            Assert.Equal("0", T.GetLargess("A01", "2"));

            Assert.Equal("-1019", T.Pause("A01", "4"));
            Assert.Equal("-1044", T.Pause("A01", "2"));
            Assert.Equal("1", T.Pause("A01", "1"));
            Assert.Equal("1", T.GetPause("A01", "1"));
            Assert.Equal("1", T.UnPause("A01", "1"));
            Assert.Equal("0", T.GetPause("A01", "1"));
            Assert.Equal("1", T.PauseAll("A01", "0"));
            Assert.Equal("1|0", T.GetPause("A01", "2") + "|" + T.GetPause("A01", "1"));
            Assert.Equal("1", T.PauseAll("A01", "1"));
            Assert.Equal("0", T.GetPause("A01", "2"));

            // Returns the running hurry count, which was seeded at 0, so the calls give 1 then 2.
            Assert.Equal("1", T.HurryItem("A01", "2"));
            Assert.Equal("2", T.HurryItem("A01", "2"));
        }

        [Fact]
        public void MarkServedByHandAndFromAScannedServingCode()
        {
            SynodexDatabase.Create(Seed);
            Assert.Equal("-1041", T.Serving("A01", "1"));
            Assert.Equal("1", T.Serving("A01", "2"));
            Assert.Equal("-1042", T.Serving("A01", "2"));
            Assert.Equal("2", T.GetTableItemState("A01", "2", ""));

            // The code is the order id without its leading "20", then the line index.
            Assert.Equal("1", T.ProcessServing("200101000103", out string tableid));
            Assert.Equal("A01|2", tableid + "|" + T.GetTableItemState("A01", "3", ""));
            // A code already used gives -1050. An index the order lacks, and text that is no code
            // at all, both give -1049.
            Assert.Equal("-1050", T.ProcessServing("200101000103", out tableid));
            Assert.Equal("-1049", T.ProcessServing("200101000199", out tableid));
            Assert.Equal("-1049", T.ProcessServing("x", out tableid));
            Assert.Equal("D01|青岛啤酒|2|瓶|一号桌", S(T.GetServingInfo("200101000103").Rows[0], "id", "pname", "number", "unit", "optionname"));
            Assert.Equal(0, T.GetServingInfo("200101000101").Rows.Count);
        }

        [Fact]
        public void MergeTwoOpenTables()
        {
            SynodexDatabase.Create(Seed + A02Open);
            // Only A02 is offered for merging; A03 is booked but has no order open now.
            Assert.Equal("A02", Col(T.GetCombinationAvailability("A01"), "optioncode"));
            // A03 has no open order, so it is refused with -1012 as the target and with -1011 as
            // the source.
            Assert.Equal("-1012", T.CombinationTable("A01", "A03", "w01"));
            Assert.Equal("-1011", T.CombinationTable("A03", "A01", "w01"));
            Assert.Equal("1", T.CombinationTable("A02", "A01", "w01"));
            Assert.Equal("6", T.GetTableCurrentNumberById("A01"));
            Assert.Equal("2|1", S(Line("A01", 5), "menuid", "number"));
            Assert.False(T.CheckTableIsUsed("A02"));
        }

        [Fact]
        public void ChangeTableAndMoveADish()
        {
            SynodexDatabase.Create(Seed + A02Open);
            // A03 is booked only for 2099, so it is free now.
            Assert.Equal("A03", Col(T.GetTransferAvailability("A01"), "optioncode"));
            // A02 is occupied (-1013), and A03 has no open order to move (-1011).
            Assert.Equal("-1013", T.TransferTable("A01", "A02", "w01"));
            Assert.Equal("-1011", T.TransferTable("A03", "A02", "w01"));

            // A02's only line moves away; its open order stays, with no lines.
            Assert.Equal("1", T.TransferItem("A02", "A01", "1", "w01"));
            Assert.Equal("202001010002|0", S(T.GetTableInfoById("A02").Rows[0], "id", "menucount"));
            // Here the menu is an empty table, whereas a desk with no order at all gives null, as
            // TableOrderAndLineQueries checks.
            Assert.Empty(T.GetTableMenuByTableId("A02", false).Rows);
            Assert.Equal("1", T.TransferItem("A01", "A02", "1", "w01"));
            Assert.Equal("1|3|1", S(Line("A02", 2), "menuid", "number", "state"));
            Assert.Equal("4", S(Line("A01", 1), "state"));
            // A03 has no open order, so the move returns "0".
            Assert.Equal("0", T.TransferItem("A01", "A03", "2", "w01"));

            // The whole order, id included, moves to A03, and A01 is freed.
            Assert.Equal("1", T.TransferTable("A01", "A03", "w01"));
            Assert.Equal("202001010001", T.GetTableInfoCurrentIdByTableId("A03"));
            Assert.False(T.CheckTableIsUsed("A01"));

            // A01 booked for now is not offered, as TransferTable refuses it.
            Assert.True(T.AddTableInfoByState("A01", 2, "w01", "", "", "2", "w01", "", out string booked, "01", T.GetCurrentDatetm()));
            Assert.Equal("", Col(T.GetTransferAvailability("A02"), "optioncode"));
            Assert.Equal("-1013", T.TransferTable("A02", "A01", "w01"));
        }

        [Fact]
        public void PayWithAMemberAndTwoPayStylesThenReadTheSale()
        {
            SynodexDatabase.Create(Seed);
            // Style Z is not seeded, so the payment fails and A01 stays in use.
            Assert.False(T.Pay("A01", "1", "Z_100", "w01"));
            Assert.True(T.CheckTableIsUsed("A01"));

            // Due 108 (84 + 4 + 20; the cancelled line is not billed); 80% on the discountable
            // 84 gives 17 off. Paid 50 + 10 * 6.5 = 115, so 115 - (108 - 17) = 24 back.
            Assert.True(T.Pay("A01", "1", "A_50,B_10", "w01"));
            Assert.False(T.CheckTableIsUsed("A01"));
            // total keeps the undiscounted 108; the 17 off shows only in the change.
            Assert.Equal("202001010001|108|115|24|1", S(T.GetLastConsumeByTableid("A01").Rows[0], "id", "total", "paymoney", "givechange", "memberid"));
            Assert.Equal("1|金卡|80|108", S(T.GetLastConsumeMemberByTableid("A01").Rows[0], "memberid", "optionname", "reserve1", "total"));
            string sale = T.GetLastSaleIdByTableId("A01");
            // Each pay line keeps its own amount and rate: B's 10 is stored as 10 at 6.5, not as
            // 65.
            Assert.Equal("现金|50|1,美元|10|6.5", string.Join(",", T.GetPayItemById(sale).Rows.Cast<DataRow>().Select(r => S(r, "optionname", "cash", "exchangerate"))));
            // je is price times quantity per line: 3 × 28, 2 × 2 and 2 × 10. The cancelled 1 × 28
            // is copied into the sale too, although it was not billed.
            Assert.Equal("84,4,20,28", Col(T.GetSaleItemById(sale), "je"));
            Assert.Equal("青岛啤酒", T.GetSaleItemNameByIndexid(sale, "3"));
            Assert.Equal("1|3", S(T.GetSaleItemByIndex(sale, "1").Rows[0], "menuid", "number"));
            // Dish 1 counts 3, not 4, so the cancelled line adds nothing to its consume count;
            // dish 2 counts 2.
            Assert.Equal("3,2", Col(Factory.GetMenu().GetMenuAll(), "consumecount"));
            // With true, the menu of the order just paid is still returned, even though A01 is now
            // free.
            Assert.Equal("宫保鸡丁,米饭,青岛啤酒,宫保鸡丁", Col(T.GetTableMenuByTableId("A01", true), "menuname"));

            // An order with no line to bill is still kept as a sale.
            Assert.True(T.AddTableInfo("A02", 2, "w01", "", "", "w01", ""));
            // 'A_0' pays nothing against nothing due, so total, paid and change are all 0.
            Assert.True(T.Pay("A02", "", "A_0", "w01"));
            Assert.Equal("0|0|0", S(T.GetLastConsumeByTableid("A02").Rows[0], "total", "paymoney", "givechange"));
        }

        [Fact]
        public void PreBillTotalsDiscountAndPrintCounter()
        {
            SynodexDatabase.Create(Seed);
            // Every line but DELETE counts here: 84 + 4 + 20 + 28.
            Assert.Equal("136|27.2", S(T.GetTableInfo("A01", "1").Rows[0], "total", "rebeate"));
            Assert.Equal("136|0", S(T.GetTableInfo("A01", "2").Rows[0], "total", "rebeate"));
            Assert.Equal("136|0", S(T.GetTableInfo("A01", "").Rows[0], "total", "rebeate"));

            // Each call returns the raised print counter, which is stored on the order. A02 has no
            // open order and gets "0".
            Assert.Equal("1", T.PrintMenuBill("A01"));
            Assert.Equal("2", T.PrintMenuBill("A01"));
            Assert.Equal("2", T.GetPrintMenuBill("A01"));
            Assert.Equal("2", S(T.GetTable("A01").Rows[0], "printcounter"));
            Assert.Equal("0", T.PrintMenuBill("A02"));
        }

        [Fact]
        public void TableOrderAndLineQueries()
        {
            SynodexDatabase.Create(Seed);
            string today = DateTime.Now.ToString("yyyyMMdd");
            // Period 01 runs from 00:00 to 23:59, so it is the current period whenever the test
            // runs.
            Assert.Equal(today + "|01", T.GetCurrentDatetm() + "|" + T.GetCurrentPeriod());

            DataTable state = T.GetTableState();
            // Here the total is 108 and leaves out the cancelled line, unlike the 136 from
            // GetTableInfo.
            Assert.Equal("A01|1|108|4|一号桌", S(state.Select("optioncode = 'A01'")[0], "optioncode", "state", "total", "people", "optionname"));
            // A03 counts as free (9) because its booking is for 2099.
            Assert.Equal("9,9", string.Join(",", state.Select("optioncode <> 'A01'").Select(r => r["state"])));
            Assert.Equal("A01", Col(T.GetTable("1", "1"), "optioncode"));
            Assert.Equal("A02,A03", string.Join(",", T.GetTable("1", "9").Select("", "optioncode").Select(r => r["optioncode"])));
            Assert.Equal("9|4", T.GetStateByTableId("A03") + "|" + T.GetTableCurrentNumberById("A01"));
            Assert.Equal("A02,A03", Col(T.GetUnUsedTable("1", today, "01"), "optioncode"));
            // On the booking's date and period, A01 and A03 are both left out, so only A02
            // remains.
            Assert.Equal("A02", Col(T.GetUnUsedTable("", "20990101", "01"), "optioncode"));
            Assert.Equal("1|张三|大厅", S(T.GetTableDetail("A01").Rows[0], "currentstate", "username", "classname"));
            Assert.Equal("大厅", Col(T.GetDeskUsed(), "optionname"));
            Assert.False(T.CheckTableIsUsed("A03"));

            Assert.Equal("202001010001|4", S(T.GetTableInfoById("A01").Rows[0], "id", "menucount"));
            // A03 has no current order, yet the booking's order id is found through the booking
            // variant.
            Assert.Equal("|209901010001", T.GetTableInfoCurrentIdByTableId("A03") + "|" + T.GetTableInfoCurrentIdScributeByTableId("A03"));

            Assert.Equal("2", Col(T.GetItemByTableidAndState("A01", "3"), "keyId"));
            Assert.Equal("宫保鸡丁,米饭,青岛啤酒,宫保鸡丁", Col(T.GetTableMenuByTableId("A01", false), "menuname"));
            // A02 has no order, and this returns null rather than an empty table.
            Assert.Null(T.GetTableMenuByTableId("A02", false));
            Assert.True(T.AddItemByTableinfoId("209901010001", "D01", 10, 10, 1, "1"));
            Assert.Equal("宫保鸡丁,米饭,青岛啤酒", Col(T.GetTableMenuBySubscribeId("1", false), "menuname"));
            Assert.Equal("3|3", T.GetTableItemState("A01", "2", "") + "|" + T.GetTableItemStateBySubscribeId("1", "2", ""));
            Assert.True(T.CheckItemExists("A01", 1, 1));
            Assert.False(T.CheckItemExists("A01", 2, 1));
            // Codes 0 to 4 each map to a label, and an unknown code maps to an empty string.
            Assert.Equal("退菜,新单,已下,已上,删除,", string.Join(",", new[] { "0", "1", "2", "3", "4", "" }.Select(T.GetMenuitemState)));

            // An open table whose only line was removed is still used, not free.
            Assert.True(T.AddTableInfo("A02", 2, "w01", "", "", "w01", ""));
            Assert.True(T.AddItem("A02", "2", 2, 2, 1, "0"));
            Assert.True(T.RemoveItem("A02", 1));
            // Removing its only line leaves A02 in state 1, so only A03 stays on the listing of
            // state 9.
            Assert.Equal("1", S(T.GetTable("A02").Rows[0], "state"));
            Assert.Equal("A03", Col(T.GetTable("1", "9"), "optioncode"));
        }
    }
}
