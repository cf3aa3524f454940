/*
 * Builds SQL Server report queries over stock bills and returns each result as a DataTable from
 * the inherited DtQuery. Every query joins goodsmain bill headers to their goodsitem lines through
 * goodsitem.parentid, to billconstruct by bill type, and in most cases to v_product by item code.
 * The product methods list lines for one item code. The supplier and department groups each come
 * in four shapes: a line list, then sums per product, per class and per supplier or department.
 * Each statistic method keeps only bills whose state equals
 * Factory.GetBillBase().GetCheckStateValue(), and builds its filters once as parameterised
 * fragments that it splices into every subquery.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// Storage declares no fields, so its public methods share nothing and can be called in any
	/// order; each call builds and runs one statement.
	/// </summary>
	public class Storage:SqlHelper
	{
		public Storage()
		{}
		#region ProductDetail
		/// <summary>
		/// Lists every line for one item code with its bill header, short bill name and numeric
		/// direction. It covers all bill types and dates, applies no state filter, and orders rows
		/// by goodsmain.systemtm.
		/// </summary>
		public DataTable GetProductDetailById(string id)
		{
			// v_product is joined but none of its columns are selected, so the join only requires
			// the code to exist there; an item code missing from v_product returns no rows.
			string sql = " select goodsmain.addtime,goodsmain.billid,billconstruct.billshortname,  goodsmain.attribute,goodsitem.price,billconstruct.numericdirection,goodsitem.num  from v_product,goodsmain,goodsitem,billconstruct where goodsmain.id = goodsitem.parentid and  goodsitem.code = v_product.code and goodsmain.billtype = billconstruct.billtype  and goodsitem.code = @id order by goodsmain.systemtm   ";
			// A null id is sent as an empty string, so the query still runs and matches only lines
			// whose code is empty.
			return DtQuery(sql, new SqlParameter[] { new SqlParameter("@id", id ?? "") });
		}
		/// <summary>
		/// Lists dated history lines for one item between two days, optionally for one supplier,
		/// with the JH and ZB bill types chosen by the two flags.
		/// </summary>
		public DataTable GetHistoryPriceById(string id,string supplycode,DateTime startTime,DateTime endTime,Boolean includeJH,Boolean includeZB)
		{
			string sql1 = "";
			string bill = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@id", id ?? ""));
			// Both flags true gives an IN list and one flag true gives an equality test. Both
			// false leaves bill empty, so no bill type restriction is applied and lines of every
			// type come back. The non-short-circuit & gives the same result as && for two bools.
			if(includeJH & includeZB)
			{
				bill = " and goodsmain.billtype in ('JH','ZB') ";
			}
			else if(includeJH)
			{
				bill = " and goodsmain.billtype = 'JH' ";
			}
			else if(includeZB)
			{
				bill = " and goodsmain.billtype = 'ZB' ";
			}

			// An empty supplycode means any supplier. A null supplycode is not equal to "", so it
			// still adds the filter, and the parameter is then sent as an empty string.
			if(supplycode != "")
			{
				// supply.code is tied to goodsmain.relationid by the join, so this keeps only
				// bills raised against that supplier.
				sql1 = " and supply.code = @supplycode ";
				parameters.Add(new SqlParameter("@supplycode", supplycode ?? ""));
			}
			// Both bounds are date-only strings compared to addtime, and the range ends before the
			// start of the next day, so a bill stamped 14:00 on endTime's day is in it. addtime
			// comes back as text in style 120, e.g. "2015-03-07". The unnamed
			// price*num column is the line amount.
			string sql = "  select convert(varchar(10),goodsmain.addtime,120) as addtime,billid,supply.supplyname,goodsmain.description,goodsitem.price,goodsitem.num,goodsitem.price*goodsitem.num, billconstruct.numericdirection,goodsmain.attribute,billconstruct.billshortname  from goodsmain,goodsitem,supply,billconstruct where goodsmain.id = goodsitem.parentid and   goodsmain.relationid = supply.code and goodsmain.billtype=billconstruct.billtype and  goodsmain.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and goodsmain.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "') and  goodsitem.code = @id " + sql1 +  bill + " order by goodsmain.addtime  ";
			// Order inside the array does not matter, because SqlParameter objects are bound to
			// the SQL text by name.
			return DtQuery(sql, parameters.ToArray());
		}
		#endregion
		#region SupplyStat
		/// <summary>
		/// Line-level supplier report: one row per bill line of types jh, th and zb in the date
		/// range, ordered by product code and then bill time, so rows for one product are
		/// consecutive.
		/// </summary>
		public DataTable GetSupplyStat0(string classId,string supplycode,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			// The check state is concatenated into the SQL text rather than bound, so it must be
			// text that SQL Server can compare with a.state in that position. It is fetched again
			// on every call.
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			// e is the supply alias in the query below, and e.code equals a.relationid through the
			// join, so this restricts the rows to one supplier's bills.
			if(supplycode != "")
			{
				sql1 = " and e.code = @supplycode ";
				parameters.Add(new SqlParameter("@supplycode", supplycode ?? ""));
			}
			// classId is a comma-separated list, and each piece gets its own parameter. For
			// example, "3,7" gives " and d.classid in (@class0,@class1) " with the values "3" and
			// "7". Pieces are not trimmed, so "3, 7" binds " 7", and "3,,7" binds an empty middle
			// value.
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					// A comma is placed before every name except the first, which is detected by
					// sql2 still being empty.
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// No sums are taken here; price, num, numericdirection and attribute come back raw.
			// Supply (e) is selected from nowhere and serves only the supplier filter, but as an
			// inner join it also drops bills whose relationid matches no supplier.
			string sql = " select d.code,d.pname,d.classname,d.unitname,c.billshortname,c.numericdirection,b.price,  b.num,a.billid,a.attribute from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e where  a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype in ('jh','th','zb')  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" order by b.code,a.addtime ";
			return DtQuery(sql, parameters.ToArray());
		}
		/// <summary>
		/// Per-product supplier totals: each v_product row gets the quantity and price*num sums of
		/// its jh bills (num1, je1), th bills (num2, je2) and zb bills (num3, je3) in the date
		/// range.
		/// </summary>
		public DataTable GetSupplyStat1(string classId,string supplycode,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			// Supplier and class filters are built exactly as in GetSupplyStat0, and they are used
			// by all three subqueries below.
			if(supplycode != "")
			{
				sql1 = " and e.code = @supplycode ";
				parameters.Add(new SqlParameter("@supplycode", supplycode ?? ""));
			}
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// The same sql1 and sql2 fragments, backed by one set of parameters, appear in all
			// three subqueries. This works only because each subquery names supply e and v_product
			// d. Left joins leave NULL sums for a type with no bills, and the final where drops
			// products with none of the three types. For example, jh lines of 2 at 5.0 and 3 at
			// 4.0 give num1 5, je1 22.0, and NULL in the other four columns.
			string sql = " select a.code,a.pname,a.unitname,a.classname,b.num as num1,b.je as je1,c.num as num2,c.je as je2,d.num as num3,d.je as je3 from v_product a   left join  (select d.code,sum(b.num) as num,sum(b.price*b.num) as je   from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'jh'   and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.code ) b  on a.code = b.code   left join  ( select d.code,sum(b.num) as num,sum(b.price*b.num) as je    from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e   where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'th'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 + sql2 + " group by d.code ) c on a.code = c.code   left join  ( select d.code,sum(b.num) as num,sum(b.price*b.num)  as je    from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'zb'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.code  ) d on a.code = d.code    where not (b.code is null and c.code is null and d.code is null) order by a.code ";
			return DtQuery(sql, parameters.ToArray());
		}
		/// <summary>
		/// Per-class supplier totals, built like GetSupplyStat1 but grouped by v_product.classid
		/// and reported against v_class, returning only classname.
		/// </summary>
		public DataTable GetSupplyStat2(string classId,string supplycode,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			if(supplycode != "")
			{
				sql1 = " and e.code = @supplycode ";
				parameters.Add(new SqlParameter("@supplycode", supplycode ?? ""));
			}
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// Subquery sums are grouped by the class id found in v_product. Since v_class is the
			// left side of every join, sums for a class id missing from v_class do not appear.
			// Rows are ordered by classid even though it is not returned.
			string sql = " select a.classname,b.num as num1,b.je as je1,c.num as num2,c.je as je2,d.num as num3,d.je as je3 from v_class a   left join  (select d.classid,sum(b.num) as num,sum(b.price*b.num) as je   from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'jh'   and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.classid ) b  on a.classid = b.classid   left join  ( select d.classid,sum(b.num) as num,sum(b.price*b.num) as je    from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e   where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'th'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 + sql2 + " group by d.classid ) c on a.classid = c.classid   left join  ( select d.classid,sum(b.num) as num,sum(b.price*b.num)  as je    from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'zb'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.classid  ) d on a.classid = d.classid    where not (b.classid is null and c.classid is null and d.classid is null) order by a.classid ";
			return DtQuery(sql, parameters.ToArray());
		}
		/// <summary>
		/// Per-supplier totals, grouped by goodsmain.relationid and reported by supply name. When
		/// supplycode is set, only that supplier's row can survive the final not-null test.
		/// </summary>
		public DataTable GetSupplyStat3(string classId,string supplycode,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			if(supplycode != "")
			{
				sql1 = " and e.code = @supplycode ";
				parameters.Add(new SqlParameter("@supplycode", supplycode ?? ""));
			}
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// The outer supply table is aliased a while each subquery reuses a for goodsmain. The
			// aliases are scoped separately, so a.code here is the supplier code that is matched
			// to relationid.
			string sql = " select a.supplyname,b.num as num1,b.je as je1,c.num as num2,c.je as je2,d.num as num3,d.je as je3 from supply a   left join  (select a.relationid,sum(b.num) as num,sum(b.price*b.num) as je   from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'jh'   and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by a.relationid ) b  on a.code = b.relationid   left join  ( select a.relationid,sum(b.num) as num,sum(b.price*b.num) as je    from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e   where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'th'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 + sql2 + " group by a.relationid ) c on a.code = c.relationid   left join  ( select a.relationid,sum(b.num) as num,sum(b.price*b.num)  as je    from goodsmain a,goodsitem b,billconstruct c,v_product d,supply e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.code = a.relationid and b.code = d.code and a.billtype = 'zb'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by a.relationid  ) d on a.code = d.relationid    where not (b.relationid is null and c.relationid is null and d.relationid is null) order by a.code ";
			return DtQuery(sql, parameters.ToArray());
		}
		#endregion
		#region DepartmentConsume
		/// <summary>
		/// Line-level department report for bill types ll, tl and zb. The derived table a replaces
		/// relationid with storageid on zb bills, so for those bills the department filter tests
		/// storageid.
		/// </summary>
		public DataTable GetDepartmentConsume0(string classId,string departmentId,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			// departmentId is split like classId. For example, "2,5" gives " and a.relationid in
			// (@department0,@department1) ". The distinct prefixes let both counters start at 0
			// without a name clash.
			if(departmentId != "")
			{
				int n = 0;
				foreach(string one in departmentId.Split(','))
				{
					string name = "@department" + n++;
					sql1 = sql1 + (sql1 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql1 = " and a.relationid in ("+sql1 + ") ";
			}
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// Unlike the three summary methods, this query does not join pb_department. Lines
			// whose mapped relationid matches no department id are therefore still listed here.
			string sql = " select d.code,d.pname,d.classname,d.unitname,c.billshortname,c.numericdirection,b.price,  b.num,a.billid,a.attribute from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d where  a.state = " + checkState + " and a.id = b.parentid and a.billtype = c.billtype and b.code = d.code and a.billtype in ('ll','tl','zb')  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" order by b.code,a.addtime ";
			return DtQuery(sql, parameters.ToArray());
		}
		/// <summary>
		/// Per-product department totals: each v_product row gets sums for ll bills (num1, je1), tl
		/// bills (num2, je2) and zb bills (num3, je3) in the date range.
		/// </summary>
		public DataTable GetDepartmentConsume1(string classId,string departmentId,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			
			// Department and class filters are built as in GetDepartmentConsume0; sql1 tests the
			// mapped relationid column of the derived table.
			if(departmentId != "")
			{
				int n = 0;
				foreach(string one in departmentId.Split(','))
				{
					string name = "@department" + n++;
					sql1 = sql1 + (sql1 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql1 = " and a.relationid in ("+sql1 + ") ";
			}
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// Each subquery inner-joins pb_department on the mapped relationid, so only bills tied
			// to a department id are counted, and zb bills count by their storageid. The fragments
			// rely on every subquery naming the derived table a and v_product d. Products with no
			// ll, tl or zb lines are dropped.
			string sql = " select a.code,a.pname,a.unitname,a.classname,b.num as num1,b.je as je1,c.num as num2,c.je as je2,d.num as num3,d.je as je3 from v_product a   left join  (select d.code,sum(b.num) as num,sum(b.price*b.num) as je   from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and a.relationid = e.pb_id and b.code = d.code and a.billtype = 'll'   and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.code ) b  on a.code = b.code   left join  ( select d.code,sum(b.num) as num,sum(b.price*b.num) as je   from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e   where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and a.relationid = e.pb_id and b.code = d.code and a.billtype = 'tl'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 + sql2 + " group by d.code ) c on a.code = c.code   left join  ( select d.code,sum(b.num) as num,sum(b.price*b.num)  as je    from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and a.relationid = e.pb_id and b.code = d.code and a.billtype = 'zb'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.code  ) d on a.code = d.code    where not (b.code is null and c.code is null and d.code is null) order by a.code ";
			return DtQuery(sql, parameters.ToArray());
		}
		/// <summary>
		/// Per-class department totals: the same three sums grouped by v_product.classid and
		/// reported against v_class by classname.
		/// </summary>
		public DataTable GetDepartmentConsume2(string classId,string departmentId,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			if(departmentId != "")
			{
				int n = 0;
				foreach(string one in departmentId.Split(','))
				{
					string name = "@department" + n++;
					sql1 = sql1 + (sql1 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql1 = " and a.relationid in ("+sql1 + ") ";
			}
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// As in GetSupplyStat2, sums for a class id not present in v_class are lost by the
			// left join, and rows are ordered by the unreturned classid.
			string sql = " select a.classname,b.num as num1,b.je as je1,c.num as num2,c.je as je2,d.num as num3,d.je as je3 from v_class a   left join  (select d.classid,sum(b.num) as num,sum(b.price*b.num) as je   from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.pb_id = a.relationid and b.code = d.code and a.billtype = 'll'   and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.classid ) b on a.classid = b.classid   left join  ( select d.classid,sum(b.num) as num,sum(b.price*b.num) as je    from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e   where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.pb_id = a.relationid and b.code = d.code and a.billtype = 'tl'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 + sql2 + " group by d.classid ) c on a.classid = c.classid   left join  ( select d.classid,sum(b.num) as num,sum(b.price*b.num)  as je    from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.pb_id = a.relationid and b.code = d.code and a.billtype = 'zb'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by d.classid  ) d on a.classid = d.classid    where not (b.classid is null and c.classid is null and d.classid is null) order by a.classid ";
			return DtQuery(sql, parameters.ToArray());
		}
		/// <summary>
		/// Per-department totals reported by pb_name and ordered by pb_id. Sums are grouped by the
		/// mapped relationid, so a zb bill is credited to the department matching its storageid.
		/// </summary>
		public DataTable GetDepartmentConsume3(string classId,string departmentId,DateTime startTime,DateTime endTime)
		{
			string sql1 = "";
			string sql2 = "";
			List<SqlParameter> parameters = new List<SqlParameter>();
			string checkState = Factory.GetBillBase().GetCheckStateValue();
			if(departmentId != "")
			{
				int n = 0;
				foreach(string one in departmentId.Split(','))
				{
					string name = "@department" + n++;
					sql1 = sql1 + (sql1 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql1 = " and a.relationid in ("+sql1 + ") ";
			}
			if(classId != "")
			{
				int n = 0;
				foreach(string one in classId.Split(','))
				{
					string name = "@class" + n++;
					sql2 = sql2 + (sql2 == ""? "" : ",") + name;
					parameters.Add(new SqlParameter(name, one));
				}
				sql2 = " and d.classid in ("+sql2 + ") ";
			}
			// Only departments with at least one ll, tl or zb bill in range survive the final
			// where. When departmentId is set, the filter inside each subquery leaves sums only
			// for the listed departments.
			string sql = " select a.pb_name,b.num as num1,b.je as je1,c.num as num2,c.je as je2,d.num as num3,d.je as je3 from pb_department a   left join  (select a.relationid,sum(b.num) as num,sum(b.price*b.num) as je   from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.pb_id = a.relationid and b.code = d.code and a.billtype = 'll'   and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by a.relationid ) b  on a.pb_id = b.relationid   left join  ( select a.relationid,sum(b.num) as num,sum(b.price*b.num) as je    from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e   where  a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.pb_id = a.relationid and b.code = d.code and a.billtype = 'tl'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 + sql2 + " group by a.relationid ) c on a.pb_id = c.relationid   left join  ( select a.relationid,sum(b.num) as num,sum(b.price*b.num)  as je    from ( select id,billid,billtype,addtime,state,attribute,case when billtype = 'zb' then storageid else relationid end as relationid  from goodsmain ) a,goodsitem b,billconstruct c,v_product d,pb_department e  where a.state = " + checkState + " and a.id =  b.parentid and a.billtype = c.billtype and e.pb_id = a.relationid and b.code = d.code and a.billtype = 'zb'  and a.addtime >= '" + startTime.ToString("yyyy-MM-dd") + "' and a.addtime < dateadd(day,1,'" + endTime.ToString("yyyy-MM-dd") + "')  " + sql1 +sql2 +" group by a.relationid  ) d on a.pb_id = d.relationid    where not (b.relationid is null and c.relationid is null and d.relationid is null) order by a.pb_id ";
			return DtQuery(sql, parameters.ToArray());
		}
		#endregion

	}
}
