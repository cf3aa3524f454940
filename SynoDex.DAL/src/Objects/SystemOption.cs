/*
 * Reads systemoption, where the optionid column groups rows into option kinds and the Eoption enum
 * supplies that number. Lookups combine an option kind with a code, a name, or caller-written SQL,
 * and the list queries return only rows with state '1'. Single-value lookups return an empty
 * string when no row matches. CheckOptionnameExists serves duplicate-name checks for both new and
 * edited rows.
 */
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
    /// <summary>
	/// 系统选项表 数据访问实现
	/// </summary>
	public class SystemOption : BaseAuto
	{
        /// <summary>
        /// Static because a constructor initializer cannot read an instance field, and the name is
        /// needed in the base call.
        /// </summary>
        private static string _tableName = "systemoption";
        public SystemOption() : base(_tableName) { }

        /// <summary>
        /// 根据选项名称获取选项列表
        /// </summary>
        /// <param name="optionname"></param>
        /// <returns></returns>
        public DataTable GetSystemOptionByName(string optionname)
        {
            // Finds the kind by its name in options, then returns its active systemoption rows in
            // display order.
            string sql = " select b.* from options a,systemoption b where a.id = b.optionid and a.optionname = @optionname and b.state = '1' order by b.orderid ";

            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@optionname", optionname ?? "") });
        }
        /// <summary>
        /// 根据ID获取名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOptionNameById(int id)
        {
            // Name of one option kind from options; an empty string when the id does not exist.
            string sql = " select optionname from options  where id = " + id.ToString()+"  ";
            DataTable dt = DtQuery(sql, null);
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }

            return "";
        }

        /// <summary>
        /// 获取机台型号
        /// </summary>
        /// <param name="machine"></param>
        /// <returns></returns>
        public string GetMachineObject(string machine)
        {
            // reserve1 of the MACHINE option named machine, from the first matching row; no state
            // filter applies, and "" is returned when there is none.
            string sql = " select reserve1 from systemoption where optionid = " + (int)Eoption.MACHINE + " and optionname = @machine ";
            DataTable dt = DtQuery(sql, new SqlParameter[] { new SqlParameter("@machine", machine ?? "") });

            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return "";
        }

        /// <summary>
        /// 机台类型
        /// </summary>
        /// <param name="machine"></param>
        /// <returns></returns>
        public string GetMachineType(string machine)
        {
            // Same lookup as GetMachineObject, returning reserve2.
            string sql = " select reserve2 from systemoption where optionid = " + (int)Eoption.MACHINE + " and optionname = @machine ";
            
            DataTable dt = DtQuery(sql, new SqlParameter[] { new SqlParameter("@machine", machine ?? "") });
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return "";
        }
        /// <summary>
        /// 根据选项CODE获取数据
        /// </summary>
        /// <param name="eoption"></param>
        /// <param name="optionCode"></param>
        /// <returns></returns>
        public DataTable GetSystemOptionByOptionCode(Eoption eoption,string optionCode)
        {
            string tmp = "";
            // An empty code returns every active row of the kind. null is not "", so it adds the
            // filter with parameter value "" and matches only rows whose code is empty.
            if (optionCode != "")
            {
                tmp = " and optioncode = @optioncode ";
            }
            string sql = " select b.id,b.optionid,b.optioncode,b.optionname,b.shortname,b.orderid,b.memos,b.reserve1,b.reserve2,b.reserve3,b.reserve4,b.reserve5,b.reserve6,b.state,b.attribute from systemoption b where b.state = '1' and b.optionid = " + (int)eoption + "  " + tmp + " order by b.orderid ";

            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@optioncode", optionCode ?? "") });
        }

        /// <summary>
        /// 检查名称是否存在
        /// </summary>
        /// <param name="optionName"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool CheckOptionnameExists(int optionid, string optionName,int id)
        {
            string sql = "";
            // id -1 means a new row, so any row of this kind with the name counts; otherwise the
            // row being edited is excluded.
            if (id == -1)
            {
                sql = " select count(*) from systemoption where optionname = @optionname and optionid = "+optionid+" ";
            }
            else
            {
                sql = " select count(*) from systemoption where id <> "+id+" and optionname = @optionname and optionid = " + optionid + " ";
            }

            string reval = ScalarQuery(sql, new SqlParameter[] { new SqlParameter("@optionname", optionName ?? "") }).ToString();
            // true when at least one other row in this option kind already has the name.
            return reval == "0" ? false : true;
        }


        /// <summary>
        /// 根据选项CODE获取数据
        /// </summary>
        /// <param name="eoption"></param>
        /// <param name="optionCode"></param>
        /// <returns>optionname</returns>
        public string GetSystemOptionNameByOptionCode(Eoption eoption,string optionCode)
        {
            string reval = "";
            // Takes the first row in orderid order. With an empty code this is the first active
            // option of the kind, and with no rows the result is "".
            DataTable dt = GetSystemOptionByOptionCode(eoption, optionCode);
            if (dt.Rows.Count > 0)
            {
                reval = dt.Rows[0]["optionname"].ToString();
            }
            return reval;
        }
        /// <summary>
        /// 根据选项CODE获取数据
        /// </summary>
        /// <param name="eoption"></param>
        /// <returns></returns>
        public DataTable GetSystemOptionByOptionCode(Eoption eoption)
        {
            // Every active row of the kind, in orderid order.
            return GetSystemOptionByOptionCode(eoption, "");
        }
        /// <summary>
        /// 自定义条件获取选项表信息
        /// </summary>
        /// <param name="eoption">选项类型</param>
        /// <param name="condition">自定义嵌套查询</param>
        /// <param name="orderby">自定义排序</param>
        /// <returns></returns>
        public DataTable GetSystemOptionByCustome(Eoption eoption, string condition, string orderby)
        {
            // An empty orderby falls back to orderid. A null orderby is appended as nothing, which
            // leaves the result without any ORDER BY.
            if (orderby == "")
            {
                orderby = " order by b.orderid ";
            }
            // condition is placed verbatim after the kind filter, so it has to continue the WHERE
            // clause, e.g. start with "and".
            string sql = " select b.* from systemoption b where b.state = '1' and b.optionid = " + (int)eoption + "  "+condition+"  "+orderby+" ";

            return DtQuery(sql, new SqlParameter[] { });
        }
    }
}
