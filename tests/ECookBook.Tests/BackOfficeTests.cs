/*
 * Tests the bill, stock-count, stock-report and print-template classes from Factory against the
 * synodex database. The constructor applies Seed before every test. The seed rows are small enough
 * to check by hand: billconstruct and billconstructitem give each bill type its tables, list-query
 * fragments and check procedure, and goodsmain/goodsitem hold seven bills of five types in two
 * storages. The inventory tables set up one stock count. Rows and Query flatten a DataTable into
 * "a,b|c,d" text, so each expectation is a single string comparison; BaseAutoTests imports both
 * helpers statically.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using SynoDex.DAL;
using SynoDex.DAL.Objects;
using Xunit;

namespace ECookBook.Tests
{
    /// <summary>Bills, stock counts, stock reports and print templates, through SynoDex.DAL.Factory.</summary>
    public class BackOfficeTests
    {
        /// <summary>
        /// The DELIMITER // and DELIMITER ; pair follows the MariaDB client convention, which keeps
        /// the semicolons inside the checkbill body within one CREATE PROCEDURE. checkbill sets r
        /// to ROW_COUNT(), so r is 1 when a bill in state '1' is approved and 0 when no row
        /// matches. The Q-type billconstructitem rows hold SQL fragments in their reserve columns;
        /// the list test's Hashtable keys line up with their ids.
        /// </summary>
        const string Seed = @"
INSERT INTO setting VALUES ('BillCheckState','','2','1'),('ProductClassMode','','10001','1');
INSERT INTO classmode VALUES (10001,'商品',1,'1');
INSERT INTO class VALUES (1,'蔬菜',10001,1,'1',''),(2,'肉类',10001,2,'1','');
INSERT INTO product(code,productname,classid,unit,stockprice,shortname) VALUES ('1001','白菜',1,'斤',2,'bc'),('1002','猪肉',2,'斤',20,'zr');
INSERT INTO supply VALUES ('S1','鲜菜行');
INSERT INTO pb_department VALUES ('D1','厨房');
INSERT INTO pb_module VALUES ('M1','进货单');
INSERT INTO tables(id,tablename) VALUES (2,'goodsmain'),(3,'goodsitem');
INSERT INTO systemoption(optionid,optioncode,optionname,orderid,reserve1,state) VALUES (31,'1','未审',1,'a.state = 1','1'),(31,'2','已审',2,'a.state = 2','1');
INSERT INTO billconstruct(id,billtype,optionid,billname,cssfile,totalcolumn,templetname,checkprocedure,tablemain,tabledetail,DetailMenuID,billshortname,numericdirection) VALUES
 (1,'JH',30,'进货单','jh.css','num','jh.htm','checkbill','goodsmain','goodsitem','M1','进',1),(2,'TH',0,'退货单','','','','checkbill','','','','退',-1),
 (3,'LL',0,'领料单','','','','','','','','领',-1),(4,'TL',0,'退料单','','','','','','','','退料',1),(5,'ZB',0,'直拨单','','','','','','','','直拨',1);
INSERT INTO billconstructitem(id,billconstructid,subtype,gridIndex,state,orderid,treeselect,wheretype,reserve1,reserve2,reserve3,reserve4,reserve5,reserve6,reserve7) VALUES
 (1,1,'SF',0,'1',1,'','','a.billid','goodsmain a','a.billtype = ''JH''','','a.billid',NULL,NULL),
 (2,1,'SF',0,'1',2,'','','sum(b.num) as num','left join goodsitem b on a.id = b.parentid','','a.billid','',NULL,NULL),
 (3,1,'SF',0,'1',3,'','','','','a.relationid = {0}','','',NULL,NULL),
 (4,1,'Q',0,'1',1,'','0','','','','','','a.description like ''%{0}%''',''),
 (5,1,'Q',0,'1',2,'','1','','systemoption','','optioncode',' and optionid = 31','x','order by orderid'),
 (6,1,'Q',0,'1',3,'','2','','','','','','a.state = 1',''),
 (7,1,'Q',0,'1',4,'','3','','','','','','1:a.storageid=''W1''|2:a.storageid=''W2''',''),
 (8,1,'Q',0,'1',5,'','4','','','','','','1:sum(b.num)>5|2:sum(b.num)<=5',''),
 (9,1,'Q',0,'1',6,'1','','','','','','','b.code {0}','');
INSERT INTO goodsmain(id,billId,billtype,addtime,state,userid,relationid,storageID,description,systemTm,attribute) VALUES
 (1,'GD202403050001','JH','2024-03-05 10:00','2','u1','S1','W1','早市','2024-03-05 10:00',''),(2,'GD202403060001','TH','2024-03-06 10:00','2','u1','S1','W1','','2024-03-06 10:00',''),
 (3,'GD202403060002','LL','2024-03-06 11:00','2','u1','D1','W1','','2024-03-06 11:00',''),(4,'GD202403060003','TL','2024-03-06 12:00','2','u1','D1','W1','','2024-03-06 12:00',''),
 (5,'GD202403070001','JH','2024-03-07 10:00','1','u1','S1','W2','晚市','2024-03-07 10:00',''),(6,'GD202403070002','ZB','2024-03-07 11:00','2','u1','S1','D1','','2024-03-07 11:00',''),
 (7,'GD202403080001','TH','2024-03-08 10:00','1','u1','S1','W1','','2024-03-08 10:00','');
INSERT INTO goodsitem(parentid,code,price,num,orderid,state) VALUES (1,'1001',2,10,1,'1'),(1,'1002',20,3,2,'1'),(2,'1001',2,1,1,'1'),(3,'1001',2,4,1,'1'),(4,'1001',2,1,1,'1'),(5,'1002',20,2,1,'1'),(6,'1001',2,5,1,'1');
INSERT INTO orders(id,billId,billtype,addtime,state,userid,relationid,storageID,systemTm,attribute) VALUES (1,'CG202403050001','CG','2024-03-05 09:00','1','u1','S1','W1','2024-03-05 09:00','');
INSERT INTO orderitem VALUES (1,'1001',2,30,1,'1');
INSERT INTO inventory(id,storageid,state,inventorytime) VALUES (1,'W1','01','2024-03-10');
INSERT INTO inventoryitem VALUES (1,'1001',0,10,0,2,'W1'),(1,'1002',0,5,0,20,'W1');
INSERT INTO inventorybillmain(id,inventoryId,billId,addtime,state,userid,systemTm,attribute) VALUES (1,1,'PB202403100001','2024-03-10 08:00','1','u1','2024-03-10 08:00',''),(2,1,'PB202403100002','2024-03-10 09:00','1','u1','2024-03-10 09:00','');
INSERT INTO inventorybillitem VALUES (1,'1001',2,6,1,'1'),(2,'1001',2,2,1,'1');
INSERT INTO storage VALUES ('W1','1001',10,0,0,0);
INSERT INTO printtable VALUES (1,'select billid, ''No.{id}'' as t from goodsmain where id = {id}','select code,num from goodsitem where parentid = {id} order by id');
INSERT INTO printtabledetail VALUES (1,0,2),(1,0,1),(1,1,1);
DROP PROCEDURE IF EXISTS checkbill;
DELIMITER //
CREATE PROCEDURE checkbill(IN p_billid varchar(20), IN p_userid varchar(20), OUT r int) BEGIN
  UPDATE goodsmain SET state = '2', checkuserid = p_userid, checktime = NOW() WHERE id = p_billid AND state = '1'; SET r = ROW_COUNT(); END //
DELIMITER ;";

        // The reports run to March 7, the day of the last approved bill (zb, 11:00).
        static readonly DateTime March1 = new DateTime(2024, 3, 1), March7 = new DateTime(2024, 3, 7);

        /// <summary>
        /// xUnit builds a new instance for every test, so Seed is applied again before each one,
        /// and tests that copy, delete or post rows see only the seeded data.
        /// </summary>
        public BackOfficeTests()
        {
            SynodexDatabase.Create(Seed);
        }

        /// <summary>The rows as "a,b|c,d": all columns, or only those named.</summary>
        internal static string Rows(DataTable table, params string[] columns)
        {
            // Decimals print with "0.##", so a stored 20.0000 reads 20. Other values use ToString,
            // so a DBNull cell reads as empty, as in "1002,猪肉,斤,肉类,3,60,,,,". When columns are
            // named, only those appear, in the order given.
            return string.Join("|", table.Rows.Cast<DataRow>().Select(r => string.Join(",", (columns.Length == 0 ? r.ItemArray : columns.Select(c => r[c]))
                .Select(v => v is decimal d ? d.ToString("0.##") : v.ToString()))));
        }

        /// <summary>
        /// Runs raw SQL through SystemOption.GetDataFromSql, so a test can check table state after
        /// the call it is testing.
        /// </summary>
        internal static string Query(string sql)
        {
            return Rows(Factory.GetSystemOption().GetDataFromSql(sql));
        }

        [Fact]
        public void GetBillGivesEachTypeItsClassAndConstruct()
        {
            // The lowercase "jh" still yields a BillAuto, while PB and CG get their own classes.
            BillBase jh = Factory.GetBill("jh");
            Assert.IsType<BillAuto>(jh);
            Assert.IsType<BillPb>(Factory.GetBill("PB"));
            Assert.IsType<BillCG>(Factory.GetBill("CG"));
            // The construct row for JH carries table ids 2 and 3 from the tables rows, and the
            // module name from pb_module M1 (DetailMenuID).
            DataRow construct = jh.GetBillConstructInfo("JH").Rows[0];
            Assert.Equal("2,goodsmain,3,goodsitem,进货单", string.Join(",", construct["tablemainid"], construct["tablemainname"], construct["tabledetailid"], construct["tabledetailname"], construct["pb_name"]));
            Assert.Equal(3, jh.GetTableDetailByTableMainId("JH"));
            Assert.Equal("2 3 1", jh.GetMainTableId() + " " + jh.GetItemTableId() + " " + jh.GetNullTableId());
            // optionid 30 belongs to construct 1, and no construct has 99, so that call gives an
            // empty string.
            Assert.Equal("1|", jh.GetBidByOptionid("30") + "|" + jh.GetBidByOptionid("99"));
            Assert.Equal("进货单 jh.css num jh.htm", jh.GetBillNameByBid(1) + " " + jh.GetCssFile("1") + " " + jh.GetTotalColumn("1") + " " + jh.GetTempletName("1"));
        }

        [Fact]
        public void GetListDataBuildsTheQueryFromTheConstructItems()
        {
            BillBase jh = Factory.GetBill("JH");
            // Every call sets key 3 to S1, which fills item 3's a.relationid = {0}, and adds one
            // key under test. Each row is a bill id and its summed item quantity: bill 1 has 10 +
            // 3 = 13 and bill 5 has 2. Item 1's condition keeps the list to JH bills.
            Func<object, object, string> list = (id, value) => Rows(jh.GetListData("JH", "", "Q", new Hashtable { { "3", "S1" }, { id, value } }));
            // Key 0 matches no construct item, so no filter is added and both JH bills of S1 are
            // listed.
            Assert.Equal("GD202403050001,13|GD202403070001,2", list("0", ""));
            // Item 4 wraps the value in like '%{0}%', which matches only bill 1's description.
            Assert.Equal("GD202403050001,13", list("4", "早"));
            // Item 5 looks up optioncode 1 of option 31, whose reserve1 adds a.state = 1. Only
            // bill 5 is unapproved.
            Assert.Equal("GD202403070001,2", list("5", "1"));
            Assert.Equal("GD202403070001,2", list("6", "1"));
            Assert.Equal("GD202403050001,13|GD202403070001,2", list("6", "0"));
            // Item 7 picks the second branch of its "1:...|2:..." list, storage W2, which holds
            // bill 5.
            Assert.Equal("GD202403070001,2", list("7", "2"));
            // Item 8's first branch is sum(b.num)>5, a condition on the total: 13 passes and 2
            // does not.
            Assert.Equal("GD202403050001,13", list("8", "1"));
            // The item 9 code filter is applied before summing, so bill 1 shows only its 1002 line
            // (3), not 13.
            Assert.Equal("GD202403050001,3|GD202403070001,2", list("9", "1002"));
            Assert.Equal("GD202403050001,13|GD202403070001,2", list("9", "1001,1002"));
        }

        [Fact]
        public void ProductPickersMatchCodeNameOrShortName()
        {
            BillBase jh = Factory.GetBill("JH");
            Assert.Equal("1001,白菜", Rows(jh.GetProduct("白")));
            Assert.Equal("猪肉", Rows(jh.GetProductByCode("1002")));
            // "100" is part of both product codes, so both rows come back.
            Assert.Equal(2, jh.GetProductByKey("100").Tables[0].Rows.Count);
            Assert.Equal("1,猪肉,1002,20,肉类,斤", Rows(jh.GetProductByKey("猪").Tables[0]));
            Assert.Equal("1,白菜,1001,2,蔬菜,斤", Rows(jh.GetProductByKey("bc").Tables[0]));
        }

        [Fact]
        public void CheckBillRunsTheProcedureItsConstructNames()
        {
            BillBase jh = Factory.GetBill("JH");
            // The first call moves bill 5 from state 1 to 2 and returns checkbill's ROW_COUNT of
            // 1. The repeat matches no state-1 row and gives 0, and so does the unknown type XX.
            Assert.Equal("1", jh.CheckBill("JH", "5", "u9"));
            Assert.Equal("2,u9", Query("select state,checkuserid from goodsmain where id = 5"));
            Assert.Equal("0", jh.CheckBill("JH", "5", "u9"));
            Assert.Equal("0", jh.CheckBill("XX", "5", "u9"));
        }

        [Fact]
        public void ReadPreviousAndNextStayWithinTheBillTypeAndLiveBills()
        {
            BillBase jh = Factory.GetBill("JH"), pb = Factory.GetBill("PB"), cg = Factory.GetBill("CG");
            Assert.Equal("早市", jh.GetBillById("1").Rows[0]["description"]);
            // The JH bills are ids 1 and 5. Previous of 5 is 1 and previous of 1 is empty. An id
            // of -1 gives the last bill for previous (5) and the first for next (1).
            Assert.Equal("1,,5,5,,1", string.Join(",", jh.GetPreIdById(5, "JH"), jh.GetPreIdById(1, "JH"), jh.GetPreIdById(-1, "JH"), jh.GetNextIdById(1, "JH"), jh.GetNextIdById(5, "JH"), jh.GetNextIdById(-1, "JH")));
            Assert.Equal("1", pb.DeleteBillById(2, "u1"));
            // Once PB bill 2 is deleted, PB bill 1 stands alone, so it has no next but is the
            // answer for -1. CG has only order 1.
            Assert.Equal(",1,", string.Join(",", pb.GetNextIdById(1, "PB"), pb.GetPreIdById(-1, "PB"), cg.GetNextIdById(1, "CG")));
        }

        [Fact]
        public void CopyCancelAndDeleteBills()
        {
            BillBase jh = Factory.GetBill("JH");
            // The seed holds goodsmain ids up to 7, so the copy becomes bill 8 and the cancel bill
            // 9. The cancel's item quantities are negated: 10 and 3 become -10 and -3.
            Assert.Equal("8", jh.CopyBillById(1, "u2"));
            Assert.Equal("9", jh.CancelBillById(1, "u2"));
            // Attribute tells the two apart: 0 on the copy, 1 on the cancel. Both are in state 1
            // and owned by u2.
            Assert.Equal("JH,1,u2,0|JH,1,u2,1", Query("select billtype,state,userid,attribute from goodsmain where id > 7"));
            Assert.Equal("8,1001,10|8,1002,3|9,1001,-10|9,1002,-3", Query("select parentid,code,num from goodsitem where parentid > 7"));
            // The PB copy becomes inventorybillmain 3 and carries over bill 1's single line of 6.
            Assert.Equal("3", Factory.GetBill("PB").CopyBillById(1, "u2"));
            Assert.Equal("3,1001,6", Query("select parentid,code,num from inventorybillitem where parentid = 3"));
            Assert.Equal("2", Factory.GetBill("CG").CancelBillById(1, "u2"));
            Assert.Equal("2,1001,-30", Query("select parentid,code,num from orderitem where parentid = 2"));
            // Each copy or cancel writes one operatelog row whose content is source id, colon, new
            // id.
            Assert.Equal("复制,1:8|复制,1:9|复制PB,1:3|复制订单,1:2", Query("select operate,logcontent from operatelog"));

            Assert.Equal("1", jh.DeleteBillById(8, "u3"));
            Assert.Equal(0, jh.GetBillById("8").Rows.Count);
            // Deleting unapproved bill 8 returns "1". Approved bill 1 returns "2", and only one
            // log row for u3 exists, so the refused delete logs nothing.
            Assert.Equal("2", jh.DeleteBillById(1, "u3"));
            Assert.Equal("删除JH", Query("select operate from operatelog where userid = 'u3'"));
        }

        [Fact]
        public void GetBillAutoGivesABillOfTheTypeAsked()
        {
            Factory.GetBillAuto("JH");
            // TH bill 7 is still in state 1. Its log row records the bill's billId, not its
            // numeric id.
            Assert.Equal("1", Factory.GetBillAuto("TH").DeleteBillById(7, "u4"));
            Assert.Equal("删除TH,GD202403080001", Query("select operate,logcontent from operatelog where userid = 'u4'"));
        }

        [Fact]
        public void StockCountTimeLocksBillsBeforeTheLastCount()
        {
            BillBase jh = Factory.GetBill("JH");
            // W1 has a count, inventory 1. A time after it returns true and one before it returns
            // false; W9 has no count and returns true.
            Assert.True(jh.HaveTimeUpInventoryTime("W1", "2024-03-11 00:00:00"));
            Assert.False(jh.HaveTimeUpInventoryTime("W1", "2024-03-09 00:00:00"));
            Assert.True(jh.HaveTimeUpInventoryTime("W9", "2024-03-09 00:00:00"));
        }

        [Fact]
        public void InventoryGuardsAndUnpostedBills()
        {
            Inventory inventory = Factory.GetInventory();
            Assert.Equal("盈亏", inventory.HbBillType["YK"]);
            // Inventory 1 in W1 is in state '01'. Passing -1 finds it, and excluding id 1 leaves
            // none.
            Assert.True(inventory.HaveInventoryUnChecked("W1", -1));
            Assert.False(inventory.HaveInventoryUnChecked("W1", 1));
            Assert.True(inventory.HaveInventoryAfterTime(new DateTime(2024, 3, 9), "W1"));
            Assert.False(inventory.HaveInventoryAfterTime(new DateTime(2024, 3, 10), "W1"));
            // D1 is the storage of ZB bill 6, added after the time given. For W1, no bill is later
            // than bill 7's own time.
            Assert.True(inventory.HaveGoodsmainAfterTime(new DateTime(2024, 3, 7, 10, 30, 0), "D1"));
            Assert.False(inventory.HaveGoodsmainAfterTime(new DateTime(2024, 3, 8, 10, 0, 0), "W1"));
            Assert.True(inventory.HaveUncheckInventoryBill(1));
            // The only W1 bill in state 1 is TH bill 7, and the only W2 one is JH bill 5.
            Assert.Equal("TH,1", Rows(inventory.GetUnCheckBill("W1")));
            Assert.Equal("JH,1", Rows(inventory.GetUnCheckBill("W2")));
        }

        [Fact]
        public void CheckInventoryPostsTheCountOnce()
        {
            Inventory inventory = Factory.GetInventory();
            // The count bills for inventory 1 add 6 + 2 = 8 for 1001 and nothing for 1002. Against
            // booked amounts of 10 and 5, that gives discrepancies of -2 and -5.
            Assert.True(inventory.CheckInventory(1, "u5"));
            Assert.True(inventory.IsChecked(1));
            Assert.Equal("1001,8,10,-2|1002,0,5,-5", Query("select code,realnum,accountnum,discrepantnum from inventoryitem order by code"));
            // Stock for 1001 goes from 10 to 8, with initialnum set to 8. 1002 had no storage row
            // and comes out at -5, with initialnum 0.
            Assert.Equal("1001,8,8|1002,-5,0", Query("select code,num,initialnum from storage order by code"));
            Assert.Equal("YK,2,W1,u5", Query("select billtype,state,storageid,checkuserid from goodsmain where billtype = 'YK'"));
            // The approved YK bill is goodsmain 8. Its lines carry the discrepancies, priced at
            // each product's stockprice (2 and 20).
            Assert.Equal("1001,2,-2|1002,20,-5", Query("select code,price,num from goodsitem where parentid = 8"));
            // A count already posted returns false, and so does unknown inventory 9.
            Assert.False(inventory.CheckInventory(1, "u5"));
            Assert.False(inventory.CheckInventory(9, "u5"));
        }

        [Fact]
        public void ProductMovementsAndPurchasePriceHistory()
        {
            Storage storage = Factory.GetStorage();
            // There is one row per goodsitem of 1001, from bills 1, 2, 3, 4 and 6. Each row
            // carries its bill type's short name and numericdirection from billconstruct.
            Assert.Equal("进,1,10|退,-1,1|领,-1,4|退料,1,1|直拨,1,5", Rows(storage.GetProductDetailById("1001"), "billshortname", "numericdirection", "num"));
            // Only approved JH bill 1 falls in the window. Its line shows price 2, quantity 10 and
            // amount 20.
            Assert.Equal("2024-03-05,GD202403050001,鲜菜行,早市,2,10,20,1,,进", Rows(storage.GetHistoryPriceById("1001", "", March1, March7, true, false)));
            Assert.Equal(2, storage.GetHistoryPriceById("1001", "S1", March1, March7, true, true).Rows.Count);
        }

        [Fact]
        public void SupplierStatisticsCountApprovedPurchasesReturnsAndTransfers()
        {
            Storage storage = Factory.GetStorage();
            // S1's approved bills in the window are JH 1 (10), TH 2 (1) and ZB 6 (5). JH bill 5 is
            // in state 1 and drops out.
            Assert.Equal("进,10|退,1|直拨,5", Rows(storage.GetSupplyStat0("1", "S1", March1, March7), "billshortname", "num"));
            // For 1001: bought 10 for 20, returned 1 for 2, transferred 5 for 10. For 1002: bought
            // 3 for 60, and its return and transfer columns are empty.
            Assert.Equal("1001,白菜,斤,蔬菜,10,20,1,2,5,10|1002,猪肉,斤,肉类,3,60,,,,", Rows(storage.GetSupplyStat1("", "", March1, March7)));
            Assert.Equal("蔬菜,10,20,1,2,5,10|肉类,3,60,,,,", Rows(storage.GetSupplyStat2("", "", March1, March7)));
            // Per supplier, S1's purchases add up to 10 + 3 = 13 units and 20 + 60 = 80.
            Assert.Equal("鲜菜行,13,80,1,2,5,10", Rows(storage.GetSupplyStat3("", "S1", March1, March7)));
        }

        [Fact]
        public void DepartmentConsumptionCountsRequisitionsReturnsAndTransfers()
        {
            Storage storage = Factory.GetStorage();
            // The department report takes LL bill 3 (4) and TL bill 4 (1), both with relationid
            // D1. It also takes ZB bill 6 (5), whose storageID is D1.
            Assert.Equal("领,4|退料,1|直拨,5", Rows(storage.GetDepartmentConsume0("", "", March1, March7), "billshortname", "num"));
            Assert.Equal("1001,白菜,斤,蔬菜,4,8,1,2,5,10", Rows(storage.GetDepartmentConsume1("", "D1", March1, March7)));
            Assert.Equal("蔬菜,4,8,1,2,5,10", Rows(storage.GetDepartmentConsume2("1", "", March1, March7)));
            Assert.Equal("厨房,4,8,1,2,5,10", Rows(storage.GetDepartmentConsume3("", "D1", March1, March7)));
        }

        [Fact]
        public void PrintTemplateIsReadAndFilledWithData()
        {
            Print print = Factory.GetPrint();
            // Detail rows of section 0 come back ordered by their last column, although the seed
            // inserts 2 before 1.
            Assert.Equal("1,0,1|1,0,2", Rows(print.GetPrintTableDetail0ById(1)));
            Assert.Equal("1,1,1", Rows(print.GetPrintTableDetail1ById(1)));
            // {id} is replaced by the Hashtable's value in both the where clause and the quoted
            // literal, giving "No.1".
            Assert.Equal("GD202403050001,No.1", Rows(print.GetPrintData(1, new Hashtable { { "id", "1" } }, 0)));
            Assert.Equal("1001,10|1002,3", Rows(print.GetPrintData(1, new Hashtable { { "id", "1" } }, 1)));
            // Print id 9 has no printtable row, so the result is null.
            Assert.Null(print.GetPrintData(9, new Hashtable(), 0));
        }
    }
}
