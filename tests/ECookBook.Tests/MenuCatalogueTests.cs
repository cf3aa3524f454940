/*
 * Runs the menu and catalogue data-access classes of SynoDex.DAL against a database rebuilt from
 * Seed, and checks what each one returns row by row. Menu, MenuClass and Product come from
 * Factory. They read dishes, drinks and stuffs through the classmode, class, menuclass, product
 * and systemoption tables. SystemMenu, SystemOption and Setting read navigation entries, option
 * groups and key/value settings. Several tests change rows through ScalarQuery or the update
 * methods, then read them back through other methods, so the expected orders depend on the seeded
 * orderid, commend, consumecount and state values. Col flattens one result column to strings so a
 * whole order can be compared in one assert.
 */
using System.Data;
using System.Linq;
using SynoDex.DAL;
using SynoDex.DAL.Objects;
using Xunit;

namespace ECookBook.Tests
{
    /// <summary>SynoDex menu and catalogue jobs: Menu, MenuClass, Product, SystemMenu, SystemOption, Setting.</summary>
    public class MenuCatalogueTests
    {
        // Modes 10001 dishes, 10002 drinks, 10003 stuff; classes 1 hot dishes, 2 best sellers (attribute 03),
        // 3 meat and 4 vegetable stuff, 5 beer; dishes 1-3 in class 1, 4 (rice, staple) in class 2.
        public const string Seed = @"
insert into classmode(id,modename,orderid,state) values (10001,'菜品',1,'1'),(10002,'酒水',2,'1'),(10003,'原料',3,'1');
insert into class(id,classname,classmodeid,orderid,state,attribute) values (1,'热菜',10001,1,'1','00'),(2,'畅销',10001,2,'1','03'),
 (3,'肉类',10003,1,'1','01'),(4,'蔬菜',10003,2,'1','02'),(5,'啤酒',10002,1,'1','00');
insert into setting(identifier,description,setting,state) values ('MenuClassMode','','10001','1'),('AlcoholClassMode','','10002','1'),
 ('StuffClassMode','','10003','1'),('ProductClassMode','','10004','1'),('SaleTopNumber','','2','1'),('CashierID','','c01','1'),
 ('WaiterID','','w01','1'),('BillPrinter','','1','1'),('BillListPrinter','','2','1');
insert into product(id,code,productname,classid,orderid,state,unit,price,isShowPad,ProductPhoto) values (1,'P01','猪肉',3,1,'1','斤',10,'01',null),
 (2,'P02','白菜',4,2,'1','斤',2,'01',null),(3,'D01','啤酒',5,1,'1','瓶',8,'01',x'0102'),(4,'D02','可乐',5,2,'1','瓶',5,'01',null),(5,'P03','牛肉',3,3,'1','斤',30,'01',null);
insert into menu(id,menuname,unit,price,orderid,state,taste,printto,container,staple,shortname,commend,consumecount,bigphoto) values
 (1,'回锅肉','份',30,1,'1','T1','1','C1','0','hgr','0',5,x'FFD8'),(2,'炒白菜','份',12,2,'1','T2','1','C1','0','cbc','1',9,null),
 (3,'白菜肉片','份',25,3,'1','T1','2','C1','0','bcrp','0',1,null),(4,'米饭','碗',2,4,'1','T1','1','C1','1','mf','0',20,null);
insert into menuclass(menuid,classid,orderid,state) values (1,1,1,'1'),(2,1,2,'1'),(3,1,3,'1'),(4,2,1,'1');
insert into menustuff(menuid,type,rawmaterialid,state) values (1,'0','P01','1'),(2,'0','P02','1'),(3,'0','P02','1'),(3,'0','P01','1'),(1,'1','P02','1');
insert into menuoption(menuid,optionid,state) values (1,'O1','1');
insert into options(id,optionname) values (1,'口味'),(11,'菜属性'),(14,'机台');
insert into systemoption(optionid,optioncode,optionname,orderid,reserve1,reserve2,state) values (1,'T1','微辣',1,'3',null,'1'),(1,'T2','清淡',2,'1',null,'1'),
 (5,'1','厨房',1,'127.0.0.1:9100','GP5890X3','1'),(5,'2','吧台',2,'','NOPRINT','1'),(17,'C1','盘',1,null,null,'1'),(11,'O1','加辣',1,null,null,'1'),
 (11,'O2','免葱',2,null,null,'1'),(14,'M01','收银机',1,'POS-100','1','1'),(19,'P2','2人',1,'2','3','1'),(19,'P4','4人',2,'4','5','1'),(1,'T3','停用',3,'2',null,'0');
insert into classdevice(classid,state,orderid) values (1,'1',2),(2,'1',1),(10002,'1',3);
insert into systemmenu values ('01','系统','0','','','','1',1),('0101','用户','1','user.aspx','','main','1',1),('0102','角色','1','role.aspx','','main','1',2),
 ('02','报表','0','','','','1',2),('0201','日报','1','day.aspx','','main','1',1),('0202','月报','1','month.aspx','','main','0',2);
";

        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor calls
        /// SynodexDatabase.Create with Seed before each one. The tests that delete settings,
        /// renumber rows or take dishes off sale rely on starting again from the seeded rows.
        /// </summary>
        public MenuCatalogueTests()
        {
            SynodexDatabase.Create(Seed);
        }

        /// <summary>
        /// Returns one column of every row as strings, in table order, so an order check is a
        /// single array comparison. A database null reads as "" because DBNull.ToString() gives the
        /// empty string.
        /// </summary>
        internal static string[] Col(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void ListsDishesByClassByClassModeAndByKeywordWithRecommendedDishesFirst()
        {
            Menu menu = Factory.GetMenu();
            // Dish 2 is the only recommended dish (commend '1') and comes first. Dishes 1 and 3
            // follow by their menuclass orderid, 1 and 3.
            Assert.Equal(new[] { "2", "1", "3" }, Col(menu.GetMenuByClass(1), "id"));
            // Dishes 1 and 4 tie (commend 0, orderid 1 in their classes), so either may come first.
            Assert.Contains(string.Join(",", Col(menu.GetMenuByClassMode(10001), "id")), new[] { "2,1,4,3", "2,4,1,3" });
            // The key matches shortnames: 'cbc' contains "cb" but 'bcrp' does not, so only dish 2
            // is found.
            Assert.Equal(new[] { "2" }, Col(menu.GetMenuByKey("cb"), "id"));
            // The key also matches dish names: 炒白菜 and 白菜肉片 both contain 白菜.
            Assert.Equal(new[] { "2", "3" }, Col(menu.GetMenuByKey("白菜"), "id"));
        }

        [Fact]
        public void GetsADishADrinkAndAllDishesWithTheirOptionNames()
        {
            Menu menu = Factory.GetMenu();
            // The string overload reads the product table by code, so D01 returns the beer row
            // with its name in pname; the short overload on the next line reads the menu table.
            Assert.Equal("啤酒", menu.GetMenuById("D01").Rows[0]["pname"]);
            Assert.Equal("回锅肉", menu.GetMenuById((short)1).Rows[0]["menuname"]);
            // GetMenu turns the dish's codes into names through systemoption: taste T1 in group 1
            // gives 微辣, printto '1' in group 5 gives 厨房, and container C1 in group 17 gives 盘.
            DataRow row = menu.GetMenu(1).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "微辣", "厨房", "盘" }, new[] { row["tastename"], row["printername"], row["containername"] });
            // With dish 2's taste cleared, GetMenu() still returns all four dishes and that taste
            // name reads as empty, so a missing code does not drop the row.
            menu.ScalarQuery("update menu set taste = null where id = 2");
            Assert.Equal(4, menu.GetMenu().Rows.Count);
            Assert.Equal("", menu.GetMenu(2).Rows[0]["tastename"].ToString());
            Assert.Equal(new[] { "1", "2", "3", "4" }, Col(menu.GetMenuAll(), "id"));
            Assert.True(menu.IsExistsMenuId("1"));
            Assert.False(menu.IsExistsMenuId("9"));
            // Dish 1's price is 30; an unknown id gives 0 instead of failing.
            Assert.Equal(30, menu.GetMenuPriceById(1));
            Assert.Equal(0, menu.GetMenuPriceById(9));
        }

        [Fact]
        public void ReadsTheImageOfADishOrADrinkAndNullWithoutOne()
        {
            Menu menu = Factory.GetMenu();
            // The int overload reads a dish's bigphoto bytes and the string overload reads a
            // product code's ProductPhoto. A null column or an unknown key yields null.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, menu.GetImage(1));
            Assert.Null(menu.GetImage(2));
            Assert.Equal(new byte[] { 1, 2 }, menu.GetImage("D01"));
            Assert.Null(menu.GetImage("9"));
        }

        [Fact]
        public void AddsUpdatesAndDeletesADishWithItsStuffsAndOptions()
        {
            Menu menu = Factory.GetMenu();
            // Stuffs holds main stuff codes (type '0'), Assistant holds secondary ones (type '1'),
            // and Menuoption holds a comma-separated list of option codes. Asserts below show each
            // code becoming its own menustuff or menuoption row.
            var dish = new SynoDex.DAL.Model.Menu
            {
                Menuname = "鱼香肉丝", Unit = "份", Price = 22.5, Description = "", Orderid = 5, State = "1", Taste = "T1", Imagename = "",
                Commend = "0", Promotion = "0", PrintTo = "1", ShortName = "yxrs", Container = "C1", Staple = "0",
                Stuffs = "P01", Assistant = "P02", Menuoption = "O1,O2", BigPhoto = new byte[] { 1, 2, 3 }, SmallPhoto = new byte[] { 4 },
            };
            Assert.True(menu.AddMenu(dish));
            // AddMenu returns only a bool, so the new id is read back through the shortname yxrs,
            // which no seeded dish contains.
            dish.Id = int.Parse(menu.GetMenuByKey("yxrs").Rows[0]["id"].ToString());
            Assert.Equal("猪肉", menu.GetMenuRawStuffString(dish.Id, "0"));
            Assert.Equal("白菜", menu.GetMenuRawStuffString(dish.Id, "1"));
            Assert.Equal(new[] { "O1", "O2" }, Col(menu.GetMenuOption(dish.Id), "optioncode"));
            Assert.Equal(new byte[] { 1, 2, 3 }, menu.GetImage(dish.Id));

            // The update replaces the stuff and option rows: P03 becomes the only main stuff, an
            // empty Assistant leaves no type '1' row, and only O2 remains. The group_concat check
            // confirms that no older stuff row survives.
            dish.Menuname = "鱼香肉丝2";
            dish.Stuffs = "P03";
            dish.Assistant = "";
            dish.Menuoption = "O2";
            // A null BigPhoto on update keeps the stored image; only a non-null array replaces it,
            // as the asserts through the second update show.
            dish.BigPhoto = null;
            Assert.True(menu.UpdateMenu(dish));
            Assert.Equal("鱼香肉丝2", menu.GetMenuById((short)dish.Id).Rows[0]["menuname"]);
            Assert.Equal("牛肉", menu.GetMenuRawStuffString(dish.Id, "0"));
            Assert.Equal(new[] { "O2" }, Col(menu.GetMenuOption(dish.Id), "optioncode"));
            Assert.Equal("P03", menu.ScalarQuery("select group_concat(rawmaterialid) from menustuff where menuid = " + dish.Id));
            Assert.Equal(new byte[] { 1, 2, 3 }, menu.GetImage(dish.Id));
            dish.BigPhoto = new byte[] { 9 };
            Assert.True(menu.UpdateMenu(dish));
            Assert.Equal(new byte[] { 9 }, menu.GetImage(dish.Id));

            // After the delete, the dish is added again with no photos and an empty option list.
            // Exactly one yxrs dish exists afterwards, so the delete removed the first one, and an
            // empty option list writes no menuoption row with an empty code.
            Assert.True(menu.DeleteMenuById(dish.Id));
            Assert.False(menu.IsExistsMenuId(dish.Id.ToString()));
            dish.BigPhoto = dish.SmallPhoto = null;
            dish.Menuoption = "";
            Assert.True(menu.AddMenu(dish));
            Assert.Equal(1, menu.GetMenuByKey("yxrs").Rows.Count);
            Assert.Equal("0", menu.ScalarQuery("select count(*) from menuoption where optionid = ''").ToString());
        }

        [Fact]
        public void ListsTheStuffTreeAndADishsStuffsAndOptions()
        {
            Menu menu = Factory.GetMenu();
            // The tree lists the stuff classes of mode 10003 first, with an empty parent (3 and 4,
            // by class orderid). Each product then follows under its class id: P01 and P03 in
            // class 3 by orderid 1 and 3, then P02 in class 4.
            DataTable tree = menu.GetStuffTree();
            Assert.Equal(new[] { "", "", "3", "3", "4" }, Col(tree, "parent"));
            Assert.Equal(new[] { "3", "4", "P01", "P03", "P02" }, Col(tree, "optioncode"));
            // Dish 3's main stuffs come back in insert order, P02 then P01, not sorted by code.
            // The string form joins their names with a single space.
            Assert.Equal(new[] { "P02", "P01" }, Col(menu.GetMenuRawStuff(3, "0"), "optioncode"));
            Assert.Equal("白菜 猪肉", menu.GetMenuRawStuffString(3, "0"));
            // Option O1 of dish 1 is named through systemoption group 11.
            Assert.Equal(new[] { "加辣" }, Col(menu.GetMenuOption(1), "optionname"));
        }

        [Fact]
        public void SimilarDishesShareTheMainStuffFirstThenItsClass()
        {
            Menu menu = Factory.GetMenu();
            // Three slots are asked for. Dish 3 shares dish 1's main stuff P01 and comes first,
            // dish 2 follows from the shared class 1, and the slot left unfilled stays null.
            Assert.Equal(new[] { "3", "2", null }, menu.GetRelationMenuById(1, 3));
            // Dish 4 has no main stuff and is alone in class 2, so nothing is found and the whole
            // result is null rather than an array of nulls.
            Assert.Null(menu.GetRelationMenuById(4, 2));
        }

        [Fact]
        public void FindsTheClassOfADishInAModeAndTellsDrinksFromDishes()
        {
            Menu menu = Factory.GetMenu();
            // Dish 4 sits in class 2 of mode 10001. In the drinks mode it has no class, and 0 is
            // returned.
            Assert.Equal(2, menu.GetClassidByModeidAndMenuid(10001, 4));
            Assert.Equal(0, menu.GetClassidByModeidAndMenuid(10002, 4));
            // D01 belongs to beer class 5 of the drinks mode 10002; "1" is not a drink.
            Assert.True(menu.IsAlcohol("D01"));
            Assert.False(menu.IsAlcohol("1"));
        }

        [Fact]
        public void ListsKitchenDeviceClassesAndTheirDishesByClassBySalesOrByClassMode()
        {
            Menu menu = Factory.GetMenu();
            // Device classes follow classdevice orderid: class 2 (1), class 1 (2), then 10002 (3).
            // That last id is a class-mode id and takes the mode's name 酒水.
            Assert.Equal(new[] { "畅销", "热菜", "酒水" }, Col(menu.GetDeviceClass(), "name"));
            // A plain class lists its dishes by menuclass orderid, without moving recommended dish
            // 2 to the front as GetMenuByClass does.
            Assert.Equal(new[] { "1", "2", "3" }, Col(menu.GetDeviceMenuByClassId(1), "id"));
            // Class 2 is the only class seeded with attribute '03'.
            Assert.True(menu.isSortBySale(2));
            // A sales-sorted class ranks every dish, not just its own, by consumecount: 4 (20), 2
            // (9), 1 (5), 3 (1). Cut to SaleTopNumber 2 this gives 4 and 2, although dish 2 is not
            // in class 2.
            Assert.Equal(new[] { "4", "2" }, Col(menu.GetDeviceMenuByClassId(2), "id"));
            // For the drinks mode id, the list holds product codes D01 and D02 in its id column.
            Assert.Equal(new[] { "D01", "D02" }, Col(menu.GetDeviceMenuByClassId(10002), "id"));
        }

        [Fact]
        public void ASalesSortedClassListsTwelveDishesWhenSaleTopNumberIsMissing()
        {
            // With SaleTopNumber removed the limit becomes twelve. That is more than the four
            // dishes, so all of them come back by consumecount.
            Factory.GetMenu().ScalarQuery("delete from setting where identifier = 'SaleTopNumber'");
            Assert.Equal(new[] { "4", "2", "1", "3" }, Col(Factory.GetMenu().GetDeviceMenuByClassId(2), "id"));
        }

        [Fact]
        public void ListsClassModesClassesAndKitchenClasses()
        {
            MenuClass menuClass = Factory.GetMenuClass();
            // Modes come back in orderid order, 1 to 3.
            Assert.Equal(new[] { "10001", "10002", "10003" }, Col(menuClass.GetMenuMode(), "id"));
            Assert.Equal(new[] { "1", "2" }, Col(menuClass.GetMenuClassByModeID(10001), "id"));
            Assert.Equal("畅销", menuClass.GetMenuClassById(2).Rows[0]["classname"]);
            // The dish and drink modes come first, then the classes of the dish mode only; beer
            // class 5 is in the drinks mode but is not listed.
            Assert.Equal(new[] { "10001", "10002", "1", "2" }, Col(menuClass.GetMenuAndAlcoholClass(), "id"));
            // Same classdevice orderid order as Menu.GetDeviceClass.
            Assert.Equal(new[] { "2", "1", "10002" }, Col(menuClass.GetClassDevice(), "id"));
        }

        [Fact]
        public void ListsDishesAndDrinksByClassWithTheirSaleState()
        {
            MenuClass menuClass = Factory.GetMenuClass();
            // Unlike Menu's lists, this list keeps off-sale dishes and carries each dish's
            // menuclass state.
            DataTable dishes = menuClass.GetMenuByClassId("1");
            Assert.Equal(new[] { "1", "2", "3" }, Col(dishes, "id"));
            Assert.Equal(new[] { "1", "1", "1" }, Col(dishes, "state"));
            // An empty class id lists all drinks and class 5 lists the same two. Class 1 holds no
            // products, so its table is empty.
            Assert.Equal(new[] { "D01", "D02" }, Col(menuClass.GetAlcohol(""), "code"));
            Assert.Equal(new[] { "D01", "D02" }, Col(menuClass.GetAlcohol("5"), "code"));
            Assert.Empty(Col(menuClass.GetAlcohol("1"), "code"));
        }

        [Fact]
        public void MovesADishUpWithOneAndDownWithMinusOneAndNotPastEitherEnd()
        {
            MenuClass menuClass = Factory.GetMenuClass();
            // 1 moves a dish one place up and -1 moves it one place down. Moving the last dish
            // down or the first one up still returns true and changes nothing.
            Assert.True(menuClass.ChangeOrderMenu("1", "2", 1));
            Assert.Equal(new[] { "2", "1", "3" }, Col(menuClass.GetMenuByClassId("1"), "id"));
            Assert.True(menuClass.ChangeOrderMenu("1", "2", -1));
            Assert.Equal(new[] { "1", "2", "3" }, Col(menuClass.GetMenuByClassId("1"), "id"));
            Assert.True(menuClass.ChangeOrderMenu("1", "3", -1));
            Assert.True(menuClass.ChangeOrderMenu("1", "1", 1));
            Assert.Equal(new[] { "1", "2", "3" }, Col(menuClass.GetMenuByClassId("1"), "id"));
        }

        [Fact]
        public void MovesADrinkUpAndDownAndNotPastTheEnd()
        {
            MenuClass menuClass = Factory.GetMenuClass();
            // Drinks move the same way within the GetAlcohol("") order; the second -1 finds D02
            // already last and is a no-op that returns true.
            Assert.True(menuClass.ChangeOrderAlcohol("D02", 1));
            Assert.Equal(new[] { "D02", "D01" }, Col(menuClass.GetAlcohol(""), "code"));
            Assert.True(menuClass.ChangeOrderAlcohol("D02", -1));
            Assert.True(menuClass.ChangeOrderAlcohol("D02", -1));
            Assert.Equal(new[] { "D01", "D02" }, Col(menuClass.GetAlcohol(""), "code"));
        }

        [Fact]
        public void RenumbersDishesAndDrinksFromOneInTheirOrder()
        {
            MenuClass menuClass = Factory.GetMenuClass();
            // Reverses both orders. Taking the menuclass rows as ids 1 to 4 in insert order,
            // dishes 1, 2, 3 and 4 get orderid 40, 30, 20 and 10. Products get 7 minus their
            // orderid, so D01 becomes 6 and D02 becomes 5.
            menuClass.ScalarQuery("update menuclass set orderid = 50 - 10 * id; update product set orderid = 7 - orderid");
            // Menuclass rows are numbered in one run across classes: sorted by orderid, dish 4
            // (10) gets 1, dish 3 gets 2, dish 2 gets 3 and dish 1 gets 4. That is why class 1
            // reads 2, 3, 4 instead of starting at 1.
            Assert.True(menuClass.UpdateMenuOrder());
            // The drinks do start from 1: D02 (5) gets 1 and D01 (6) gets 2.
            Assert.True(menuClass.UpdateAlcoholOrder());
            Assert.Equal(new[] { "3", "2", "1" }, Col(menuClass.GetMenuByClassId("1"), "id"));
            Assert.Equal(new[] { "2", "3", "4" }, Col(menuClass.GetMenuByClassId("1"), "orderid"));
            Assert.Equal(new[] { "D02", "D01" }, Col(menuClass.GetAlcohol(""), "code"));
            Assert.Equal(new[] { "1", "2" }, Col(menuClass.GetAlcohol(""), "orderid"));
        }

        [Fact]
        public void TakesADishAndADrinkOffSaleAndPutsThemBack()
        {
            MenuClass menuClass = Factory.GetMenuClass();
            // Taking dish 2 off sale in class 1 sets its menuclass state to '0'. MenuClass still
            // lists it with that state, while Menu's class, class-mode and device lists leave it
            // out.
            Assert.True(menuClass.ChangeMenuState("1", "2", false));
            Assert.Equal(new[] { "1", "0", "1" }, Col(menuClass.GetMenuByClassId("1"), "state"));
            Assert.Equal(new[] { "1", "3" }, Col(Factory.GetMenu().GetMenuByClass(1), "id"));
            Assert.Contains(string.Join(",", Col(Factory.GetMenu().GetMenuByClassMode(10001), "id")), new[] { "1,4,3", "4,1,3" });
            Assert.Equal(new[] { "1", "3" }, Col(Factory.GetMenu().GetDeviceMenuByClassId(1), "id"));
            // A drink goes off sale through isshowpad, '02' for off and '01' for on, and the
            // device list then drops it.
            Assert.True(menuClass.ChangeAlcoholState("D01", false));
            Assert.Equal(new[] { "02", "01" }, Col(menuClass.GetAlcohol(""), "isshowpad"));
            Assert.Equal(new[] { "D02" }, Col(Factory.GetMenu().GetDeviceMenuByClassId(10002), "id"));
            // Passing true restores both items, and the asserts check that every row is back on
            // sale.
            Assert.True(menuClass.ChangeMenuState("1", "2", true));
            Assert.True(menuClass.ChangeAlcoholState("D01", true));
            Assert.Equal(new[] { "1", "1", "1" }, Col(menuClass.GetMenuByClassId("1"), "state"));
            Assert.Equal(new[] { "01", "01" }, Col(menuClass.GetAlcohol(""), "isshowpad"));
        }

        [Fact]
        public void ReadsAProductImageAndListsProductsByClassAndClassMode()
        {
            Product product = Factory.GetProduct();
            // The photo is read by product code; D02 has none and gives null.
            Assert.Equal(new byte[] { 1, 2 }, product.GetImage("D01"));
            Assert.Null(product.GetImage("D02"));
            // Products of class 3 come back as codes in the id column, in orderid order 1 then 3.
            Assert.Equal(new[] { "P01", "P03" }, Col(product.GetProductByClass(3), "id"));
            // The class-mode list gives the drinks of mode 10002.
            Assert.Equal(new[] { "D01", "D02" }, Col(product.GetMenuByClassMode(10002), "id"));
        }

        [Fact]
        public void AddsAPriceAdjustmentWithItsItemAndDeletesBoth()
        {
            Product product = Factory.GetProduct();
            // One call writes a header row in adjustprice and one item row in adjustpriceitem,
            // linked by parentid, and the header gets id 1 here. PRICE is stored as priceType 2,
            // the user is also recorded as checker, state is 2, and prices keep four decimal
            // places.
            Assert.True(product.AddAdjustPrice(EpriceType.PRICE, "u1", "D01", 8, 9.5));
            Assert.Equal("2|u1|u1|2", product.ScalarQuery("select concat_ws('|', priceType, userid, checkuserid, state) from adjustprice where id = 1"));
            Assert.Equal("D01|8.0000|9.5000", product.ScalarQuery("select concat_ws('|', code, oldprice, newprice) from adjustpriceitem where parentid = 1"));
            // Deleting by the header id also removes its item row, so both counts add up to zero.
            Assert.True(product.DeleteAdjustById(1));
            Assert.Equal("0", product.ScalarQuery("select (select count(*) from adjustprice) + (select count(*) from adjustpriceitem)").ToString());
        }

        [Fact]
        public void ListsTheNavigationTreeAndOneLevelWithChildCounts()
        {
            SystemMenu systemMenu = Factory.GetSystemMenu();
            DataTable all = systemMenu.GetSystemMenu();
            // Entry 0202 has state '0', so it is left out and its parent 02 counts only one child;
            // child holds the number of active sub-entries.
            Assert.Equal(new[] { "01", "0101", "0102", "02", "0201" }, Col(all, "menuid"));
            Assert.Equal(new[] { "2", "0", "0", "1", "0" }, Col(all, "child"));
            // An empty parent id selects the top level.
            DataTable top = systemMenu.GetSystemMenuForLevel("");
            Assert.Equal(new[] { "01", "02" }, Col(top, "menuid"));
            Assert.Equal(new[] { "2", "1" }, Col(top, "child"));
            DataTable level = systemMenu.GetSystemMenuForLevel("01");
            Assert.Equal(new[] { "0101", "0102" }, Col(level, "menuid"));
            Assert.Equal(new[] { "0", "0" }, Col(level, "child"));
            // GetMenuSub gives the same two children as level 01.
            Assert.Equal(new[] { "0101", "0102" }, Col(systemMenu.GetMenuSub("01"), "menuid"));
            Assert.Equal("角色", systemMenu.GetMenuNameById("0102"));
        }

        [Fact]
        public void ListsActiveOptionsByGroupNameByCodeAndByACondition()
        {
            SystemOption option = Factory.GetSystemOption();
            // Group 口味 is options id 1. Of its three systemoption rows, T3 has state '0' and is
            // left out; Eoption.TASTE reaches the same group.
            Assert.Equal(new[] { "T1", "T2" }, Col(option.GetSystemOptionByName("口味"), "optioncode"));
            Assert.Equal(new[] { "T1", "T2" }, Col(option.GetSystemOptionByOptionCode(Eoption.TASTE), "optioncode"));
            // With a code given, only that row of printer group 5 comes back.
            Assert.Equal(new[] { "吧台" }, Col(option.GetSystemOptionByOptionCode(Eoption.PRINTER, "2"), "optionname"));
            Assert.Equal("清淡", option.GetSystemOptionNameByOptionCode(Eoption.TASTE, "T2"));
            // T3 exists but is inactive, so its name reads as empty.
            Assert.Equal("", option.GetSystemOptionNameByOptionCode(Eoption.TASTE, "T3"));
            // The condition and order texts refer to systemoption by alias b. Here reserve1 '4'
            // picks P4 of people-number group 19, and the order text reverses the taste rows.
            Assert.Equal(new[] { "P4" }, Col(option.GetSystemOptionByCustome(Eoption.PEOPLENUMBER, " and b.reserve1 = '4' ", ""), "optioncode"));
            Assert.Equal(new[] { "T2", "T1" }, Col(option.GetSystemOptionByCustome(Eoption.TASTE, "", " order by b.orderid desc "), "optioncode"));
            // Group names come from the options table; an unknown id gives "".
            Assert.Equal("菜属性", option.GetOptionNameById(11));
            Assert.Equal("", option.GetOptionNameById(99));
        }

        [Fact]
        public void AnOptionNameIsTakenInItsGroupByAnyOtherRowActiveOrNot()
        {
            SystemOption option = Factory.GetSystemOption();
            // The third argument names a row to skip. With -1 微辣 is found, with 1 nothing else in
            // the group matches, and with 2 it is found again. Another group does not conflict,
            // and the inactive 停用 still counts.
            Assert.True(option.CheckOptionnameExists(1, "微辣", -1));
            Assert.False(option.CheckOptionnameExists(1, "微辣", 1));
            Assert.True(option.CheckOptionnameExists(1, "微辣", 2));
            Assert.False(option.CheckOptionnameExists(5, "微辣", -1));
            Assert.True(option.CheckOptionnameExists(1, "停用", -1));
        }

        [Fact]
        public void ReadsATerminalsModelAndTypeAndEmptyForAnUnknownTerminal()
        {
            SystemOption option = Factory.GetSystemOption();
            // Model and type come from reserve1 and reserve2 of the terminal row named 收银机 in
            // group 14. An unknown name gives "" for both.
            Assert.Equal("POS-100", option.GetMachineObject("收银机"));
            Assert.Equal("1", option.GetMachineType("收银机"));
            Assert.Equal("", option.GetMachineObject("x"));
            Assert.Equal("", option.GetMachineType("x"));
        }

        [Fact]
        public void NamedSettingGettersReadTheirKeysAndAMissingKeyIsEmpty()
        {
            Setting setting = Factory.GetSetting();
            // Each getter reads one settings key. ProductClassMode gives 10004, which has no
            // classmode row, and BillListPrinter and BillPrinter give 2 and 1.
            Assert.Equal(new[] { "c01", "w01", "10001", "10002", "10004", "10003", "2", "1" },
                new[] { setting.GetCashierID(), setting.GetWaiterID(), setting.GetMenuClassMode(), setting.GetAlcoholClassMode(),
                    setting.GetProductClassMode(), setting.GetStuffClassMode(), setting.GetBillListPrinter(), setting.GetBillPrinter() });
            // GetValue reads any key by name and returns "" for a key that is absent.
            Assert.Equal("", setting.GetValue("NoSuchKey"));
        }
    }
}
