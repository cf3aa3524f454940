/*
 * Fetches print layouts and the data behind them from printTable and printtabledetail.
 * GetPrintData takes the mainsql or detailsql text stored for a print id and replaces each {name}
 * placeholder with a generated @printargN parameter. Each parameter's value comes from the
 * hashtable under the lowercased name, and the result is then run. GetPrintTableDetail returns the
 * layout rows of one ptype ordered by orderid, and the 0 and 1 wrappers fix that ptype.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace SynoDex.DAL.Objects
{
    public class Print : SqlHelper
    {
        public Print()
        {
        }


        /// <summary>
        /// 根据ID获取打印表数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetPrintTableById(int id)
        {
            string sql = " select * from printTable where id = " + id.ToString() + " ";
            return DtQuery(sql);
        }

        /// <summary>
        /// 根据打印类型返回数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetPrintTableDetail0ById(int id)
        {
            return GetPrintTableDetail(id, 0);
        }

        public DataTable GetPrintTableDetail1ById(int id)
        {
            return GetPrintTableDetail(id, 1);
        }


        public DataTable GetPrintTableDetail(int id, int ptype)
        {
            string sql = " select * from printtabledetail where printid = " + id.ToString() + " and ptype =  " + ptype.ToString() + " order by orderid ";
            return DtQuery(sql);
        }


        /// <summary>
        /// 获取打印数据
        /// </summary>
        /// <param name="printid"></param>
        /// <param name="hb"></param>
        /// <param name="sqltype">0 表示取主表sq </param>
        /// <returns></returns>
        public DataTable GetPrintData(int printid, Hashtable hb, int sqltype)
        {
            DataTable dtprinttable = GetPrintTableById(printid);

            DataTable dt = null;
            if (dtprinttable != null && dtprinttable.Rows.Count > 0)
            {
                // sqltype 0 selects mainsql and any other value selects detailsql; with no
                // printTable row the method returns null.
                string sql = dtprinttable.Rows[0][sqltype == 0 ? "mainsql" : "detailsql"].ToString();
                List<SqlParameter> parameters = new List<SqlParameter>();

                MatchEvaluator bind = m =>
                {
                    string tempStr = m.Value.Substring(1, m.Value.Length - 2);
                    string name = "@printarg" + parameters.Count.ToString();
                    // Each placeholder's lowercased name must be a key in hb, because Hashtable
                    // returns null for a missing key and ToString on null throws.
                    parameters.Add(new SqlParameter(name, hb[tempStr.ToLower().ToString()].ToString()));
                    return name;
                };

                // A placeholder outside quotes becomes a parameter: "id = {BillId}" becomes "id =
                // @printarg0", bound to hb["billid"]. Inside a literal it becomes a concatenation,
                // so "'%{key}%'" becomes "('%' + @printarg0 + '%')". Literals without placeholders
                // stay as they are.
                sql = Regex.Replace(sql, "N?'(?:[^']|'')*'|{.*?}", m =>
                    !m.Value.EndsWith("'") ? bind(m)
                    : Regex.IsMatch(m.Value, "{.*?}") ? "(" + Regex.Replace(m.Value, "{.*?}", p => "' + " + bind(p) + " + '") + ")"
                    : m.Value);

                dt = DtQuery(sql, parameters.ToArray());
            }

            return dt;

        }

    }
}
