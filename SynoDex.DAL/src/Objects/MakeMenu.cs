/*
 * Supports automatic menu building with SQL queries run through the inherited ScalarQuery and
 * DtQuery helpers. It reads average meat and vegetable prices, the enabled strategy for a party
 * size and spend, and candidate dishes. Candidates are ranked by stuff class and by closeness to a
 * target price, or taken from priority lists or a member's sale history. Most ranking queries
 * share one inner subquery over v_menustuffcontainer that gives each dish three values: classrate
 * (matching stuff rows), pricerate (top price within price*priceRange) and d (priced above the
 * target). The MeatCole argument picks the v_menumeat or v_menucole view. Numbers are spliced into
 * the SQL text, while string inputs are passed as parameters. The class declares no fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SynoDex.DAL.Common;

namespace SynoDex.DAL.Objects
{
    public class MakeMenu : SqlHelper
    {
        public MakeMenu()
        {
        }

        /// <summary>
        /// A type of 1 averages dish prices over v_menumeat; any other value uses v_menucole. The
        /// average is parsed as a double and truncated, so 37.8 becomes 37.
        /// </summary>
        public int GetAvgPrice(int type)
        {
            string cmdText = "";
            if (type == 1)
            {
                cmdText = @" select avg(a.price) from menu a,v_menumeat b where a.id = b.id ";
            }
            else
            {
                cmdText = @" select avg(a.price) from menu a,v_menucole b where a.id = b.id ";
            }
            return (int) Double.Parse(this.ScalarQuery(cmdText, new SqlParameter[0]).ToString());
        }

        /// <summary>
        /// Uses the same switch as GetAvgPrice: 1 selects meat dish ids and anything else selects
        /// vegetable dish ids.
        /// </summary>
        public DataTable GetMeatOrCole(int type)
        {
            string cmdText = "";
            if (type == 1)
            {
                cmdText = @" select id from v_menumeat ";
            }
            else
            {
                cmdText = @" select id from v_menucole ";
            }
            return this.DtQuery(cmdText, new SqlParameter[0]);
        }

        public DataTable GetStrategy(int customer, int avgconsume)
        {
            // BETWEEN includes both ends, so 6 customers match a strategy with peoplemin 4 and
            // peoplemax 6. Only strategies with state '1' are returned, and several may match.
            string cmdText = @" select * from strategy where " + customer + @" between peoplemin and peoplemax and " + avgconsume + @" 
                between moneymin and moneymax and state = '1' ";
            return this.DtQuery(cmdText, new SqlParameter[0]);
        }

        public DataTable GetStrategyStuff(int strategyId)
        {
            string cmdText = " select * from StrategyStuff where StrategyId = " + strategyId ;
            return this.DtQuery(cmdText, new SqlParameter[0]);
        }

        public DataTable GetStrategyContainer(int strategyId)
        {
            string cmdText = " select * from StrategyContainer where StrategyId = " + strategyId;
            return this.DtQuery(cmdText, new SqlParameter[0]);
        }

        public bool IsMeat(string classId)
        {
            // Returns true only when the class, within the class mode named by the StuffClassMode
            // setting, has attribute "01".
            string cmdText = " select a.attribute from class a,setting b where a.classmodeid = b.setting and b.identifier = 'StuffClassMode' and a.id = @classId ";
            return this.ScalarQuery(cmdText, new SqlParameter[] { new SqlParameter("@classId", classId) }).ToString() == "01";
        }

        /// <summary>
        /// 多材料比例
        /// </summary>
        public decimal GetMeatRate()
        {
            // Counts each active, non-staple dish once (grouped by dish id) if at least one type
            // '0' stuff of it is a product in a meat class (attribute '01', as IsMeat and
            // v_menumeat test) of the StuffClassMode mode.
            string cmdText = @" select count(*) from
                                (

                                 select a.id ,max(a.price) as price from menu a,menustuff b,
                                 class c,product d,setting e 
                                 where a.id =  b.menuid and a.state = '1' and a.staple = '0'
                                 and b.type = '0' 
                                 and c.id = d.classid 
                                 and c.classmodeid = e.setting and e.identifier = 'StuffClassMode' and c.attribute = '01'
                                 and b.rawmaterialid  = d.code 
                                 group by a.id
                                 ) a ";
            int meatAll = int.Parse(this.ScalarQuery(cmdText, new SqlParameter[0]).ToString());

            cmdText = @" select count(*) from menu where state = '1' and staple = '0' ";
            int menuall = int.Parse(this.ScalarQuery(cmdText, new SqlParameter[0]).ToString());

            // The cast to decimal makes this a decimal division; integer division would give 0 for
            // any partial share. For example, 14 meat dishes out of 20 gives 0.7. If there are no
            // active non-staple dishes, menuall is 0 and a DivideByZeroException is thrown.
            return (decimal)meatAll / menuall;
        }

        public DataTable GetMenuByStuffAndPrice(MeatCole meatcole, string stuffclassId, int price, decimal priceRange)
        {
            // Defaults to expensiveDesc = true, which lists dishes above the target price first.
            return this.GetMenuByStuffAndPrice(meatcole, stuffclassId, price, priceRange, true);
        }

        public DataTable GetMenuByStuffAndPrice(MeatCole meatcole, string stuffclassId, int price, decimal priceRange, bool expensiveDesc)
        {
            string cmdText = "";
            SqlParameter[] parms = new SqlParameter[0];
            // For MeatCole.ALL the command text stays "" and no parameters are built, so DtQuery
            // receives an empty command.
            if (meatcole != MeatCole.ALL)
            {
                // Each stuff row scores 1 if its class matches, or always 1 when no class is
                // given; classrate sums these scores per dish. pricerate tests the dish's top
                // price: with price 50 and range 0.2, a price of 58 (|8| <= 10) gives 1 and 62
                // gives 0. Rows sort in-range first, then by more matching rows, then by d.
                cmdText = @" select * from 
                            (
                                select menuid,sum(rate) as classrate ,
                                case when abs(max(price) - " + price + @") <= " + price + @"*" + priceRange + @" then 1 else 0 end as pricerate,max(price) as price,
                                case when max(price)-" + price + @" >0 then 1 else 0 end as d
                                from 
                                (
                                select menuid," + (stuffclassId == null || stuffclassId == "" ? " 1 " : " case when stuffclassid = @stuffclassId then 1 else 0 end ") + @" as rate,price 
                                   from v_menustuffcontainer
                                ) a group by menuid 
                            ) a,v_menu" + (meatcole == MeatCole.MEAT ? "meat" : "cole") + @" b where a.menuid = b.id order by pricerate desc,classrate desc,d " + (expensiveDesc ? "desc" : "asc") + @" ";
                // The parameter is added only when a class is given, because only then does the
                // SQL text refer to @stuffclassId.
                if (stuffclassId != null && stuffclassId != "")
                {
                    parms = new SqlParameter[] { new SqlParameter("@stuffclassId", stuffclassId) };
                }
            }
            return this.DtQuery(cmdText, parms);
        }

        public DataTable GetMenuPriority(MeatCole meatcole, int strategyId, string stuffclassId, int price, decimal priceRange)
        {
            return this.GetMenuPriority(meatcole, strategyId, stuffclassId, price, priceRange, true);
        }

        /// <summary>
        /// Candidates come from the global Priority table (tp 1) joined by UNION ALL with this
        /// strategy's priority rows (tp 2), so a dish on both lists appears twice. Only dishes with
        /// classrate exactly 1 and pricerate 1 survive. With no class given, every stuff row scores
        /// 1, so only dishes that have a single row in v_menustuffcontainer pass. Results are
        /// ordered by d alone.
        /// </summary>
        public DataTable GetMenuPriority(MeatCole meatcole, int strategyId, string stuffclassId, int price, decimal priceRange, bool expensiveDesc)
        {
            string cmdText = "";
            SqlParameter[] parms = new SqlParameter[0];
            if (meatcole != MeatCole.ALL)
            {
                cmdText =
                    @" select a.menuid,c.price,a.tp from 
                     (
                        select menuid,1 as tp from Priority
                        union all
                        select menuid,2 as tp from strategypriority where strategyid = " + strategyId + @"
                      ) 
                     a , 
                     (
                        select * from 
                        (
                            select menuid,sum(rate) as classrate ,
                            case when abs(max(price) - " + price + @") <= " + price + @"*" + priceRange + @" then 1 else 0 end as pricerate,max(price) as price,
                            case when max(price)-" + price + @" >0 then 1 else 0 end as d
                            from 
                            (
                            select menuid," + (stuffclassId == null || stuffclassId == "" ? " 1 " : " case when stuffclassid = @stuffclassId then 1 else 0 end ") + @" as rate,price 
                               from v_menustuffcontainer
                            ) a group by menuid 
                        ) a where classrate = 1 and pricerate = 1
                     ) b ,menu c,v_menu" + (meatcole == MeatCole.MEAT ? "meat" : "cole") + @" d where a.menuid = b.menuid and a.menuid = c.id and a.menuid = d.id order by b.d " + (expensiveDesc ? "desc" : "asc") + @" ";
                if (stuffclassId != null && stuffclassId != "")
                {
                    parms = new SqlParameter[] { new SqlParameter("@stuffclassId", stuffclassId) };
                }
            }

            return this.DtQuery(cmdText, parms);
        }

        public DataTable GetMenuMemberHistory(MeatCole meatcole, string member, string stuffclassId, int price, decimal priceRange, int baseConsumeTimes, decimal menuRate)
        {
            return this.GetMenuMemberHistory(meatcole, member, stuffclassId, price, priceRange, baseConsumeTimes, menuRate, true);
        }

        /// <summary>
        /// Returns null when no member is given or the member has fewer than baseConsumeTimes
        /// sales. Otherwise it returns the member's frequent dishes that also pass the same class
        /// and price filter used by GetMenuPriority.
        /// </summary>
        public DataTable GetMenuMemberHistory(MeatCole meatcole, string member, string stuffclassId, int price, decimal priceRange, int baseConsumeTimes, decimal menuRate, bool expensiveDesc)
        {
            if (member == null || member == "")
            {
                return null;
            }

            string cmdText = " select count(*) from sale where memberid = @memberid ";
            int consumetimes = int.Parse(this.ScalarQuery(cmdText, new SqlParameter[] { new SqlParameter("@memberid", member) }).ToString());

            if (consumetimes < baseConsumeTimes)
            {
                return null;
            }

            cmdText = "";
            List<SqlParameter> parms = new List<SqlParameter>();
            if (meatcole != MeatCole.ALL)
            {
                // Appending ".0" makes the division decimal. A dish counted 3 times over 5 sales
                // gets menurate 0.6 and passes a menuRate of 0.51. The count covers saleitem rows,
                // so a dish on two lines of one sale counts twice. Rows sort by menurate
                // descending, then by d.
                cmdText = @" select a.menuid,a.menurate from 
                        (select b.menuid,count(*)/" + consumetimes + @".0 as menurate from sale a,saleitem b where a.id = b.id and a.memberid = @memberid 
                        group by b.menuid having count(*)/" + consumetimes + @".0 >= " + menuRate + @"
                        ) a,
                        (
                            select * from 
                            (
                                select menuid,sum(rate) as classrate ,
                                case when abs(max(price) - " + price + @") <= " + price + @"*" + priceRange + @" then 1 else 0 end as pricerate,max(price) as price,
                                case when max(price)-" + price + @" >0 then 1 else 0 end as d
                                from 
                                (
                                select menuid," + (stuffclassId == null || stuffclassId == "" ? " 1 " : " case when stuffclassid = @stuffclassId then 1 else 0 end ") + @" as rate,price 
                                   from v_menustuffcontainer
                                ) a group by menuid
                            ) a where classrate = 1 and pricerate = 1
                        ) b ,menu c,v_menu" + (meatcole == MeatCole.MEAT ? "meat" : "cole") + @" d where a.menuid = b.menuid and a.menuid = c.id and a.menuid = d.id order by a.menurate desc,b.d " + (expensiveDesc ? "desc" : "asc") + @" ";
                // @memberid is always referenced in this branch, while @stuffclassId is added only
                // when its CASE text was included.
                parms.Add(new SqlParameter("@memberid", member));
                if (stuffclassId != null && stuffclassId != "")
                {
                    parms.Add(new SqlParameter("@stuffclassId", stuffclassId));
                }
            }

            return this.DtQuery(cmdText, parms.ToArray());
        }

        public DataTable GetMenuByFilterIds(List<string> ids, int taste)
        {
            // An empty list returns null instead of running an IN () query that would be invalid.
            if (ids.Count == 0)
            {
                return null;
            }
            string idsstr = "";
            List<SqlParameter> parms = new List<SqlParameter>();
            foreach (string id in ids)
            {
                // Each id becomes its own parameter (@id0, @id1, ...), so the IN list text holds
                // only parameter names.
                string name = "@id" + parms.Count;
                idsstr += (idsstr != "" ? "," : "") + name;
                parms.Add(new SqlParameter(name, id));
            }
            {
                // The systemoption rows with optionid 1 map menu.taste codes to a numeric
                // reserve1. tasterate is ||reserve1 - taste| - 5|, so with taste 3, reserve1 3
                // scores 5 and reserve1 5 scores 3. Highest scores come first. Dishes with no
                // matching option row are dropped by the join.
                string cmdText = @" select * from (
                                  select a.id,convert(int,abs(abs(convert(money,b.reserve1)-" + taste.ToString() + @")-5)) as tasterate from menu a,systemoption b where a.taste = b.optioncode and  b.optionid = 1  and a.id in (" + idsstr + @")
                                   ) a order by a.tasterate desc ";
                return this.DtQuery(cmdText, parms.ToArray());
            }
        }

        public DataTable GetMenuListByArray(List<int> ids)
        {
            if (ids.Count == 0)
            {
                return null;
            }
            // The condition 1 = 2 returns no rows but gives an empty table with the five columns,
            // which NewRow needs below.
            string cmdText = "select id,menuname,price,unit,printto from menu a where 1 = 2 ";
            DataTable rtnList = this.DtQuery(cmdText, new SqlParameter[0]);

            DataTable singleResult;
            DataRow row;
            // One query is run per id, so the result keeps the order of the list and any
            // duplicates. Ids with no menu row are skipped.
            foreach (int id in ids)
            {
                cmdText = "select id,menuname,price,unit,printto from menu a where id = " + id;
                singleResult = this.DtQuery(cmdText, new SqlParameter[0]);
                if (singleResult.Rows.Count > 0)
                {
                    row = rtnList.NewRow();
                    row[0] = singleResult.Rows[0][0];
                    row[1] = singleResult.Rows[0][1];
                    row[2] = singleResult.Rows[0][2];
                    row[3] = singleResult.Rows[0][3];
                    row[4] = singleResult.Rows[0][4];
                    rtnList.Rows.Add(row);
                }
            }

            return rtnList;
        }

        /// <summary>
        /// Returns three per-person price values in this order: upperMin from the cheap-end dish
        /// averages, upperMax from the expensive-end averages, and lowerMin from the overall
        /// averages.
        /// </summary>
        public List<int> GetPerCustomerRange(decimal meatRate)
        {
            List<int> list = new List<int>();

            string cmdText = "";

            int upperMin = 0;
            int upperMax = 0;

            int lowerMin = 0;

            int meatAvgPrice = this.GetAvgPrice(1);//荤菜均价
            int colAvgPrice = this.GetAvgPrice(0);//素菜均价

            // lowerMin is computed from whole-menu averages before the loop replaces the two price
            // variables with the extreme-end averages.
            lowerMin = this.Get5Value(meatRate, meatAvgPrice, colAvgPrice);

            for (int i = 0; i < 2; i++)
            {
                #region 计算均价
                // Pass 0 takes the four most expensive meat dishes and pass 1 the four cheapest.
                // The first row, the single extreme price, is left out of the sum.
                cmdText = " select top 4 price from menu a,v_menumeat b where a.id = b.id order by price " + (i == 0 ? " desc " : " asc ");
                DataTable dtMeat = this.DtQuery(cmdText, new SqlParameter[0]);
                int j = 0;
                int temp = 0;
                foreach (DataRow dr in dtMeat.Rows)
                {
                    if (j != 0)
                    {
                        temp += (int)Double.Parse(dr["price"].ToString());
                    }
                    j++;
                }
                // Prices 80, 60, 50, 40 give (60 + 50 + 40) / 3 = 50, using integer division. With
                // fewer than two dishes nothing is summed and the average is 0.
                meatAvgPrice = temp / Math.Max(j - 1, 1);



                // This repeats the meat logic for vegetable dishes: the top or bottom four prices,
                // leaving out the first.
                cmdText = " select top 4 price from menu a,v_menucole b where a.id = b.id order by price " + (i == 0 ? " desc " : " asc ");
                DataTable dtCol = this.DtQuery(cmdText, new SqlParameter[0]);
                j = 0;
                temp = 0;
                foreach (DataRow dr in dtCol.Rows)
                {
                    if (j != 0)
                    {
                        temp += (int)Double.Parse(dr["price"].ToString());
                    }
                    j++;
                }
                colAvgPrice = temp / Math.Max(j - 1, 1);


                //卡经值各种情况取值
                if (i == 0)
                {
                    #region 最大情况取值
                    // Only the first pass (descending prices) sets upperMax, and only the second
                    // pass sets upperMin.
                    upperMax = this.Get5Value(meatRate, meatAvgPrice, colAvgPrice);
                    #endregion
                }
                else
                {
                    #region 最小情况取值
                    upperMin = this.Get5Value(meatRate, meatAvgPrice, colAvgPrice);
                    #endregion
                }
                #endregion
            }

            #region 集合值从小到大添加到集合中
            list.Add(upperMin);
            list.Add(upperMax);
            list.Add(lowerMin);
            #endregion

            return list;
        }

        public int Get5Value(decimal meatRate, int meatPrice, int colePrice)
        {

            // Each people-number option row gives a count in reserve2. Its meat share, round(count
            // * meatRate), is priced at meatPrice and the rest at colePrice. Dividing the summed
            // money by the summed counts gives a weighted price per dish. For example, count 10,
            // rate 0.7, prices 40 and 20 give (7*40 + 3*20)/10 = 34.
            string cmd = @" select sum(m) / sum(p) from 
                             (
                              select round(convert(int,reserve2)*" + meatRate + @",0)*" + meatPrice + @"+ 
                              (convert(int,reserve2)-round(convert(int,reserve2)*" + meatRate + @",0))*" + colePrice + @"
                              as m, 
                              convert(int,reserve2) as p
                              from systemoption where optionid = " + (int)Eoption.PEOPLENUMBER + @" 
                             ) a  ";

            int value;
            try
            {
                double rtn = Double.Parse(this.ScalarQuery(cmd, new SqlParameter[0]).ToString());
                // Rounds to the nearest multiple of 5: 34 gives 30 + round(0.8)*5 = 35 and 32
                // gives 30. Math.Round uses banker's rounding, so 32.5 gives round(0.5) = 0 and a
                // result of 30.
                value = (int)(Math.Floor(rtn / 5) * 5 + Math.Round(rtn % 5 / 5) * 5);
            }
            catch
            {
                // If the query fails or its result does not parse, the meat price alone is rounded
                // to a multiple of 5 in the same way.
                value = (int)(Math.Floor((double)meatPrice / 5) * 5 + Math.Round((double)meatPrice % 5 / 5) * 5);
            }

            return value;
        }


        /// <summary>
        /// Tries sources in order until one gives a non-NULL value: the average menunumber of
        /// enabled strategies covering this party size, then the average non-staple items per past
        /// sale with that party size, then the option row for this exact party size, then the
        /// option row with the largest reserve1. A party size of 0 returns 0 at once.
        /// </summary>
        public int GetMenuNumberByPeople(int people)
        {
            if (people == 0)
            {
                return 0;
            }
            string cmd = " select avg(menunumber) from strategy where " + people + @" between peoplemin and peoplemax  " +
                          @"  and state = '1' ";
            object o = this.ScalarQuery(cmd, new SqlParameter[0]);
            if (o == System.DBNull.Value)
            {
                cmd = @" select avg(menucount) from (
                        select count(*) as menucount from sale a,saleitem b,menu c where a.id = b.id and a.number = " + people + @" and 
                        b.menuid = c.id and c.staple = '0' group by  a.id
                        ) a ";
                o = this.ScalarQuery(cmd, new SqlParameter[0]);
                if (o == System.DBNull.Value)
                {
                    cmd = @" select max(convert(int,reserve2)) from systemoption where optionid = " + (int)Eoption.PEOPLENUMBER + @"
                    and reserve1 = '" + (people) + @"' ";
                    o = this.ScalarQuery(cmd, new SqlParameter[0]);
                    if (o == System.DBNull.Value)
                    {
                        //如果就餐人数未找到，则取就餐人数最高的菜品数
                        cmd = @" select max(convert(int,reserve2)) from systemoption where optionid = " + (int)Eoption.PEOPLENUMBER + @"
                        and reserve1 in ( select max(convert(int,reserve1)) from systemoption where optionid = " + (int)Eoption.PEOPLENUMBER + @" ) ";
                        o = this.ScalarQuery(cmd, new SqlParameter[0]);
                        if (o == System.DBNull.Value)
                        {
                            //如果上述依然未找到，则返回1.2倍人数
                            return (int)(people * 1.2);
                        }
                    }
                }
            }
            return Int32.Parse(o.ToString());
        }
    }
}
