/*
 * Drives the front-desk objects from Factory on a SynoDex database that the constructor rebuilds
 * from Seed before each test: Subscribe for bookings, Table for open orders, Command for dishes,
 * ServiceInfo for table calls and Member for lookups. Seed gives two tables, the all-day period
 * P1, the booking source T1, staff u1, two members at level L1, two dishes and a call dated one
 * day back. Dates are read from the clock once, when the class loads. Order ids are checked as D
 * followed by 0001, 0003 and so on.
 */
using System;
using System.Data;
using SynoDex.DAL;
using SynoDex.DAL.Common;
using SynoDex.DAL.Objects;
using Xunit;

namespace ECookBook.Tests
{
    public class FrontDeskTests
    {
        const string Seed = @"
insert into systemoption(optionid,optioncode,optionname,orderid,reserve1,reserve2,state) values
 (10,'A01','一号桌',1,null,null,'1'),(10,'A02','二号桌',2,null,null,'1'),(13,'P1','全天',1,'00:00','23:59','1'),
 (45,'T1','电话',1,null,null,'1'),(12,'L1','金卡',1,'90',null,'1');
insert into pb_staff values ('u1','张三');
insert into member(name,shortname,mobile,level,state) values ('李四','ls','13800001111','L1','1'),('王小二','wxe','13900002222','L1','1');
insert into menu(id,menuname,unit,price,state) values (1,'宫保鸡丁','份',28,'1'),(2,'拍黄瓜','份',10,'1');
insert into serviceinfo(tm,tableid,content,state) values (now() - interval 1 day,'A02','呼叫结账','0');";

        /// <summary>
        /// Today and Tomorrow in yyyy-MM-dd form build booking times and date ranges; D and D2 in
        /// yyyyMMdd form feed CheckSubscribeExists and match order-id prefixes.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd"), Tomorrow = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
        static readonly string D = DateTime.Now.ToString("yyyyMMdd"), D2 = DateTime.Now.AddDays(1).ToString("yyyyMMdd");
        readonly Subscribe subscribe = Factory.GetSubscribe();

        public FrontDeskTests()
        {
            SynodexDatabase.Create(Seed);
        }

        /// <summary>
        /// Books the table at 18:00 on the given day in period P1, with source T1 and staff u1; the
        /// party size is a string, so a non-numeric one can be tried.
        /// </summary>
        bool Book(string table, string day, string number = "6")
        {
            return subscribe.AddSubscibe("王五", "139", "P1", day + " 18:00", table, "100", "", "生日", number, "T1", "u1");
        }

        [Fact]
        public void ABookingIsReadBackByIdDayTableAndOrder()
        {
            Assert.True(Book("A01", Today));
            // A party size of "six" is refused with false.
            Assert.False(Book("A01", Today, "six"));

            DataRow row = subscribe.GetSubscibeById(1).Rows[0];
            Assert.Equal("全天|一号桌|张三|1", row["periodname"] + "|" + row["tablename"] + "|" + row["username"] + "|" + row["state"]);
            string order = subscribe.GetTableinfoIdBySubscribeId("1");
            // The first booking's order id is today's date followed by 0001.
            Assert.Equal(D + "0001", order);
            // An unknown booking gives an empty string, not null.
            Assert.Equal("", subscribe.GetTableinfoIdBySubscribeId("9"));
            Assert.Equal(1, subscribe.GetSubscibeBySaleId(order).Rows[0]["id"]);
            Assert.Equal("电话", subscribe.GetSubscibe(Today, Tomorrow, "1").Rows[0]["subscribename"]);
            // Filtering on state 0 finds nothing, since the new booking has state 1.
            Assert.Equal(0, subscribe.GetSubscibe(Today, Tomorrow, "0").Rows.Count);
            Assert.Single(subscribe.GetCurrentSubscribeTable().Rows);
            Assert.Equal(1, subscribe.GetSubscribeIdByTableId("A01"));
            // A table with no booking gives -1.
            Assert.Equal(-1, subscribe.GetSubscribeIdByTableId("A02"));
            Assert.Equal("A01", subscribe.GetTableById(1));
            Assert.Equal("一号桌", subscribe.GetSubscribeDeskInfoById("1").Rows[0]["optionname"]);
        }

        [Fact]
        public void ABookingClashesOnlyWithAnotherOnItsTableDateAndPeriod()
        {
            Assert.True(Book("A01", Today));
            Assert.True(Book("A02", Tomorrow));

            Assert.True(subscribe.CheckSubscribeExists("A01", D, "P1", -1));
            Assert.False(subscribe.CheckSubscribeExists("A01", D2, "P1", -1));
            // The last argument is a booking id to leave out: leaving out booking 1 clears the
            // clash, while leaving out 2 still finds booking 1.
            Assert.False(subscribe.CheckSubscribeExists("A01", D, "P1", 1));
            Assert.True(subscribe.CheckSubscribeExists("A01", D, "P1", 2));
        }

        [Fact]
        public void EditingABookingMovesItsTableRecordToTheNewTableAndDate()
        {
            Assert.True(Book("A01", Today));

            // The booking moves to A02, tomorrow at 19:00, for 8 people; afterwards a clash is
            // found only under A02 and D2, not under the old table or day.
            Assert.True(subscribe.UpdateSubscibe(1, "王五", "139", "P1", Tomorrow + " 19:00", "A02", "100", "改", "8", "T1"));

            Assert.Equal(8, subscribe.GetSubscibeById(1).Rows[0]["number"]);
            Assert.False(subscribe.CheckSubscribeExists("A01", D, "P1", -1));
            Assert.False(subscribe.CheckSubscribeExists("A02", D, "P1", -1));
            Assert.True(subscribe.CheckSubscribeExists("A02", D2, "P1", -1));
        }

        [Fact]
        public void CancellingOrDeletingABookingFreesItsTable()
        {
            Assert.True(Book("A01", Today));
            Assert.True(Book("A02", Today));
            // A booked table reports state "2".
            Assert.Equal("2", Factory.GetTable().GetStateByTableId("A01"));

            Assert.True(subscribe.CancelSubscibe(1));
            Assert.True(subscribe.DeleteSubscibe(2));

            // Cancelling leaves state 0 and deleting leaves state 3; either way A01 then reports
            // "9" and neither table clashes any more.
            Assert.Equal("0", subscribe.GetSubscribeStateById(1));
            Assert.Equal("3", subscribe.GetSubscribeStateById(2));
            Assert.Equal("9", Factory.GetTable().GetStateByTableId("A01"));
            Assert.False(subscribe.CheckSubscribeExists("A01", D, "P1", -1));
            Assert.False(subscribe.CheckSubscribeExists("A02", D, "P1", -1));
            // UpdateSubscibeState can set a cancelled booking back to state 1.
            Assert.True(subscribe.UpdateSubscibeState(1, "1"));
            Assert.Equal("1", subscribe.GetSubscribeStateById(1));
            // Their order ids stay with the bookings and are not given out again.
            Assert.True(Factory.GetTable().AddTableInfo("A01", 2, "u1", "", "", "u1", ""));
            // Order ids 0001 and 0002 stay with bookings 1 and 2, so the new order gets 0003.
            Assert.Equal(D + "0003", Factory.GetTable().GetTableInfoCurrentIdByTableId("A01"));
        }

        [Fact]
        public void OnArrivalTheBookingBecomesTheTablesOpenOrderWithItsDishes()
        {
            Assert.True(Book("A01", Tomorrow));
            string order = subscribe.GetTableinfoIdBySubscribeId("1");
            // With the last argument 1, the dish goes to the booking, so A01 has no current order
            // until arrival.
            Assert.Equal("1", Command.ChangeNumber("A01", "-1", "1", "1", "0", "1"));
            Assert.Equal("", Factory.GetTable().GetTableInfoCurrentIdByTableId("A01"));

            // Arrival sets state 2, makes the booking's order the table's current one with its
            // dish, and removes the clash for that day.
            Assert.True(subscribe.ArrivalSubscribe(1));

            Assert.Equal("2", subscribe.GetSubscribeStateById(1));
            Assert.Equal(order, Factory.GetTable().GetTableInfoCurrentIdByTableId("A01"));
            Assert.Equal("1", Factory.GetTable().GetTableItem("A01", "1").Rows[0]["menuid"]);
            Assert.False(subscribe.CheckSubscribeExists("A01", D2, "P1", -1));
        }

        [Fact]
        public void CommandsChangeAndDeleteTheBookingsDishesWhileNotSent()
        {
            Assert.True(Book("A01", Today));
            Assert.Equal("1", Command.ChangeNumber("A01", "-1", "1", "1", "0", "1"));
            Assert.Equal("1", Command.ChangeNumber("A01", "-1", "2", "1", "0", "1"));
            // Two dish-2 lines go straight onto the booking's order, one in state 3 and one in
            // state 0, so the commands below have lines to refuse.
            Assert.True(Factory.GetTable().AddItemByTableinfoId(subscribe.GetTableinfoIdBySubscribeId("1"), "2", 10, 10, 1, "3", "0"));
            Assert.True(Factory.GetTable().AddItemByTableinfoId(subscribe.GetTableinfoIdBySubscribeId("1"), "2", 10, 10, 1, "0", "0"));

            Assert.Equal("1", Command.ChangeNumber("A01", "1", "1", "2", "0", "1"));
            Assert.Equal("1", Command.DeleteItemBySubscribeId("1", "2", "2"));
            Assert.Equal("-1015", Command.ChangeNumber("A01", "3", "2", "1", "0", "1"));
            Assert.Equal("-1015", Command.DeleteItemBySubscribeId("1", "3", "2"));
            Assert.Equal("-1020", Command.ChangeNumber("A01", "4", "2", "1", "0", "1"));
            Assert.Equal("0", Command.ChangeNumber("A01", "-1", "999", "1", "0", "1"));
            Assert.Equal("0", Command.ChangeNumber("A01", "-1", "1", "1", "0", "9"));
            Assert.Equal("0", Command.DeleteItemBySubscribeId("9", "1", "1"));

            DataTable dishes = Factory.GetTable().GetTableMenuBySubscribeId("1", false);
            Assert.Equal("1:3,2:1,2:1", string.Join(",", Array.ConvertAll(dishes.Select(), r => r["id"] + ":" + Convert.ToDouble(r["number"]))));
        }

        [Fact]
        public void ATableCallIsListedTodayUntilHandled()
        {
            ServiceInfo service = Factory.GetServiceInfo();
            long call = service.AddNew("A01", "呼叫服务");
            long bill = service.AddNew("A02", "呼叫结账");

            DataTable pending = service.GetCurrentDayInfo();
            // The seeded call from one day back is not listed and the newest comes first; r["id"]
            // comes back as an int, so the long ids are cast to compare.
            Assert.Equal(new object[] { (int)bill, (int)call }, Array.ConvertAll(pending.Select(), r => r["id"]));
            DataRow row = service.GetInfoById(call).Rows[0];
            Assert.Equal("一号桌|呼叫服务|0", row["optionname"] + "|" + row["content"] + "|" + row["state"]);

            Assert.True(service.Process((int)call));
            // Process by table and content marks today's A02 call only: the seeded call with the
            // same table and text keeps state 0.
            Assert.True(service.Process("A02", "呼叫结账"));

            Assert.Empty(service.GetCurrentDayInfo().Rows);
            Assert.Equal("1", service.GetInfoById(bill).Rows[0]["state"]);
            Assert.Equal("0", service.GetInfoById(1).Rows[0]["state"]);
        }

        [Fact]
        public void AMemberIsFoundByMobileNameOrShortnameWithLevelAndDiscount()
        {
            Member member = Factory.GetMember();

            // The key is trimmed and matched inside mobile, name or shortname: " 1380 " finds the
            // mobile 13800001111, "小" the name 王小二 and "wx" the shortname wxe.
            Assert.Equal("李四", member.GetMemberByKey(" 1380 ").Rows[0]["name"]);
            Assert.Equal("王小二", member.GetMemberByKey("小").Rows[0]["name"]);
            Assert.Equal("王小二", member.GetMemberByKey("wx").Rows[0]["name"]);
            DataRow info = member.GetMemberInfo("1").Rows[0];
            // Level L1 is joined to its option row, which gives 金卡 and reserve1 "90".
            Assert.Equal("李四|金卡|90", info["name"] + "|" + info["optionname"] + "|" + info["reserve1"]);
            Assert.Equal("13800001111", member.GetMemberById("1").Rows[0]["mobile"]);
            Assert.Equal("wxe", member.GetMemberByMobile("13900002222").Rows[0]["shortname"]);
            Assert.Equal(2, member.GetMemberIdByMobile("13900002222"));
            // Part of a mobile gives 0, so the whole number is needed.
            Assert.Equal(0, member.GetMemberIdByMobile("1390000"));
        }
    }
}
