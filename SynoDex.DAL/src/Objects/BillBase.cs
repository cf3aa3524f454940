/*
 * Shared data access for bill screens, built on SqlHelper's DtQuery, DsQuery, ScalarQuery and
 * ExecNonQuery. A bill's main table name, item table name and bill type are fixed at construction.
 * The billconstruct and billconstructitem tables describe each bill type's layout, and
 * GetUserinterface reads those layout rows. GetListData turns those rows plus a hashtable of
 * user-entered conditions into one SELECT, collecting parameters named @cond0, @cond1 and so on in
 * one list so their names stay unique. Navigation and copying are virtual and throw here unless a
 * subclass such as BillAuto overrides them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace SynoDex.DAL.Objects
{
    /// <summary>
    /// 订单公共类
    /// </summary>
    public class BillBase : SqlHelper
    {

        /// <summary>
        /// Table names are concatenated into SQL text rather than passed as parameters, because SQL
        /// parameters cannot stand for table names.
        /// </summary>
        protected string _BillMain = "";
        protected string _BillItem = "";
        protected string _BillType = ""; //当前单据类型

        public BillBase(string billMain, string billItem, string billType)
        {
            _BillMain = billMain;
            _BillItem = billItem;
            _BillType = billType;
        }


        /// <summary>
        /// 创建字符串参数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static SqlParameter CreateParameter(string name, string value)
        {
            // A null value becomes an empty string, so every parameter built here carries a value
            // rather than null.
            return new SqlParameter(name, value ?? "");
        }


        /// <summary>
        /// 用参数替换条件模板中的{0}
        /// </summary>
        private static string FormatCondition(string template, object value, List<SqlParameter> parameters)
        {
            // The parameter name comes from the list's current count, so names run @cond0, @cond1
            // and so on in the order conditions are added; the name then fills the template's {0}.
            string name = "@cond" + parameters.Count.ToString();
            parameters.Add(CreateParameter(name, value == null ? null : value.ToString()));
            string expression = string.Format(template, name);
            // Any quoted literal that now holds the name is rewritten into a concatenation so the
            // value is bound, not spliced: "pname like '%{0}%'" becomes "pname like '%@cond0%'"
            // and then "pname like ('%' + @cond0 + '%')". Outside quotes the name stays as it is,
            // e.g. "id = @cond0". The pattern treats '' as an escaped quote inside a literal.
            return Regex.Replace(expression, "N?'(?:[^']|'')*'",
                m => m.Value.IndexOf(name) < 0 ? m.Value : "(" + m.Value.Replace(name, "' + " + name + " + '") + ")");
        }


        /// <summary>
        /// 根据表名获取表ID
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public int GetTableIdByName(string tableName)
        {
            string sql = " select id from tables where tablename = @tablename ";
            int tableid = 0;
            DataTable dt = DtQuery(sql, new SqlParameter[] { CreateParameter("@tablename", tableName) });
            // No matching row gives 0; an id whose text is not an integer makes int.Parse throw.
            if (dt != null && dt.Rows.Count > 0)
            {
                tableid = int.Parse(dt.Rows[0][0].ToString());
            }
            return tableid;
        }


        /// <summary>
        /// 获取主表ID
        /// </summary>
        /// <returns></returns>
        public int GetMainTableId()
        {
            // Resolves the configured main table name through the tables table; 0 means the name
            // is not registered there.
            return GetTableIdByName(_BillMain);
        }


        /// <summary>
        /// 获取子表ID
        /// </summary>
        /// <returns></returns>
        public int GetItemTableId()
        {
            return GetTableIdByName(_BillItem);
        }


        /// <summary>
        /// 获取单尽构造
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public DataTable GetBill(string billType)
        {
            string sql = " select * from billconstruct where billtype = @billtype ";
            return DtQuery(sql, new SqlParameter[] { CreateParameter("@billtype", billType) });
        }


        /// <summary>
        /// 获取用户接口
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public DataTable GetUserinterface(string billType, string valueType, string subType)
        {
            // The shorter overloads fill bid with "", which means no filter on construct id, and
            // gid with "0".
            return GetUserinterface(billType, valueType, subType, "");
        }

        public DataTable GetUserinterface(string billType, string valueType, string subType, string bid)
        {
            return GetUserinterface(billType, valueType, subType, bid, "0");
        }

        public DataTable GetUserinterface(string billType, string valueType, string subType, string bid, string gid)
        {
            string wh1 = "";
            string wh2 = "";
            string wh3 = "";
            string wh4 = "";

            // Empty valueType, subType or bid drop the matching filter, but all five parameters
            // are still sent.
            if (valueType != "")
            {
                wh1 = " and b.valuetype = @valuetype ";
            }

            if (subType != "")
            {
                wh2 = " and b.subtype = @subtype ";
            }

            if (bid != "")
            {
                wh3 = " and a.id = @bid ";
            }

            // The grid-index filter is always applied, with an empty gid treated as "0"; only item
            // rows with state '1' come back, ordered by subtype and then orderid.
            if(gid == "")
            {
                gid = "0";
            }
            wh4 = " and b.gridIndex = @gid ";
            string sql = " select b.* from billconstruct a,billconstructitem b where a.id = b.billconstructid and a.billtype = @billtype "
                        + wh1 + wh2 + wh3 + wh4 + "  and b.state = '1' order by b.subtype,b.orderid ";

            return DtQuery(sql, new SqlParameter[] {
                CreateParameter("@billtype", billType),
                CreateParameter("@valuetype", valueType),
                CreateParameter("@subtype", subType),
                CreateParameter("@bid", bid),
                CreateParameter("@gid", gid) });
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="valueType"></param>
        /// <param name="subType"></param>
        /// <param name="htCondition"></param>
        /// <returns></returns>
        public DataTable GetListData(string billType, string valueType, string subType, Hashtable htCondition)
        {
            return GetListData(billType, valueType, subType, htCondition, "", "0");
        }

        public DataTable GetListData(string billType, string valueType, string subType, Hashtable htCondition, string bid)
        {
            return GetListData(billType, valueType, subType, htCondition, bid, "0");
        }

        public DataTable GetListData(string billType, string valueType, string subType, Hashtable htCondition, string bid, string gid)
        {
            string sql = "";
            string sf = "";
            string sfj = "";
            // wh starts as 1=1 so every later condition can be appended with a leading "and".
            string wh = " 1=1 ";
            string gp = "";
            string hh = "";
            string od = "";
            // One list collects the parameters of both passes, so FormatCondition and the
            // tree-select branch both number names from its count.
            List<SqlParameter> parameters = new List<SqlParameter>();

            // The first pass reads layout rows of grid "0" for the requested subtype. A row
            // contributes only when its reserve6 template is set and htCondition holds a non-empty
            // value under the row's id.
            DataTable dt = GetUserinterface(billType, valueType, subType, bid, "0");
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["reserve6"].ToString() != "" && htCondition.ContainsKey(dr["id"].ToString()) && htCondition[dr["id"].ToString()].ToString() != "")
                {
                    if (dr["treeselect"].ToString() != "1")
                    {
                        string wheretype = dr["wheretype"].ToString();
                        // wheretype "0" binds the user's value into the reserve6 template through
                        // FormatCondition.
                        if (wheretype == "0")
                        {
                            wh += " and " + FormatCondition(dr["reserve6"].ToString(), htCondition[dr["id"].ToString()], parameters) + " ";
                        }
                        else if (wheretype == "1")
                        {

                            // wheretype "1" fetches a lookup list using the row's reserve2,
                            // reserve5 and reserve7. It then finds the first entry whose column
                            // named by reserve4 equals the user's value and appends that entry's
                            // reserve1 text as the condition.
                            DataTable seldt = Factory.GetCommonByTableId(1).GetCustomResult(dr["reserve2"].ToString(), dr["reserve5"].ToString(), dr["reserve7"].ToString());


                            foreach (DataRow drrsel in seldt.Rows)
                            {
                                if (drrsel[dr["reserve4"].ToString()].ToString() == htCondition[dr["id"].ToString()].ToString())
                                {
                                    wh += " and " + drrsel["reserve1"].ToString() + " ";
                                    break;
                                }
                            }
                        }
                        else if (wheretype == "2")
                        {

                            // wheretype "2" acts as a switch: the reserve6 text is appended as it
                            // is only when the value is "1".
                            if (htCondition[dr["id"].ToString()].ToString() == "1")
                            {
                                wh += " and " + dr["reserve6"].ToString() + " ";
                            }

                        }
                        else if (wheretype == "3" || wheretype == "4")
                        {
                            // For wheretype "3" and "4", reserve6 holds value:condition pairs
                            // separated by |, e.g. "a:x>0|b:x<0". Parts without exactly one colon
                            // are skipped, and a repeated value makes Hashtable.Add throw.
                            string[] sellist = dr["reserve6"].ToString().Split('|');
                            Hashtable whht = new Hashtable();

                            foreach (string whstr in sellist)
                            {
                                string[] whvals = whstr.Split(':');
                                if (whvals.Length == 2)
                                    whht.Add(whvals[0], whvals[1]);
                            }

                            // The user's value picks the condition: type "3" adds it to WHERE and
                            // type "4" adds it to hh, which becomes the HAVING clause.
                            if (whht.ContainsKey(htCondition[dr["id"].ToString()]))
                            {
                                //根据不同的类型加入不同的条件
                                if (wheretype == "3")//where的
                                {
                                    wh += " and " + whht[htCondition[dr["id"].ToString()]] + " ";
                                }
                                else if (wheretype == "4")//汇总的
                                {
                                    hh += " and " + whht[htCondition[dr["id"].ToString()]] + " ";
                                }
                            }
                        }

                    }
                    else
                    {
                        // Tree-select rows take a comma list. One item gives " = @condN" and
                        // several give an in-list, e.g. "3,7" after two earlier parameters yields
                        // " in (@cond2,@cond3) ". That text then fills {0} in reserve6.
                        string datastr = htCondition[dr["id"].ToString()].ToString();
                        if (datastr != "")
                        {
                            string[] data = datastr.Split(',');
                            string datafor = "";


                            if (data.Length == 1)
                            {
                                string pname = "@cond" + parameters.Count.ToString();
                                parameters.Add(CreateParameter(pname, data[0]));
                                datafor = " = " + pname;

                            }
                            else
                            {
                                foreach (string datawheretemp in data)
                                {
                                    string pname = "@cond" + parameters.Count.ToString();
                                    parameters.Add(CreateParameter(pname, datawheretemp));
                                    datafor += (datafor == "" ? "" : ",") + pname;
                                }

                                datafor = " in (" + datafor + ") ";
                            }


                            wh += " and " + string.Format(dr["reserve6"].ToString(), datafor) + " ";

                        }

                    }

                }
            }
            // The second pass reads every subtype of grid gid but uses only SF rows. reserve1 adds
            // select columns, reserve2 adds FROM sources, reserve3 adds a WHERE condition,
            // reserve4 adds group-by columns and reserve5 adds order-by columns.
            DataTable spdt = GetUserinterface(billType, valueType, "", bid, gid);
            foreach (DataRow dr in spdt.Rows)
            {
                if (dr["subtype"].ToString() == "SF")
                {
                    if (dr["reserve1"].ToString() != "")
                    {
                        sf += (sf == "" ? "" : ",") + dr["reserve1"].ToString();
                    }
                    if (dr["reserve2"].ToString() != "")
                    {
                        // A FROM piece containing "join" is appended after a space so it continues
                        // the previous source; other pieces are separated by commas.
                        if (dr["reserve2"].ToString().IndexOf("join") > -1)
                        {
                            sfj += " " + dr["reserve2"].ToString();
                        }
                        else
                        {
                            sfj += (sfj == "" ? "" : ",") + dr["reserve2"].ToString();
                        }
                    }
                    if (dr["reserve3"].ToString() != "")
                    {
                        // With a user value, the reserve3 template is bound through
                        // FormatCondition; without one, the reserve3 text is appended unchanged as
                        // a fixed condition.
                        if (htCondition.ContainsKey(dr["id"].ToString()) && htCondition[dr["id"].ToString()].ToString() != "")
                        {
                            wh += " and " + FormatCondition(dr["reserve3"].ToString(), htCondition[dr["id"].ToString()], parameters) + " ";
                        }
                        else
                        {
                            wh += " and " + dr["reserve3"].ToString() + " ";
                        }
                    }
                    if (dr["reserve4"].ToString() != "")
                    {
                        gp += (gp == "" ? "" : ",") + dr["reserve4"].ToString();
                    }
                    if (dr["reserve5"].ToString() != "")
                    {
                        od += (od == "" ? "" : ",") + dr["reserve5"].ToString();
                    }
                }
            }
            if (gp != "")
            {
                gp = " group by " + gp;
            }

            if (od != "")
            {
                od = " order by " + od;
            }

            if (hh != "")
            {
                // "having 1 = 1" gives the collected " and ..." clauses something to follow, as
                // 1=1 does for WHERE.
                hh = " having 1 = 1 " + hh;
            }

            // The resulting shape is: select columns from sources where 1=1 and ... group by ...
            // having 1 = 1 and ... order by .... With no SF rows, sf and sfj stay empty.
            sql = " select " + sf + " from " + sfj + " where " + wh + " " + gp + hh + od;

            return DtQuery(sql, parameters.ToArray());
        }


        /// <summary>
        /// 根据单据类型获取表信息
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public DataTable GetTableInfoByBillType(string billtype)
        {
            string sql = " select * from billconstruct where billtype = @billtype ";
            return DtQuery(sql, new SqlParameter[] { CreateParameter("@billtype", billtype) });
        }

        /// <summary>
        /// 根据关键字获取商品
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataTable GetProduct(string key)
        {
            // Matches the key anywhere inside code or pname.
            string sql = " select code,pname from v_product where code like '%' + @key + '%' or pname like '%' + @key + '%' ";
            return DtQuery(sql, new SqlParameter[] { CreateParameter("@key", key) });

        }

        /// <summary>
        /// 根据code查询商品
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTable GetProductByCode(string code)
        {
            string sql = " select pname from v_product where code = @code ";
            return DtQuery(sql, new SqlParameter[] { CreateParameter("@code", code) });
        }

        public DataSet GetProductByKey(string key)
        {
            // key must not be null because it is trimmed first. A key of only digits, e.g. "1203",
            // searches code; text containing a character from the 一 to 龥 range searches pname;
            // anything else searches pname or shortname. Each query returns at most 10 rows,
            // numbered by pname as id, with label, value and price columns.
            key = key.Trim();
            Regex digitsRegex = new Regex("^[0-9]{1,}$");
            Regex chineseRegex = new Regex("[一-龥]+");
            string sql = "";
            if (!digitsRegex.IsMatch(key))
            {
                if (chineseRegex.IsMatch(key))
                {
                    sql = " select top 10 row_number() over(order by pname) as id,pname  as label,code as value,stockprice as price,classname,unitname from v_product where pname like '%' + @key + '%'  ";
                }
                else
                {
                    sql = " select top 10 row_number() over(order by pname) as id,pname  as label,code as value,stockprice as price,classname,unitname from v_product where pname like '%' + @key + '%' or shortname like '%' + @key + '%' ";
                }

            }
            else
            {
                sql = " select top 10 row_number() over(order by pname) as id,pname  as label,code as value,stockprice as price,classname,unitname from v_product where code like '%' + @key + '%' ";

            }

            return DsQuery(sql, new SqlParameter[] { CreateParameter("@key", key) });
        }


        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="billid"></param>
        /// <returns></returns>
        public string CheckBill(string billtype, string billid, string userid)
        {

            // The stored procedure comes from the checkprocedure column of the bill type's first
            // construct row; with no such row the method returns "0" and calls nothing.
            DataTable dt = GetTableInfoByBillType(billtype);

            if (dt != null && dt.Rows.Count > 0)
            {
                string procename = dt.Rows[0]["checkprocedure"].ToString();
                SqlCommand cmd = null;
                SqlConnection conn = null;
                try
                {
                    // When CheckInTrans() is true, the procedure runs on the inherited connection
                    // and trans; otherwise it opens its own connection, which the finally block
                    // closes.
                    if (CheckInTrans())
                    {
                        cmd = new SqlCommand(procename, connection, trans);
                    }
                    else
                    {
                        conn = new SqlConnection(connectString);
                        cmd = new SqlCommand(procename, conn);
                        conn.Open();
                    }

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add(new SqlParameter("@billid", SqlDbType.VarChar));
                    cmd.Parameters["@billid"].Value = billid;

                    cmd.Parameters.Add(new SqlParameter("@userid", SqlDbType.VarChar));
                    cmd.Parameters["@userid"].Value = userid;

                    // The procedure's return value is read back through this parameter after
                    // execution and returned as a string.
                    cmd.Parameters.Add(new SqlParameter("@return", SqlDbType.VarChar));
                    cmd.Parameters["@return"].Direction = ParameterDirection.ReturnValue;

                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    if (conn != null && conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
                return cmd.Parameters["@return"].Value.ToString();
            }
            else
            {
                return "0";
            }

        }




        /// <summary>
        /// 根据ID获取单据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetBillById(string id)
        {
            // Rows with state 0, which DeleteBillById writes, are not found.
            string sql = " select * from " + _BillMain + " where state <> 0 and id = @id";
            return DtQuery(sql, new SqlParameter[] { CreateParameter("@id", id) });
        }


        /// <summary>
        /// 根据比尔Id获取上一张单的ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual string GetPreIdById(int id, string billtype)
        {
            // BillAuto supplies the navigation queries; this base version only throws.
            throw new Exception("未实现!");
        }


        /// <summary>
        /// 根据比尔Id获取下一张单的ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual string GetNextIdById(int id, string billtype)
        {
            throw new Exception("未实现!");
        }


        /// <summary>
        /// 获取审核的状态
        /// </summary>
        /// <returns></returns>
        public string GetCheckStateValue()
        {
            string sql = " select setting from setting where identifier = 'BillCheckState' ";
            return ScalarQuery(sql).ToString();
        }



        public virtual string CopyBillById(int id, string userid, string type)
        {
            throw new Exception("未实现!");
        }


        /// <summary>
        /// 复制单据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public string CopyBillById(int id, string userid)
        {
            // Type "0" keeps quantities as they are; CancelBillById sends "1" to the same
            // override, which writes negated quantities.
            return CopyBillById(id, userid, "0");
        }




        /// <summary>
        /// 根据优惠类型获取单据类型
        /// </summary>
        /// <param name="optionid"></param>
        /// <returns></returns>
        public string GetBidByOptionid(string optionid)
        {

            string sql = " select id from billconstruct where optionid = @optionid ";
            DataTable dt = DtQuery(sql, new SqlParameter[] { CreateParameter("@optionid", optionid) });

            // Returns the first matching construct id, or "" when there is none.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }

            return "";
        }


        /// <summary>
        /// 取消单据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public string CancelBillById(int id, string userid)
        {
            return CopyBillById(id, userid, "1");
        }



        /// <summary>
        /// 根据比尔id获取名称
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        public string GetBillNameByBid(int bid)
        {
            string sql = " select billname from billconstruct where id = " + bid.ToString();
            DataTable dt = DtQuery(sql);


            // Returns "" when no construct row has this id.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }

            return "";
        }


        /// <summary>
        /// 根据主表名称获取子表的ID
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public int GetTableDetailByTableMainId(string billtype)
        {
            // Returns 0 when the bill type has no construct row or its detail table no tables row.
            DataTable dt = GetBillConstructInfo(billtype);

            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["tabledetailid"] != DBNull.Value)
            {
                return int.Parse(dt.Rows[0]["tabledetailid"].ToString());
            }


            return 0;
        }


        /// <summary>
        /// 获取订单构造信息
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public DataTable GetBillConstructInfo(string billtype)
        {
            // An empty bid leaves the construct id unfiltered.
            return GetBillConstructInfo(billtype, "");
        }


        /// <summary>
        /// 获取比尔的样式文件
        /// </summary>
        /// <returns></returns>
        public string GetCssFile(string bid)
        {
            // An empty bid returns "" without querying; GetTotalColumn and GetTempletName follow
            // the same pattern on other billconstruct columns.
            if (bid == "")
            {
                return "";
            }

            string sql = " select cssfile from billconstruct where id = @bid";
            DataTable dt = DtQuery(sql, new SqlParameter[] { CreateParameter("@bid", bid) });
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// 获取合计列
        /// </summary>
        /// <returns></returns>
        public string GetTotalColumn(string bid)
        {
            if (bid == "")
            {
                return "";
            }

            string sql = " select totalcolumn from billconstruct where id = @bid";
            DataTable dt = DtQuery(sql, new SqlParameter[] { CreateParameter("@bid", bid) });
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            else
            {
                return "";
            }

        }



        /// <summary>
        /// 获取模板的名称
        /// </summary>
        /// <returns></returns>
        public string GetTempletName(string bid)
        {
            if (bid == "")
            {
                return "";
            }

            string sql = " select templetname from billconstruct where id = @bid";
            DataTable dt = DtQuery(sql, new SqlParameter[] { CreateParameter("@bid", bid) });
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// 删除订单
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public string DeleteBillById(int id, string userid)
        {
            DataTable dt = GetBillById(id.ToString());
            // Returns "1" on success and also when no live bill has this id, "2" when the bill's
            // state is not "1", and "0" when the update or the log insert throws.
            string ret = "1";
            if (dt != null && dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["state"].ToString() != "1")
                {
                    ret = "2"; //订单状态不对
                }
                else
                {
                    // Deletion is soft: state becomes '0', which hides the bill from GetBillById
                    // and the navigation queries. The log records the bill type and the bill's
                    // billid.
                    string sql = @"  update " + _BillMain + @" set state = '0' where id = " + id.ToString() + @" 
                               insert into operatelog(userid,tm,operate,logcontent) values(@userid,getdate(),'删除" + this._BillType + @"',@billid) ";
                    try
                    {
                        ExecNonQuery(sql, new SqlParameter[] {
                            CreateParameter("@userid", userid),
                            CreateParameter("@billid", dt.Rows[0]["billid"].ToString()) });
                    }
                    catch
                    {
                        ret = "0";
                    }
                }
            }

            return ret;

        }



        /// <summary>
        /// 获取订单构造信息
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public DataTable GetBillConstructInfo(string billtype, string bid)
        {
            string wh = "";
            if (bid != "")
            {
                wh = " and a.id = @bid ";
            }
            // Left joins keep the construct row even when tables or pb_module has no match; then
            // tablemainid, tabledetailid and the pb columns are NULL, which
            // GetTableDetailByTableMainId checks for.
            string sql = " select a.*,d.pb_id,d.pb_name,b.id as tablemainid,b.tablename as tablemainname,c.id as tabledetailid,c.tablename as tabledetailname from "
                + @" billconstruct a left join tables b  on a.tablemain = b.tablename  left join tables c on  a.tabledetail = c.tablename  "
                    + @" left join pb_module d on a.DetailMenuID = d.pb_id where a.billtype = @billtype " + wh;

            return DtQuery(sql, new SqlParameter[] {
                CreateParameter("@billtype", billtype),
                CreateParameter("@bid", bid) });
        }

        /// <summary>
        /// 获取NULLTABLE的ID
        /// </summary>
        /// <returns></returns>
        public int GetNullTableId()
        {

            string sql = " select id from tables where tablename = 'nulltable' ";
            return int.Parse(ScalarQuery(sql).ToString());
        }


        /// <summary>
        /// 是否超过库存锁定时间
        /// </summary>
        /// <param name="storageId"></param>
        /// <param name="billAddtime"></param>
        /// <returns></returns>
        public bool HaveTimeUpInventoryTime(string storageId, string billAddtime)
        {
            string sql = " select max(inventorytime) from inventory where storageid = @storageid ";
            object inventoryTime = ScalarQuery(sql, new SqlParameter[] { CreateParameter("@storageid", storageId) });
            // With no inventory for the storage, max returns NULL and the bill counts as past the
            // lock time.
            if (inventoryTime == DBNull.Value)
            {
                return true;
            }
            else
            {
                // The difference is cut to whole seconds, so the result is true only when the bill
                // was added at least one second after the latest inventory time; 0.6 s later gives
                // 0 and false.
                return (int)(Convert.ToDateTime(billAddtime) - Convert.ToDateTime(inventoryTime.ToString())).TotalSeconds > 0;
            }
        }

        /// <summary>
        /// 是否修改了创建时间
        /// </summary>
        /// <param name="billid"></param>
        /// <param name="addtime"></param>
        /// <returns></returns>
        public bool isChangeAddTime(int billid, string addtime)
        {
            string sql = " select addtime from goodsmain where id = " + billid.ToString();
            // Returns true when the stored and given add times differ by less than one whole
            // second either way, since the cast maps both -0.8 s and 0.8 s to 0.
            return (int)(Convert.ToDateTime(ScalarQuery(sql).ToString()) - Convert.ToDateTime(addtime)).TotalSeconds == 0;
        }
    }
}
