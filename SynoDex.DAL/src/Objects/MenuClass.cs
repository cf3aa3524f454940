/*
 * Reads menu categories, dishes and drinks, and maintains their display order and sale state.
 * Dishes are tied to categories through menuclass rows. Drinks are product rows whose class
 * belongs to the class mode stored in setting under 'AlcoholClassMode'. Each reorder method first
 * renumbers orderid into a running sequence, then reads the list in order and swaps orderid with
 * the neighbour above or below the chosen item. The writing methods catch every exception and
 * return false.
 */
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
    /// <summary>
    /// 菜单分类
    /// </summary>
    public class MenuClass : SqlHelper
    {
        public MenuClass() 
        { 

        }

        /// <summary>
        /// 菜单分类模式
        /// </summary>
        public DataTable GetMenuMode()
        {
            // Active class modes, in display order.
            string sql = " select * from classmode where state = '1'  order by orderid ";
            return DtQuery(sql, null);
        }

        /// <summary>
        /// 根据菜单模式获取菜单分类
        /// </summary>
        /// <param name="modeId"></param>
        /// <returns></returns>
        public DataTable GetMenuClassByModeID(short modeId)
        {
            // Active classes of one mode; modeId is a short, so only digits go into the text.
            string sql = " select * from class where state = '1' and classmodeid = " + modeId + " order by orderid ";
            return DtQuery(sql, null);
        }

        /// <summary>
        /// 根据ID数据类
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetMenuClassById(int id)
        {
            // Every column of the class row with this id; the number is written into quotes, so
            // SQL Server converts it for the comparison.
            string sql = " select * from class where id = '" + id + "' ";
            return DtQuery(sql, new SqlParameter[] { });
        }

        /// <summary>
        /// 获取菜单和酒类信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMenuAndAlcoholClass()
        {
            // Builds a two-level list. Root rows are the class modes named in setting under
            // MenuClassMode or AlcoholClassMode, with parent 0. Child rows are the active classes
            // of the MenuClassMode mode only, with parent set to their mode id. Sorting by parent
            // then orderid puts all roots first.
            string sql = @"  select * from (
   select id,modename as name,0 as parent,orderid from classmode where id in ( select setting from setting where identifier in ('MenuClassMode','AlcoholClassMode'))
   union all 
   select a.id,a.classname as name,a.classmodeid as parent,a.orderid from class a,classmode b where a.classmodeid in ( select setting from setting where identifier in ('MenuClassMode'))
    and a.classmodeid = b.id and a.state = '1'
    ) a order by parent,orderid ";

            return DtQuery(sql, new SqlParameter[] { });
        }
        /// <summary>
        /// 修正成品菜单排序方式
        /// </summary>
        /// <returns></returns>
        public bool UpdateMenuOrder()
        {
            try
            {
                // Numbers the rows with row_number in current orderid order and writes that number
                // back through the derived table, e.g. orderids 5, 9, 9, 20 become 1, 2, 3, 4. The
                // sequence spans every class at once, and menuclass rows whose menu is not active
                // keep their old orderid.
                string sql = @"  update a set a.orderid = a.indexid from (
    select b.id,b.menuname,b.unit,b.price,a.orderid,row_number() over(order by a.orderid) as indexid
    from menuclass a,menu b where a.menuid = b.id
    and b.state = '1'  
    )  a  ";
                ExecNonQuery(sql, new SqlParameter[] { });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 修正酒类菜单排序方式
        /// </summary>
        /// <returns></returns>
        public bool UpdateAlcoholOrder()
        {
            try
            {
                // Same renumbering for every product in a class of the AlcoholClassMode mode; it
                // has no state filter.
                string sql = @" update a set a.orderid = a.indexid from (
   select a.orderid,row_number() over(order by a.orderid)  as indexid from product a,setting b,class c where a.classid = c.id and b.setting = c.classmodeid 
   and b.identifier='AlcoholClassMode'
) a ";
                ExecNonQuery(sql, new SqlParameter[] { });
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 调整菜单菜品排序
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="menuId"></param>
        /// <param name="direction">1 向上;-1向下</param>
        /// <returns></returns>
        public bool ChangeOrderMenu(string classId, string menuId, int direction)
        {
            
            try
            {
                // Renumbering first gives distinct orderids; with duplicate orderids the swap
                // below would leave the order unchanged.
                UpdateMenuOrder();

                // Columns relied on below: 0 is the menu id compared with menuId, 5 is the
                // menuclass orderid, 6 is the menuclass row id.
                DataTable dt = GetMenuByClassId(classId);
                int curId = -1;
                int otherId = -1;
                int curOrderId = -1;
                int otherOrderId = -1;
                // Walking down from the top, each row becomes cur, and the row before it becomes
                // other until the match stops the loop. Example: rows A, B, C with orderids 1, 2,
                // 3; moving C up leaves other = B (2) and cur = C (3), and the swap gives C 2 and
                // B 3.
                if (direction == 1)//上移
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        curId = int.Parse(dt.Rows[i][6].ToString());
                        curOrderId = int.Parse(dt.Rows[i][5].ToString());
                        if (dt.Rows[i][0].ToString() == menuId)
                        {
                            break;
                        }
                        otherId = int.Parse(dt.Rows[i][6].ToString());
                        otherOrderId = int.Parse(dt.Rows[i][5].ToString());
                    }
                }
                else if (direction == -1)//下移
                {
                    // The same walk from the bottom, so other becomes the row just below the
                    // match.
                    for (int i = dt.Rows.Count - 1; i >= 0; i--)
                    {
                        curId = int.Parse(dt.Rows[i][6].ToString());
                        curOrderId = int.Parse(dt.Rows[i][5].ToString());
                        if (dt.Rows[i][0].ToString() == menuId)
                        {
                            break;
                        }
                        otherId = int.Parse(dt.Rows[i][6].ToString());
                        otherOrderId = int.Parse(dt.Rows[i][5].ToString());
                    }
                }
                // other stays -1 when the item is first (moving up) or last (moving down), or when
                // direction is neither 1 nor -1. If menuId is absent, cur and other both end on
                // the last row visited, so the swap writes that row's own value back.
                if (otherId == -1) return true;//已在首位或末位
                // Swaps the two orderid values by menuclass row id, not by menu id.
                string sql = " update menuclass set orderid = " + otherOrderId + " where id = " + curId + "  update menuclass set orderid = " + curOrderId + " where id = " + otherId + " ";
                ExecNonQuery(sql, new SqlParameter[] { });
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 调整酒水菜品排序
        /// </summary>
        /// <param name="code"></param>
        /// <param name="direction">1 向上;-1向下</param>
        /// <returns></returns>
        public bool ChangeOrderAlcohol(string code, int direction)
        {

            try
            {
                // Renumbers drink order first so the swap always exchanges distinct values.
                UpdateAlcoholOrder();

                // An empty classId lists every drink, so moves cross class boundaries. Columns: 0
                // is code, 5 is orderid, 6 is the product id.
                DataTable dt = GetAlcohol("");
                int curId = -1;
                int otherId = -1;
                int curOrderId = -1;
                int otherOrderId = -1;
                if (direction == 1)//上移
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        curId = int.Parse(dt.Rows[i][6].ToString());
                        curOrderId = int.Parse(dt.Rows[i][5].ToString());
                        // Items are matched by product code; the loops and the -1 checks trace as
                        // in ChangeOrderMenu.
                        if (dt.Rows[i][0].ToString() == code)
                        {
                            break;
                        }
                        otherId = int.Parse(dt.Rows[i][6].ToString());
                        otherOrderId = int.Parse(dt.Rows[i][5].ToString());
                    }
                }
                else if (direction == -1)//下移
                {
                    for (int i = dt.Rows.Count - 1; i >= 0; i--)
                    {
                        curId = int.Parse(dt.Rows[i][6].ToString());
                        curOrderId = int.Parse(dt.Rows[i][5].ToString());
                        if (dt.Rows[i][0].ToString() == code)
                        {
                            break;
                        }
                        otherId = int.Parse(dt.Rows[i][6].ToString());
                        otherOrderId = int.Parse(dt.Rows[i][5].ToString());
                    }
                }
                if (otherId == -1) return true;//已在首位或末位
                // Swaps orderid between the two product rows.
                string sql = " update product set orderid = " + otherOrderId + " where id = " + curId + "  update product set orderid = " + curOrderId + " where id = " + otherId + " ";
                ExecNonQuery(sql, new SqlParameter[] { });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="menuId"></param>
        /// <param name="isSale"></param>
        /// <returns></returns>
        public bool ChangeMenuState(string classId,string menuId,bool isSale)
        {
            try
            {
                // true writes state '1' and false writes '0' on the menuclass row for this class
                // and menu pair, so the same dish can differ between classes.
                string sql = " update menuclass set state = '" + (isSale ? "1" : "0") + "' where classid = @classid and menuid = @menuid ";

                ExecNonQuery(sql, new SqlParameter[] { new SqlParameter("@classid", classId ?? ""), new SqlParameter("@menuid", menuId ?? "") });

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="code"></param>
        /// <param name="isSale"></param>
        /// <returns></returns>
        public bool ChangeAlcoholState(string code, bool isSale)
        {
            try
            {
                // true writes '01' and false writes '02' to isshowpad for every product with this
                // code.
                string sql = " update product set isshowpad = '" + (isSale ? "01" : "02") + "' where code = @code ";

                ExecNonQuery(sql, new SqlParameter[] { new SqlParameter("@code", code ?? "") });

                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 根据菜单大类获取菜单
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public DataTable GetMenuByClassId(string classId)
        {
            // Lists dishes of every state, with inactive ones included, in orderid order;
            // ChangeOrderMenu reads columns 0, 5 and 6 by position.
            string sql = @"  select b.id,b.menuname,b.unit,b.price,a.state,a.orderid,a.id 
   from menuclass a,menu b where a.menuid = b.id 
   and a.classid = @classid order by a.orderid ";
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@classid", classId ?? "") });
        }

        /// <summary>
        /// 获取调酒
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public DataTable GetAlcohol(string classId)
        {
            // A null or empty classId drops the class filter; the @classid parameter is still
            // passed, and in that case the text does not reference it. ChangeOrderAlcohol reads
            // columns 0, 5 and 6 by position.
            string sql = " select a.code,a.productname,a.unit,a.price,a.isshowpad,a.orderid,a.id from product a,setting b,class c where a.classid = c.id and b.setting = c.classmodeid "
            + " and b.identifier='AlcoholClassMode' " + (string.IsNullOrEmpty(classId) ? "" : " and a.classid = @classid ") + " order by a.orderid ";


            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@classid", classId ?? "") });
        }


        /// <summary>
        /// 获取所有厨房分类
        /// </summary>
        /// <returns></returns>
        public DataTable GetClassDevice()
        {
            // Active classdevice rows with their names from the v_menualcohol view, in classdevice
            // order.
            string sql = " select a.classid as id,b.name from classdevice a,v_menualcohol b where a.classid = b.id and a.state = '1' order by a.orderid  ";
            return DtQuery(sql, new SqlParameter[] { });
        }
    }
}
