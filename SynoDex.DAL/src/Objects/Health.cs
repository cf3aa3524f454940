/*
 * Finds the health entries a set of dishes satisfies and turns them into a grade. Dish ids are
 * either given directly or read from a tableinfo's non-alcohol items that are neither deleted nor
 * cancelled, then copied into a short array. GetHealthByIds and GetHealthMenuDetailByIds run
 * similar SQL tests on the dishes' ingredients, returning either the entries or the
 * ingredient-dish rows behind them. GetMenuBillGradeByIds scores the entries starting from
 * baseGrade: any type 1 entry subtracts and floors at 0, otherwise type 0 entries add with falling
 * weights and cap at 100. Empty input gives null, or baseGrade when grading.
 */
using System.Data;
using System.Data.SqlClient;
using SynoDex.DAL.Objects;

namespace SynoDex.DAL.Objects
{
    public class Health : SqlHelper
    {
        public Health()
        {
        }

        #region 体检
        /// <summary>
        /// 菜品id点菜列表获取养生项
        /// </summary>
        public DataTable GetHealthByIds(short[] ids)
        {
            string menus = "";
            // An empty id list returns null rather than an empty table, so callers must check for
            // null, as GetMenuBillGradeByIds does.
            if (ids.Length == 0)
            {
                return null;
            }
            foreach (short id in ids)
            {
                // Builds a comma list, so ids {3, 7, 12} give "3,7,12". Each id is a short, so
                // only digits and minus signs reach the SQL text.
                menus += (menus == "" ? "" : ",") + id;
            }

            // The list becomes a whole AND clause that limits the menustuff rows to these dishes
            // before ingredients are matched to healthitem stuffs.
            menus = " and c.menuid in (" + menus + ") ";

            // A health entry is kept when every flag group up to the highest flagid has a matching
            // stuff and at least two different flags match. Flags 1 and 2 both matched: count 2 =
            // max 2, kept. Flags 1 and 3: count 2 ≠ 3, dropped. Flag 1 alone: min = max, dropped.
            string cmd = @" select a.* from health a,
                    (
                    select healthid from 
                    (
                        select c.healthid,c.flagid,max(c.stuffid) as stuffid  from (
                        select distinct c.rawmaterialid 
                        from product b,menustuff c 
                        where c.rawmaterialid = b.code 
                         " + menus + @" ) a,
                        health b,healthitem c where a.rawmaterialid  = c.stuffid 
                          and b.id = c.healthid group by c.healthid,c.flagid
                    ) a  
                     group by healthid having count(*) = max(flagid) and min(flagid) <> max(flagid) 
                    ) b where a.id = b.healthid order by a.type desc,a.healthvalue desc ";
            // No parameters are bound because the ids are already written into the command text.
            return this.DtQuery(cmd, new SqlParameter[0]);
        }

        /// <summary>
        /// 菜品id点菜列表获取养生项
        /// </summary>
        public DataTable GetHealthMenuDetailByIds(short[] ids)
        {            
            string menus = "";
            if (ids.Length == 0)
            {
                return null;
            }
            foreach (short id in ids)
            {
                menus += (menus == "" ? "" : ",") + id;
            }
            // The grouping test is the one in GetHealthByIds, but here only stuffs in a
            // StuffClassMode class count. The outer join then lists, for each kept entry, each of
            // its stuffs and every given dish containing that stuff, so one entry can span many
            // rows.
            string cmd = @" select a.healthid,d.rawmaterialid,c.id,c.menuname from healthitem a,
                    (
                     select healthid from 
                     (
                         select c.healthid,c.flagid,max(c.stuffid) as stuffid  from 
                         (
                         select distinct c.rawmaterialid 
                         from product b,menustuff c
                         where c.rawmaterialid = b.code 
                           and b.classid in ( select a.id from class a,setting b where a.classmodeid = b.setting and b.identifier = 'StuffClassMode' 
                            ) and c.menuid in (" + menus + @")
                         ) a,
                         health b,healthitem c where a.rawmaterialid  = c.stuffid 
                           and b.id = c.healthid group by c.healthid,c.flagid
                     ) 
                     a  
                      group by healthid having count(*) = max(flagid) and min(flagid) <> max(flagid) 
                     ) b,menu c,menustuff d,health e
                    where a.healthid = b.healthid and c.id = d.menuid and a.stuffid = d.rawmaterialid 
                      and c.id in 
                     ("+menus+@") and a.healthid = e.id 
                    order by e.type desc,e.healthvalue desc,a.healthid,d.rawmaterialid,c.id ";
            return this.DtQuery(cmd, new SqlParameter[0]);
        }

        /// <summary>
        /// 计算每道菜品的体检分
        /// </summary>        
        public int GetMenuBillGradeByTableInfoId(int baseGrade, string tableinfoId)
        {
            // Items are matched by their id column against the tableinfo id. Alcohol items
            // (isalcohol "1") are skipped, and the DELETE and CANCEL states are compared as the
            // text of their enum numbers.
            string cmd = " select menuid from tableitem where id = @id and isalcohol <> @isalcohol and state not in (@delete,@cancel) ";
            DataTable dt = this.DtQuery(cmd, new SqlParameter[] { new SqlParameter("@id", tableinfoId), new SqlParameter("@isalcohol", "1"), new SqlParameter("@delete", ((int)Emenuitemstate.DELETE).ToString()), new SqlParameter("@cancel", ((int)Emenuitemstate.CANCEL).ToString()) });
            if (dt.Rows.Count > 0)
            {
                // Each row gets one slot, so a dish ordered twice appears twice in ids. The IN
                // list in the health queries treats the repeat as one id.
                short[] ids = new short[dt.Rows.Count];
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    // Menu ids must fit in Int16. A larger id throws OverflowException.
                    ids[i] = short.Parse(dr[0].ToString());
                    i++;
                }
                return this.GetMenuBillGradeByIds(baseGrade, ids);
            }

            // A table item with no dishes keeps the base grade unchanged.
            return baseGrade;
        }

        /// <summary>
        /// 菜品id点菜列表获取养生项
        /// </summary>
        public DataTable GetHealthMenuDetailByTableInfoId(string tableinfoId)
        {
            // This uses the same item selection as GetMenuBillGradeByTableInfoId, but it returns
            // the ingredient detail, or null when no items qualify.
            string cmd = " select menuid from tableitem where id = @id and isalcohol <> @isalcohol and state not in (@delete,@cancel) ";
            DataTable dt = this.DtQuery(cmd, new SqlParameter[] { new SqlParameter("@id", tableinfoId), new SqlParameter("@isalcohol", "1"), new SqlParameter("@delete", ((int)Emenuitemstate.DELETE).ToString()), new SqlParameter("@cancel", ((int)Emenuitemstate.CANCEL).ToString()) });
            if (dt.Rows.Count > 0)
            {
                short[] ids = new short[dt.Rows.Count];
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    ids[i] = short.Parse(dr[0].ToString());
                    i++;
                }
                return this.GetHealthMenuDetailByIds(ids);
            }

            return null;
        } 
        #endregion

        #region 计算一单菜的评价分数

        /// <summary>
        /// 计算每道菜品的体检分
        /// </summary>        
        public int GetMenuBillGradeByIds(int baseGrade, short[] ids)
        {
            int value = baseGrade;//体检分
            // For an empty ids array, dt is null and baseGrade comes back unchanged.
            DataTable dt = this.GetHealthByIds(ids);
            if (dt != null)
            {
                //如果含有无须养生,对分数做减法 
                bool result = false;
                // A single type 1 entry is enough to choose the subtracting branch, and then type
                // 0 entries add nothing.
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["type"].ToString() == "1")
                    {
                        result = true;
                        break;
                    }
                }

                if (result)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        //计算体检分
                        if (dr["type"].ToString() == "1")
                        {
                            // Base 60 with type 1 values 4 and 3: 60 - 40 - 30 = -10, which
                            // becomes 0.
                            value -= int.Parse(dr["healthvalue"].ToString()) * 10;
                        }
                    }
                    // This branch clamps only at 0. The cap of 100 belongs to the adding branch.
                    if (value < 0)
                    {
                        value = 0;
                    }
                }
                //全是体现养生 做加法
                else
                {
                    // The weight starts at 5 and falls by 1 per type 0 entry, staying at 1 from
                    // the fifth entry on. Five entries of value 1 add 5+4+3+2+1 = 15, and a sixth
                    // adds 1 more.
                    int quanzhi = 5;
                    foreach (DataRow dr in dt.Rows)
                    {
                        //计算体检分
                        if (dr["type"].ToString() == "0")
                        {
                            // Base 60 with values 3 and 2: 60 + 3*5 + 2*4 = 83. Results arrive by
                            // healthvalue descending, so the largest values get the largest
                            // weights.
                            value += int.Parse(dr["healthvalue"].ToString()) * quanzhi;
                            if (quanzhi != 1)
                            {
                                quanzhi--;
                            }
                        }
                    }
                    // Only the upper bound is applied in this branch, so a base below 0 is left as
                    // it is.
                    if (value > 100)
                    {
                        value = 100;
                    }
                }
            }

            return value;

        }

        /// <summary>
        /// 菜品id点菜列表获取养生项
        /// </summary>
        public DataTable GetHealthByTableInfoId(string tableinfoId)
        {
            // This uses the same item selection as GetMenuBillGradeByTableInfoId. It returns the
            // matched health entries themselves, ordered by type and value, or null when no items
            // qualify.
            string cmd = " select menuid from tableitem where id = @id and isalcohol <> @isalcohol and state not in (@delete,@cancel) ";
            DataTable dt = this.DtQuery(cmd, new SqlParameter[] { new SqlParameter("@id", tableinfoId), new SqlParameter("@isalcohol", "1"), new SqlParameter("@delete", ((int)Emenuitemstate.DELETE).ToString()), new SqlParameter("@cancel", ((int)Emenuitemstate.CANCEL).ToString()) });
            if (dt.Rows.Count > 0)
            {
                short[] ids = new short[dt.Rows.Count];
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    ids[i] = short.Parse(dr[0].ToString());
                    i++;
                }
                return this.GetHealthByIds(ids);
            }

            return null;
        }

        #endregion
    }
}
