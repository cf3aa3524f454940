/*
 * Reads the hierarchical system menu from the systemmenu table. A menu id is its parent's id plus
 * two characters, so prefixes give ancestry; for example, "0102" sits under "01". The methods
 * return the whole tree, one level, a subtree or a single name, and use self-joins on id prefixes
 * to count children.
 */
using System.Data;
using System.Data.SqlClient;
namespace SynoDex.DAL.Objects
{
    /// <summary>
    /// 系统菜单
    /// </summary>
    public class SystemMenu : SqlHelper
    {
        public SystemMenu()
        {
                      }
        /// <summary>
        /// 查找系统所有菜单
        /// </summary>
        /// <returns></returns>
        public DataTable GetSystemMenu()
        {
            // Self-join on prefix: every active id that starts with a.menuid, including a.menuid
            // itself, is counted, so count(*)-1 gives all active descendants at any depth.
            string sql = " select a.menuid,max(a.menuname) as menuname,max(a.menutype) as menutype,max(a.address) as address,max(a.icon) as icon,max(a.target) as target,count(*)-1 as child from systemmenu a left join systemmenu b on a.menuid = substring(b.menuid,1,len(a.menuid)) and b.state = @state  where a.state = '1' group by a.menuid order by a.menuid,len(a.menuid),max(a.orderid) ";
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@state", "1") });
        }
        /// <summary>
        /// 根据指定父菜单代码查找菜单
        /// </summary>
        /// <param name="parent">父菜单代码</param>
        /// <returns></returns>
        public DataTable GetSystemMenuForLevel(string parent)
        {
            // parent must not be null, because its Length is read. Returns active ids two
            // characters longer than parent that start with it; child counts only ids two
            // characters longer again, which are the direct children. For parent "01", the rows
            // are ids like "0101" and their children are ids like "010105".
            string sql = " select a.menuid,max(a.menuname) as menuname,max(a.menutype) as menutype,max(a.address) as address, "
                       +" max(a.icon) as icon,max(a.target) as target,count(b.menuid) as child from systemmenu a left join systemmenu b on " 
                       +" a.menuid = substring(b.menuid,1,len(a.menuid)) and len(b.menuid) = " + (parent.Length + 4).ToString() + " and b.state = @state"
                       +" where a.state = '1' and len(a.menuid) = " + (parent.Length + 2).ToString()
                       +" and a.menuid like @parent + '%' group by a.menuid order by max(a.orderid),a.menuid,len(a.menuid) ";
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@parent", parent), new SqlParameter("@state", "1") });
        }
        /// <summary>
        /// 根据父菜单代码查找子菜单代码
        /// </summary>
        /// <param name="parent">父菜单代码</param>
        /// <returns></returns>
        public DataTable GetMenuSub(string parent)
        {
            // Rows longer than two characters under parent are joined to their four-character
            // ancestor, so they are ordered by that ancestor's orderid.
            string sql = " select b.orderid,a.* from systemmenu a,systemmenu b where len(a.menuid) > 2 and a.menuid like @parent + '%' " 
                       +" and substring(a.menuid,1,4) = b.menuid and len(b.menuid) = 4 order by b.orderid,a.menuid ";
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@parent", parent ?? "") });
        }
        /// <summary>
        /// 根据菜单代码查询菜单名称
        /// </summary>
        /// <param name="id">菜单代码</param>
        /// <returns></returns>
        public string GetMenuNameById(string id)
        {
            string sql = " select menuname from systemmenu where menuid = @id ";
            return ScalarQuery(sql, new SqlParameter[] { new SqlParameter("@id", id ?? "") }).ToString();
        }
    }
}
