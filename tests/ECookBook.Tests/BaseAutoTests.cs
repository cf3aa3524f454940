/*
 * Tests record handling driven by userinterface metadata, through SystemOption for option 8 of
 * table 4 and through CommonAuto for table 9. Seed describes each field: its flags for list,
 * query, edit and hidden use, server-side check procedures, lookups into systemoption, and a
 * sub-table link to menuoption. The constructor reapplies Seed before every test, so additions and
 * deletions don't leak between tests. Record builds the field-name-to-value Hashtable the add and
 * update calls take. Rows and Query come from BackOfficeTests.
 */
using System.Collections;
using SynoDex.DAL;
using SynoDex.DAL.Objects;
using Xunit;
using static ECookBook.Tests.BackOfficeTests;

namespace ECookBook.Tests
{
    /// <summary>The metadata-driven records of BaseAuto, through SystemOption and Factory.GetCommonByTableId.</summary>
    public class BaseAutoTests
    {
        /// <summary>
        /// Option 8 has records 1 to 3 and option 5 has printers P1 and P2. Record 3 is linked in
        /// menuoption to P1 (state 1) and P2 (state 0). checkcode returns 1 only for all-digit
        /// values, checkdel returns 0 for '01', and aftersave writes 'saved' plus its flag into
        /// memos and returns ROW_COUNT().
        /// </summary>
        const string Seed = @"
INSERT INTO tables(id,tablename,zhname,cssfile,AfterSave) VALUES (4,'systemoption','系统选项','t.css','aftersave'),(9,'mytest','测试','','');
INSERT INTO options(id,optionname,insertoptionid,cssfile) VALUES (8,'支付方式','1','o.css'),(9,'测试','0',NULL);
INSERT INTO systemoption(id,optionid,optioncode,optionname,orderid,memos,reserve2,state) VALUES
 (1,8,'01','现金',2,'','P1','1'),(2,8,'02','刷卡',1,'','P1','1'),(3,8,'03','挂账',3,'','P2','1'),(11,5,'P1','厨房打印',1,'','','1'),(12,5,'P2','吧台打印',2,'','','1');
INSERT INTO menuoption(menuid,optionid,state) VALUES (3,'P1','1'),(3,'P2','0');
INSERT INTO userinterface(tableid,optionid,state,ishidden,isCanModify,isquery,isModify,isshowgrid,orderid,fieldname,ZhName,valueType,TreeSelect,InputType,
 checkfunctionatserver,checkfunctionatservererror,defaultValue,RelationTable,textField,valueField,conditionString,conditionsymbol,subtable,subtablekey,subtablevalue,
 SubDefaultFieldName,SubDefaultFieldValue,subDefaultQuery,CheckFunctionAtServerDelete,CheckFunctionAtServerErrorDelete) VALUES
 (4,8,'1','0','1','1','1','1',1,'optioncode','编号','0','','1','checkcode','须为数字','','','','','','0','','','','','','','checkdel','不能删除'),
 (4,8,'1','0','1','1','1','1',2,'optionname','名称','0','','1','','','','','','','','1','','','','','','',NULL,NULL),
 (4,8,'1','0','1','0','1','1',3,'orderid','排序','1','','1','','','','','','','','0','','','','','','',NULL,NULL),
 (4,8,'1','0','1','0','1','0',4,'memos','备注','0','','1','','','','','','','','0','','','','','','',NULL,NULL),
 (4,8,'1','0','1','1','1','1',5,'printers','打印机','8','1','1','','','','systemoption','optionname','optioncode',' and [__alias__]optionid = 5','0','menuoption','menuid','optionid','state','1','1',NULL,NULL),
 (4,8,'1','0','1','0','1','1',6,'reserve2','默认打印','0','','1','','','','systemoption','optionname','optioncode',' and [__alias__]optionid = 5','0','','','','','','',NULL,NULL),
 (4,8,'1','1','0','0','0','0',7,'state','状态','0','','','','','1','','','','','','','','','','','',NULL,NULL),
 (4,8,'1','1','0','0','0','0',8,'reserve3','备用','0','','','','','','','','','','','','','','','','',NULL,NULL),
 (9,NULL,'1','0','1','0','1','1',1,'orderid','序号','1','','1','','','','','','','','0','','','','','','',NULL,NULL),
 (9,NULL,'1','1','0','0','0','0',2,'state','状态','0','','','','','1','','','','','','','','','','','',NULL,NULL);
DROP PROCEDURE IF EXISTS checkcode; DROP PROCEDURE IF EXISTS checkdel; DROP PROCEDURE IF EXISTS aftersave;
DELIMITER //
CREATE PROCEDURE checkcode(IN p_value varchar(100), OUT r int) BEGIN SET r = p_value REGEXP '^[0-9]+$'; END //
CREATE PROCEDURE checkdel(IN p_value varchar(100), OUT r int) BEGIN SET r = p_value <> '01'; END //
CREATE PROCEDURE aftersave(IN p_id int, IN p_isadd varchar(10), OUT r int) BEGIN
  UPDATE systemoption SET memos = CONCAT('saved', p_isadd) WHERE id = p_id; SET r = ROW_COUNT(); END //
DELIMITER ;";

        /// <summary>
        /// Field initializers run before the constructor body, so this object is obtained before
        /// Seed is applied.
        /// </summary>
        readonly SystemOption options = Factory.GetSystemOption();

        public BaseAutoTests()
        {
            SynodexDatabase.Create(Seed);
        }

        static Hashtable Record(string code, string name, string printers)
        {
            // printers takes a list of bracketed codes such as "[P1],[P2]", one menuoption row per
            // code. An empty string adds none.
            return new Hashtable { { "optioncode", code }, { "optionname", name }, { "orderid", "4" }, { "memos", "m" }, { "printers", printers }, { "reserve2", "P2" } };
        }

        [Fact]
        public void UserInterfaceMetadataPicksTheFieldsOfEachUse()
        {
            Assert.Equal(6, options.GetUserInterfaceByOptionId(8).Rows.Count);
            Assert.Equal(6, options.GetUserInterfaceEditByOptionId(8).Rows.Count);
            // The counts follow the seeded flags. isquery is 1 on three fields (optioncode,
            // optionname, printers), ishidden on two (state, reserve3), and isshowgrid on five.
            Assert.Equal(3, options.GetUserInterfaceQueryByOptionId(8).Rows.Count);
            Assert.Equal(6, options.GetUserInterfaceModifyByOptionId(8).Rows.Count);
            Assert.Equal(2, options.GetUserInterfaceHiddenByOptionId(8).Rows.Count);
            Assert.Equal(5, options.GetFieldByOptionId(8).Rows.Count);
            Assert.Equal("optionname|", options.GetUserinterfaceField(1, "fieldname", 8) + "|" + options.GetUserinterfaceField(5, "fieldname", 8));
        }

        [Fact]
        public void LookupsReadRelatedAndSubTables()
        {
            // [__alias__] in the condition is resolved for the lookup table. The rows come back in
            // orderid order.
            Assert.Equal("厨房打印|吧台打印", Rows(options.GetCustomResult("systemoption", " and [__alias__]optionid = 5", "order by orderid"), "optionname"));
            Assert.Equal("刷卡", options.GetCustomText("systemoption", "optionname", "optioncode", "02", " and [__alias__]optionid = 8"));
            Assert.Equal("[P1]|厨房打印", options.GetSubResultTextOrValue(5, 3, 0) + "|" + options.GetUserinterfaceValue(5, 3, 1));
            // Option 8 records sort by orderid: 02 (1), 01 (2), 03 (3).
            Assert.Equal("02|01|03", Rows(options.GetSystemOptionByOptionId(8), "optioncode"));
            Assert.Equal("5", options.GetSql("select count(*) from systemoption"));
        }

        [Fact]
        public void AddDataInsertsTheRecordItsSubTableRowsAndHiddenDefaults()
        {
            // The printers list inserts one menuoption row per code, with state from
            // SubDefaultFieldValue 1. Hidden field state gets its defaultValue 1, and reserve3
            // stays empty.
            Assert.True(options.AddData(Record("04", "微信", "[P1],[P2]"), out string id, out string error, 8), error);
            Assert.Equal("8,04,微信,4,m,P2,,1", Query("select optionid,optioncode,optionname,orderid,memos,reserve2,reserve3,state from systemoption where id = " + id));
            Assert.Equal("P1,1|P2,1", Query("select optionid,state from menuoption where menuid = " + id));

            Assert.True(options.AddData(new Hashtable { { "optioncode", "05" }, { "optionname", "支付宝" }, { "printers", "" } }, out id, out error, 8), error);
            // With orderid and memos left out of the Hashtable, the record stores 0 and an empty
            // string.
            Assert.Equal("05,0,,1", Query("select optioncode,orderid,memos,state from systemoption where id = " + id));

            Assert.False(options.AddData(Record("x6", "代金券", ""), out id, out error, 8));
            // When checkcode rejects "x6", the error joins the field's ZhName with its
            // checkfunctionatservererror text.
            Assert.Equal("编号错误！须为数字", error);

            // A value named by an auto procedure and a blank number go in as parameters.
            options.ScalarQuery("update userinterface set AutoProcedureName = 'upper([__parameter__:optionname])' where fieldname = 'reserve3'");
            Assert.True(options.AddData(new Hashtable { { "optioncode", "06" }, { "optionname", "O'Neil" }, { "orderid", "" }, { "printers", "" } }, out id, out error, 8), error);
            // The name's single quote is stored unchanged. The blank orderid becomes 0, and
            // reserve3 holds the upper() result.
            Assert.Equal("O'Neil,0,O'NEIL", Query("select optionname,orderid,reserve3 from systemoption where id = " + id));
        }

        [Fact]
        public void UpdateDataWritesTheFieldsAndReplacesSubTableRows()
        {
            Assert.True(options.UpdateData(3, Record("33", "记账", "[P2]"), out string error, 8));
            Assert.Equal("33,记账,4,m,P2", Query("select optioncode,optionname,orderid,memos,reserve2 from systemoption where id = 3"));
            // Record 3's P1 row (state 1) is gone and a new P2 row with state 1 is added. The
            // seeded P2 row with state 0 remains.
            Assert.Equal("P2,0|P2,1", Query("select optionid,state from menuoption where menuid = 3 order by id"));
            Assert.False(options.UpdateData(3, Record("ab", "记账", "[P2]"), out error, 8));
            Assert.Equal("编号错误！须为数字", error);

            options.ScalarQuery("update userinterface set AutoProcedureName = 'upper([__parameter__:optionname])' where fieldname = 'memos'");
            Hashtable record = Record("33", "O'Neil", "[P2]");
            record["orderid"] = "";
            Assert.True(options.UpdateData(3, record, out error, 8), error);
            Assert.Equal("O'Neil,0,O'NEIL", Query("select optionname,orderid,memos from systemoption where id = 3"));
        }

        [Fact]
        public void GetDataListsLiveRecordsWithTheirConditions()
        {
            // Each row is code, name, orderid, the sub-table marker for printers, the reserve2
            // lookup name, and id, in orderid order.
            Assert.Equal("02,刷卡,1,__querysubtable__5,厨房打印,2|01,现金,2,__querysubtable__5,厨房打印,1|03,挂账,3,__querysubtable__5,吧台打印,3", Rows(options.GetData(8)));
            // Key 2 is optionname, whose conditionsymbol 1 makes a pattern match. Key 1 is
            // optioncode and matches exactly.
            Assert.Equal("2", Rows(options.GetData(new Hashtable { { "2", "%卡%" } }, 8), "id"));
            Assert.Equal("1", Rows(options.GetData(new Hashtable { { "1", "01" } }, 8), "id"));
            // The printers filter takes a code list. Only record 3 has a state-1 menuoption row
            // for P1, and P9 matches nothing.
            Assert.Equal("3", Rows(options.GetData(new Hashtable { { "5", "P1,P9" } }, 8), "id"));
            Assert.Equal("挂账", Rows(options.GetDataById(3, 8), "optionname"));
            Assert.True(options.DeleteDataAsXById(3));
            // Record 3 is still in the table but no longer listed.
            Assert.Equal("2|1", Rows(options.GetData(8), "id"));
        }

        [Fact]
        public void DeleteChecksThenRemovesRecords()
        {
            Assert.False(options.CheckDelete(1, "8", out string error));
            // checkdel refuses code '01' and the error is built as it is for the add check. A
            // missing id gives its own message.
            Assert.Equal("编号错误！不能删除", error);
            Assert.True(options.CheckDelete(2, "8", out error));
            Assert.False(options.CheckDelete(99, "8", out error));
            Assert.Equal("没有相应的数据！", error);
            Assert.True(options.DeleteDataById(2));
            // With id -1, the row to delete is found by the Hashtable's field value, here
            // optioncode 03. That leaves ids 1, 11 and 12.
            Assert.True(options.DeleteRowById(-1, new Hashtable { { "optioncode", "03" } }, 8));
            Assert.Equal("1|11|12", Query("select id from systemoption order by id"));
        }

        [Fact]
        public void UpdateDataOrderByIdSwapsWithTheNeighbour()
        {
            // Record 1 (orderid 2) moves up by trading orderid with record 2 (orderid 1). Moving
            // it down trades them back.
            Assert.True(options.UpdateDataOrderById(1, "up"));
            Assert.Equal("1,1|2,2|3,3", Query("select id,orderid from systemoption where optionid = 8 order by id"));
            Assert.True(options.UpdateDataOrderById(1, "down"));
            Assert.Equal("1,2|2,1|3,3", Query("select id,orderid from systemoption where optionid = 8 order by id"));
        }

        [Fact]
        public void PreviousAndNextFollowTheOrderId()
        {
            // orderid: 2 -> 1, 1 -> 2, 3 -> 3
            Hashtable none = new Hashtable();
            // Record 3 (orderid 3) is preceded by 1, and 1 by 2. Record 2 comes first, so it has
            // no previous. An id of -1 gives the last, 3.
            Assert.Equal("1,2,,3", string.Join(",", options.GetPreIdById(3, none, 8), options.GetPreIdById(1, none, 8), options.GetPreIdById(2, none, 8), options.GetPreIdById(-1, none, 8)));
            Assert.Equal("1,3,,2", string.Join(",", options.GetNextIdById(2, none, 8), options.GetNextIdById(1, none, 8), options.GetNextIdById(3, none, 8), options.GetNextIdById(-1, none, 8)));
            // A Hashtable filter limits the neighbours. Only record 3 has reserve2 P2, and among
            // the P1 records (1 and 2) the one before 1 is 2.
            Assert.Equal("3,2", options.GetNextIdById(-1, new Hashtable { { "reserve2", "P2" } }, 8) + "," + options.GetPreIdById(1, new Hashtable { { "reserve2", "P1" } }, 8));
            Assert.Equal("1,1", options.GetPreIdById2(3, "optionid", none, 8) + "," + options.GetNextIdById2(2, "optionid", none, 8));
        }

        [Fact]
        public void TableAndOptionSettingsFallBackFromOptionToTable()
        {
            // Option 8 has its own css file. Option 9's is NULL, so it falls back to table 4's
            // t.css, and so does option -1.
            Assert.Equal("o.css|t.css|t.css", options.GetCssFile("4", "8") + "|" + options.GetCssFile("4", "9") + "|" + options.GetCssFile("4", "-1"));
            Assert.Equal("aftersave|", options.GetAfterSave("4", "8") + "|" + options.GetSortStyle("4", "8"));
            Assert.Equal("systemoption|系统选项|支付方式|4", options.GetTableNameById(4) + "|" + options.GetTableNameZhNameById(4) + "|" + options.GetTableNameZhNameById(4, 8) + "|" + options.GetTableIdByName("systemoption"));
            // The insertoptionid values '1' and '0' map to true and false.
            Assert.True(options.InsertOptionId(8));
            Assert.False(options.InsertOptionId(9));
            Assert.Equal("o.css", options.GetOptionCssFile(8));
        }

        [Fact]
        public void ExecAfterSaveRunsTheProcedureTheSettingsName()
        {
            // The procedure updates record 1, so ROW_COUNT is 1 and the call returns true. Id 99
            // matches no row and gives false.
            Assert.True(options.ExecAfterSave(options.GetAfterSave("4", "8"), 1, "1"));
            Assert.Equal("saved1", Query("select memos from systemoption where id = 1"));
            Assert.False(options.ExecAfterSave("aftersave", 99, "0"));
        }

        [Fact]
        public void ServerChecksAndAfterSaveGiveTheirConnectionsBack()
        {
            // THREADS_CONNECTED is the server's count of open sessions. The loop makes twelve
            // calls that take both passing and failing check paths. If each call held its
            // connection, the count would rise by about twelve, and the range allows at most two
            // more.
            string sessions = "select variable_value from information_schema.global_status where variable_name = 'THREADS_CONNECTED'";
            int before = int.Parse(Query(sessions));
            for (int i = 0; i < 3; i++)
            {
                options.UpdateData(3, Record("33", "记账", "[P2]"), out string error, 8);
                options.AddData(Record("x" + i, "代金券", ""), out string id, out error, 8);
                options.CheckDelete(1, "8", out error);
                options.ExecAfterSave("aftersave", 1, "1");
            }
            Assert.InRange(int.Parse(Query(sessions)) - before, -12, 2);
        }

        [Fact]
        public void CommonAutoByTableIdWorksOnItsOwnTable()
        {
            CommonAuto mytest = Factory.GetCommonByTableId(9);
            // Table 9's metadata has only orderid and state, so GetData returns orderid 5 followed
            // by the new id.
            Assert.True(mytest.AddData(new Hashtable { { "orderid", "5" } }, out string id, out string error), error);
            Assert.Equal("5," + id, Rows(mytest.GetData()));
        }
    }
}
