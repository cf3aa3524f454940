/*
 * Checks MakeMenu, which builds dish suggestions from price statistics, strategies, priority lists
 * and a member's past sales, and Health, which scores a set of dishes or an order from health
 * items over raw materials. The constructor rebuilds the SynoDex database from
 * MenuCatalogueTests.Seed plus Rows before every test. Rows adds eight dishes with their stuff,
 * one party-size option, two strategies with equal ranges that differ in state and dish count,
 * priority links, four past sales, health items and the lines of order T1. Columns are read
 * through Col from the static using.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SynoDex.DAL;
using SynoDex.DAL.Common;
using SynoDex.DAL.Objects;
using Xunit;
using static ECookBook.Tests.MenuCatalogueTests;

namespace ECookBook.Tests
{
    /// <summary>SynoDex dish suggestions (MakeMenu) and health scores (Health), on the catalogue's seed plus these rows.</summary>
    public class MakeMenuTests
    {
        // Meat dishes (a main stuff in class 3): 1, 3, 9-12 at 30, 25, 40, 60, 80, 100; the others are cole:
        // 2, 6, 7, 8 at 12, 8, 20, 30 and 13 (a soup with no stuff) at 12. Member m1 ate dish 1 twice and dish 2 once.
        // Order T1 holds dishes 1 and 2, a drink, a removed dish 11 and a cancelled dish 12.
        const string Rows = @"
insert into menu(id,menuname,unit,price,orderid,state,taste,printto,container,staple) values (6,'素a','份',8,6,'1','T2','1','C1','0'),
 (7,'素b','份',20,7,'1','T2','1','C1','0'),(8,'素c','份',30,8,'1','T2','1','C1','0'),(9,'荤a','份',40,9,'1','T1','1','C1','0'),
 (10,'荤b','份',60,10,'1','T1','1','C1','0'),(11,'荤c','份',80,11,'1','T1','1','C1','0'),(12,'荤d','份',100,12,'1','T1','1','C1','0'),
 (13,'例汤','份',12,13,'1','T2','1','C1','0');
insert into menustuff(menuid,type,rawmaterialid,state) values (6,'0','P02','1'),(7,'0','P02','1'),(8,'0','P02','1'),(9,'0','P01','1'),
 (10,'0','P01','1'),(11,'0','P01','1'),(11,'0','P03','1'),(12,'0','P03','1');
insert into systemoption(optionid,optioncode,optionname,orderid,reserve1,reserve2,state) values (19,'P8','8人',3,'8','9','1');
insert into strategy(id,peoplemin,peoplemax,moneymin,moneymax,state,menunumber) values (1,1,2,0,100,'1',4),(2,1,2,0,100,'0',9);
insert into strategystuff values (1); insert into strategycontainer values (1);
insert into priority values (2),(9); insert into strategypriority values (2,1),(7,2);
insert into sale(id,tableid,number,memberid,total) values ('S1','A01',2,'m1',42),('S2','A01',2,'m1',30),('S3','A02',6,'',67),('S4','A02',6,'',40);
insert into saleitem(id,indexid,menuid,number) values ('S1',1,'1',1),('S1',2,'2',1),('S2',1,'1',1),('S3',1,'1',1),('S3',2,'2',1),('S3',3,'3',1),
 ('S4',1,'1',1),('S4',2,'6',1),('S4',3,'4',1);
insert into health(id,type,healthvalue) values (1,'0',3),(2,'1',2),(3,'0',4);
insert into healthitem(healthid,flagid,stuffid) values (1,1,'P01'),(1,2,'P02'),(2,1,'P01'),(2,2,'P03'),(3,1,'P02'),(3,3,'P03');
insert into tableitem(id,indexid,menuid,number,state,isalcohol) values ('T1',1,'1',1,'1','0'),('T1',2,'2',1,'1','0'),('T1',3,'D01',1,'1','1'),
 ('T1',4,'11',1,'4','0'),('T1',5,'12',1,'0','0');
";

        public MakeMenuTests()
        {
            SynodexDatabase.Create(Seed + Rows);
        }

        [Fact]
        public void PriceStatisticsSplitMeatAndColeDishes()
        {
            MakeMenu make = Factory.GetMakeMenu();
            // The meat prices add up to 335 over 6 dishes and the cole prices to 82 over 5; 55 and
            // 16 are the whole parts of those means.
            Assert.Equal(55, make.GetAvgPrice(1));
            Assert.Equal(16, make.GetAvgPrice(0));
            Assert.Equal(new[] { "1", "3", "9", "10", "11", "12" }, Col(make.GetMeatOrCole(1), "id").OrderBy(int.Parse));
            Assert.Equal(new[] { "2", "6", "7", "8", "13" }, Col(make.GetMeatOrCole(0), "id").OrderBy(int.Parse));
            // 6 of the 11 dishes are meat.
            Assert.Equal(6m / 11, make.GetMeatRate());
            Assert.Equal(25, make.Get5Value(0.7m, 30, 10));
            Assert.Equal(new List<int> { 35, 45, 45 }, make.GetPerCustomerRange(0.7m));
        }

        [Fact]
        public void StrategiesAndTheNumberOfDishesForAParty()
        {
            MakeMenu make = Factory.GetMakeMenu();
            // Two people spending 50 fit strategy 1; strategy 2 has the same ranges but state 0
            // and is not returned, and 3 people fit neither.
            Assert.Equal(new[] { "1" }, Col(make.GetStrategy(2, 50), "id"));
            Assert.Empty(make.GetStrategy(3, 50).Rows);
            Assert.Equal(new[] { "1" }, Col(make.GetStrategyStuff(1), "StrategyId"));
            Assert.Equal(new[] { "1" }, Col(make.GetStrategyContainer(1), "StrategyId"));
            Assert.Equal(0, make.GetMenuNumberByPeople(0));
            // For 2 people the count is the 4 dishes of active strategy 1.
            Assert.Equal(4, make.GetMenuNumberByPeople(2));
            Assert.Equal(2, make.GetMenuNumberByPeople(6));
            Assert.Equal(5, make.GetMenuNumberByPeople(4));
            Assert.Equal(9, make.GetMenuNumberByPeople(9));
        }

        [Fact]
        public void WithoutPartySizeOptionsThePriceIsTheMeatPriceAndAPartyGetsOneAndAFifthDishesEach()
        {
            MakeMenu make = Factory.GetMakeMenu();
            // ScalarQuery deletes the party-size option row so the calls below run without it.
            make.ScalarQuery("delete from systemoption where optionid = 19");
            Assert.Equal(35, make.Get5Value(0.7m, 33, 10));
            // Seven people at one and a fifth dishes each gives 8.4, and 8 is returned.
            Assert.Equal(8, make.GetMenuNumberByPeople(7));
        }

        [Fact]
        public void CandidatesByStuffAndPriceRankThePriceMatchThenTheStuffClassThenDearOrCheap()
        {
            MakeMenu make = Factory.GetMakeMenu();
            string[] dearFirst = Col(make.GetMenuByStuffAndPrice(MeatCole.MEAT, "3", 40, 0.2m), "menuid");
            // Dish 9 is the only meat dish priced exactly 40, and it leads.
            Assert.Equal(new[] { "9", "11" }, dearFirst.Take(2));
            Assert.Equal(new[] { "10", "12" }, dearFirst.Skip(2).Take(2).OrderBy(int.Parse));
            string[] cheapFirst = Col(make.GetMenuByStuffAndPrice(MeatCole.MEAT, "3", 40, 0.2m, false), "menuid");
            // With false, the cheaper dishes 1 and 3 move up to third and fourth place.
            Assert.Equal(new[] { "1", "3" }, cheapFirst.Skip(2).Take(2).OrderBy(int.Parse));
            string[] cole = Col(make.GetMenuByStuffAndPrice(MeatCole.COLE, "", 12, 0.2m), "menuid");
            // Only four of the five cole dishes come back, with dish 2 first and dish 6 last.
            Assert.Equal(new[] { "2", "6" }, new[] { cole.First(), cole.Last() });
            Assert.Equal(4, cole.Length);
        }

        [Fact]
        public void PriorityCandidatesComeFromBothListsAndMemberCandidatesFromPastSales()
        {
            MakeMenu make = Factory.GetMakeMenu();
            DataTable priority = make.GetMenuPriority(MeatCole.COLE, 1, "", 12, 0.2m);
            // Dish 2 is listed twice, once from priority and once from strategy 1's priority, and
            // tp 1 and 2 tell the two apart.
            Assert.Equal(new[] { "2", "2" }, Col(priority, "menuid"));
            Assert.Equal(new[] { "1", "2" }, Col(priority, "tp").OrderBy(t => t));
            // m1 ate dish 1 twice, so passing 2 returns it with menurate 1; passing 3, or an empty
            // member, returns null, not an empty table.
            DataTable history = make.GetMenuMemberHistory(MeatCole.MEAT, "m1", "", 30, 0.2m, 2, 0.51m);
            Assert.Equal(new[] { "1" }, Col(history, "menuid"));
            Assert.Equal(1m, history.Rows[0]["menurate"]);
            Assert.Null(make.GetMenuMemberHistory(MeatCole.MEAT, "m1", "", 30, 0.2m, 3, 0.51m));
            Assert.Null(make.GetMenuMemberHistory(MeatCole.MEAT, "", "", 30, 0.2m, 0, 0.51m));
        }

        [Fact]
        public void FiltersDishesByTasteAndListsDishesFromIdsInTheirOrder()
        {
            MakeMenu make = Factory.GetMakeMenu();
            DataTable filtered = make.GetMenuByFilterIds(new List<string> { "1", "2" }, 1);
            // Dish 2, with the higher tasterate, comes before dish 1.
            Assert.Equal(new[] { "2", "1" }, Col(filtered, "id"));
            Assert.Equal(new[] { "5", "3" }, Col(filtered, "tasterate"));
            Assert.Null(make.GetMenuByFilterIds(new List<string>(), 1));
            // The unknown id 99 is skipped and the rest keep the list's order, 3 before 1.
            DataTable list = make.GetMenuListByArray(new List<int> { 3, 99, 1 });
            Assert.Equal(new[] { "3", "1" }, Col(list, "id"));
            Assert.Equal(new[] { "白菜肉片", "回锅肉" }, Col(list, "menuname"));
            Assert.Equal(new[] { "2", "1" }, Col(list, "printto"));
            // Both methods return null for an empty list.
            Assert.Null(make.GetMenuListByArray(new List<int>()));
        }

        [Fact]
        public void AStuffClassIsMeatByItsAttribute()
        {
            Assert.True(Factory.GetMakeMenu().IsMeat("3"));
            Assert.False(Factory.GetMakeMenu().IsMeat("4"));
        }

        [Fact]
        public void HealthItemsNeedEveryFlagUpToTheHighestForDishesAndForAnOrder()
        {
            Health health = Factory.GetHealth();
            Assert.Equal(new[] { "1" }, Col(health.GetHealthByIds(new short[] { 1, 2 }), "id"));
            // Health 3 has flags 1 and 3 but no flag 2, so it is never returned, even where items
            // 1 and 2 are.
            Assert.Equal(new[] { "2", "1" }, Col(health.GetHealthByIds(new short[] { 2, 11 }), "id"));
            Assert.Null(health.GetHealthByIds(new short[0]));
            DataTable detail = health.GetHealthMenuDetailByIds(new short[] { 1, 2 });
            Assert.Equal(new[] { "P01:1", "P02:1", "P02:2" }, detail.Rows.Cast<DataRow>().Select(r => r["rawmaterialid"] + ":" + r["id"]));
            // Order T1 gives only health 1, as ids {1, 2} do; its other lines add nothing, though
            // dish 11 alone would bring health 2.
            Assert.Equal(new[] { "1" }, Col(health.GetHealthByTableInfoId("T1"), "id"));
            Assert.Equal(3, health.GetHealthMenuDetailByTableInfoId("T1").Rows.Count);
            Assert.Null(health.GetHealthByTableInfoId("none"));
            Assert.Null(health.GetHealthMenuDetailByTableInfoId("none"));
        }

        [Fact]
        public void TheHealthScoreAddsHealthyItemsUnlessAnUnhealthyOneSubtractsWithinZeroToAHundred()
        {
            Health health = Factory.GetHealth();
            // From 60, health 1 adds 15 to reach 75; with {2, 11} the unhealthy item 2 brings 60
            // down to 40.
            Assert.Equal(75, health.GetMenuBillGradeByIds(60, new short[] { 1, 2 }));
            // 90 plus 15 would be 105 and is held at 100.
            Assert.Equal(100, health.GetMenuBillGradeByIds(90, new short[] { 1, 2 }));
            Assert.Equal(40, health.GetMenuBillGradeByIds(60, new short[] { 2, 11 }));
            // 10 minus 20 would be -10 and is held at 0.
            Assert.Equal(0, health.GetMenuBillGradeByIds(10, new short[] { 2, 11 }));
            Assert.Equal(75, health.GetMenuBillGradeByTableInfoId(60, "T1"));
            // An unknown order leaves the base of 60 unchanged.
            Assert.Equal(60, health.GetMenuBillGradeByTableInfoId(60, "none"));
        }
    }
}
