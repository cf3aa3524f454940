/*
 * Checks the takings reports of the Sale service, the payment breakdown from Business and the
 * shift handover records of Finance, all against two seeded days of sales. The constructor reseeds
 * before each test. Rows flattens chosen columns into text, showing nulls as '-' and decimals
 * without trailing zeros, so a whole report fits one string.
 */
using System;
using System.Collections;
using System.Data;
using SynoDex.DAL;
using SynoDex.DAL.Objects;
using Xunit;

namespace ECookBook.Tests
{
    public class TakingsTests
    {
        // Day 1: cash 50 and 10 dollars at 6.8; dishes 3 x 20 at rebate 90 and one comped; 2 beers.
        // Day 2: cash 30 for one dish at 28.
        const string Seed = @"
insert into systemoption(optionid,optioncode,optionname,orderid,reserve1,state) values
 (8,'01','现金',1,'1','1'),(8,'02','美元',2,'6.8','1'),(8,'03','支票',3,'1','0'),(46,'D1','热菜',1,null,'1'),(46,'D2','凉菜',2,null,'1');
insert into menu(id,menuname,unit,price,state,productdepartment) values (1,'宫保鸡丁','份',28,'1','D1'),(2,'拍黄瓜','份',10,'1','D2');
insert into classmode(id,modename,state) values (10001,'酒水','1');
insert into class(id,classname,classmodeid,orderid,state) values (1,'啤酒',10001,1,'1');
insert into setting values ('AlcoholClassMode','','10001','1');
insert into product(code,productname,classid,state,unit,price) values ('B01','青岛啤酒',1,'1','瓶',8);
insert into sale(id,tableid,intime,rebate) values ('202401010001','A01','2024-01-01 12:00','90'),('202401020001','A01','2024-01-02 19:00','100');
insert into pay values ('202401010001',1,'01',50,1),('202401010001',2,'02',10,6.8),('202401020001',1,'01',30,1);
insert into saleitem(id,indexid,menuid,realprice,number,largess) values
 ('202401010001',1,'1',20,3,'0'),('202401010001',2,'2',10,1,'1'),('202401020001',1,'1',28,1,'0');
insert into saleproduct values ('SP1','202401010001','2024-01-01 12:00',16,16);
insert into saleproductitem(id,indexid,code,realprice,gain,number) values ('SP1',1,'B01',8,3,2);";

        readonly Sale sale = Factory.GetSale();
        readonly Finance finance = Factory.GetFinance();

        public TakingsTests()
        {
            // xUnit builds a new instance per test, so this runs before each test.
            SynodexDatabase.Create(Seed);
        }

        static string Rows(DataTable table, params string[] columns)
        {
            return string.Join(";", Array.ConvertAll(table.Select(), r => string.Join("|", Array.ConvertAll(columns,
                c => r[c] is DBNull ? "-" : r[c] is decimal ? ((decimal)r[c]).ToString("0.##") : r[c].ToString()))));
        }

        [Fact]
        public void TakingsByPayTypeCountTheEndDayInFull()
        {
            // Cash is 50 + 30 = 80, and dollars are 10 at 6.8, totalled as 68. The end date
            // 2024-01-02 takes in that day's 19:00 sale, while ending on 2024-01-01 leaves it out.
            Assert.Equal("现金|80|80;美元|10|68", Rows(sale.GetPay("2024-01-01", "2024-01-02"), "optionname", "cash", "cashtotal"));
            Assert.Equal("现金|50|50;美元|10|68", Rows(sale.GetPay("2024-01-01", "2024-01-01"), "optionname", "cash", "cashtotal"));
            Assert.Equal("2024-01-01|01|50;2024-01-01|02|68;2024-01-02|01|30", Rows(sale.GetPayGroupByDay("2024-01-01", "2024-01-02"), "rq", "optioncode", "cashtotal"));
        }

        [Fact]
        public void TakingsByCategoryApplyTheRebateAndLeaveOutCompedDishes()
        {
            // D1 is 3 × 20 at rebate 90, which is 54, plus 28 at rebate 100, giving 82. D2's only
            // dish was comped, so D2 shows 0 but still has a row.
            Assert.Equal("D1|82;D2|0", Rows(sale.GetIncome("2024-01-01", "2024-01-02"), "optioncode", "total"));
            Assert.Equal("2024-01-01|D1|54;2024-01-01|D2|0;2024-01-02|D1|28", Rows(sale.GetIncomeGroupByDay("2024-01-01", "2024-01-02"), "rq", "optioncode", "total"));
        }

        [Fact]
        public void DrinkTakingsAndGainPerDrinkClass()
        {
            // Two beers at 8 make 16, and a gain of 3 on each makes 6.
            Assert.Equal("啤酒|16|6", Rows(sale.GetIncomeAlcohol("2024-01-01", "2024-01-02"), "classname", "total", "gain"));
            Assert.Equal("2024-01-01|啤酒|16", Rows(sale.GetIncomeAlcoholGroupByDay("2024-01-01", "2024-01-02"), "rq", "classname", "total"));
        }

        [Fact]
        public void ARangeWithNoTakingsListsEveryTypeEmpty()
        {
            // With no sales, every active type still gets a row with null values; style 03 is
            // inactive and is not listed.
            Assert.Equal("01|-;02|-", Rows(sale.GetPay("2023-01-01", "2023-12-31"), "optioncode", "cash"));
            Assert.Equal("01|-;02|-", Rows(sale.GetPayGroupByDay("2023-01-01", "2023-12-31"), "optioncode", "rq"));
            Assert.Equal("D1|-;D2|-", Rows(sale.GetIncome("2023-01-01", "2023-12-31"), "optioncode", "total"));
            Assert.Equal("啤酒|-", Rows(sale.GetIncomeAlcohol("2023-01-01", "2023-12-31"), "classname", "total"));
        }

        [Fact]
        public void PayStyleDepartmentAndDrinkClassLists()
        {
            Assert.Equal("01|现金;02|美元", Rows(sale.GetPayStyle(), "optioncode", "optionname"));
            Assert.Equal("D1|热菜;D2|凉菜", Rows(sale.GetProductDepartment(), "optioncode", "optionname"));
            Assert.Equal("1|啤酒", Rows(sale.GetAlcoholClass(), "id", "classname"));
        }

        [Fact]
        public void PaymentLinesOfASaleShowTheRateTheyAreTotalledWith()
        {
            Business business = Factory.GetBusiness();

            // The last entry is the sum, 50 + 10 × 6.8 = 118. An unknown sale gives only that
            // entry, at 0.
            Assert.Equal(new object[] { "现金:50", "美元:10*6.8", "合计:118" }, business.GetPayDetail("202401010001").ToArray());
            Assert.Equal(new object[] { "合计:0" }, business.GetPayDetail("nosale").ToArray());
        }

        [Fact]
        public void ShiftHandoverSavesUpdatesAndDropsTheCashiersCount()
        {
            // Before any save, each active style reads 0 for the cashier.
            Assert.Equal("01|0;02|0", Rows(finance.GetCashierPay("2024-01-01", "u1"), "optioncode", "je"));
            Assert.Equal(0, finance.GetCashierPayTotal("2024-01-01", "u1"));

            // The total is 500 + 10 × 6.8 = 568. Style 03, which is inactive, does not appear, and
            // cashier u2 still reads 0.
            Assert.True(finance.SaveCashPay("2024-01-01", "u1", "f1", new Hashtable { { "01", "500" }, { "02", "10" }, { "03", "0" } }));
            Assert.Equal("现金|500|1;美元|10|6.8", Rows(finance.GetCashierPay("2024-01-01", "u1"), "optionname", "je", "reserve1"));
            Assert.Equal(568, finance.GetCashierPayTotal("2024-01-01", "u1"));
            Assert.Equal(0, finance.GetCashierPayTotal("2024-01-01", "u2"));

            // Saving again replaces the count: style 02 goes back to 0 instead of keeping 10, so
            // the total is 400.
            Assert.True(finance.SaveCashPay("2024-01-01", "u1", "f1", new Hashtable { { "01", "400" }, { "02", "0" } }));
            Assert.Equal("01|400;02|0", Rows(finance.GetCashierPay("2024-01-01", "u1"), "optioncode", "je"));
            Assert.Equal(400, finance.GetCashierPayTotal("2024-01-01", "u1"));
        }

        [Fact]
        public void ASupplementaryRecordIsSavedAndReadBack()
        {
            Assert.True(finance.SaveSupplyRecord("2024-01-02", "u1", "f1", new Hashtable { { "02", "20" } }));

            // Only 02 was saved, so 01 reads 0.
            Assert.Equal("01|0;02|20", Rows(finance.GetSupplyRecord("2024-01-02", "u1"), "optioncode", "je"));
        }
    }
}
