/*
 * Builds sales report tables for a date range: payments by pay type, income by dish department and
 * income and gain by alcohol class, each also split per day, plus the category lists the reports
 * are laid out by. Each report left-joins the category list to an aggregated subquery, so a
 * category with no sales still appears, with null amounts. The range is intime >= begin and < end
 * plus one day, so the end date counts as a whole day. The dates go in as string parameters for
 * SQL Server to convert.
 */
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// Sale 的统计
	/// </summary>
	public class Sale:SqlHelper
	{
		public Sale()
		{}

		#region 收款统计
		public DataTable GetPay(string begin,string end)
		{
			// cash sums face amounts and cashtotal converts with exchangerate: 100 at rate 6.8
			// adds 100 to cash and 680 to cashtotal. Only pay types with state '1' are listed,
			// matching GetPayStyle.
			string sql=
				" select a.optioncode,a.optionname,b.cash,b.cashtotal from "+
				" systemoption a left join "+
				" ( "+
				" select b.paytype,sum(cash) as cash,sum(cash*exchangerate) as cashtotal from sale a,pay b where a.id = b.saleid and a.intime >= @begin "+
				" and a.intime < dateadd(day,1,@end) group by b.paytype "+
				" ) b on a.optioncode = b.paytype "+
				" where a.state = '1' "+
				" and a.optionid = "+((int)Eoption.PAYSTYLE).ToString()+" order by a.orderid ";
			// Passing the same date as begin and end covers that one full day, because of the
			// dateadd on @end.
			return DtQuery(sql,new SqlParameter("@begin",begin ?? ""),new SqlParameter("@end",end ?? ""));
		}


		/// <summary>
		/// 按天汇总，收款方式统计
		/// </summary>
		public DataTable GetPayGroupByDay(string begin,string end)
		{
			// Style 120 cut to 10 characters gives rq as yyyy-mm-dd. A pay type with no sales in
			// the range gets one row with null rq, and that row sorts first under order by b.rq.
			string sql = 
				" select a.optioncode,a.optionname,b.cash,b.cashtotal,b.rq from "+
				" systemoption a left join "+
				"   ( "+
				"   select convert(varchar(10),intime,120) as rq,b.paytype,sum(cash) as cash,sum(cash*exchangerate) as cashtotal from sale a,pay b where "+
				"   a.id = b.saleid and a.intime >= @begin "+
				"   and a.intime < dateadd(day,1,@end) group by convert(varchar(10),intime,120),b.paytype "+
				"   ) b on a.optioncode = b.paytype "+
				"   where a.state = '1' "+
				" and a.optionid = "+((int)Eoption.PAYSTYLE).ToString()+" order by b.rq,a.orderid ";
			return DtQuery(sql,new SqlParameter("@begin",begin ?? ""),new SqlParameter("@end",end ?? ""));
		}

		/// <summary>
		/// 收入（菜类）统计
		/// </summary>
		public DataTable GetIncome(string begin,string end)
		{
			// Each item counts zero if largess is '1', else rebate as a percent times realprice
			// times number: rebate 90, price 20, number 2 gives 0.9*20*2 = 36. Unlike GetPay,
			// departments are not filtered by state here.
			string sql=
				" select a.optioncode,a.optionname,b.total from "+
				" systemoption a left join "+
				" ( "+
				" select c.productdepartment,sum(case when largess = '1' then 0 else  convert(money,a.rebate)*0.01   end*b.realprice*b.number) as total from "+
				" sale a,saleitem b,v_menu c "+
				" where a.id = b.id and b.menuid = c.id "+
				" and a.intime >= @begin "+
				" and a.intime < dateadd(day,1,@end) group by c.productdepartment "+
				" ) b on a.optioncode = b.productdepartment "+
				" where a.optionid = "+((int)Eoption.PRODUCTDEPARTMENT).ToString()+" order by a.orderid ";
			return DtQuery(sql,new SqlParameter("@begin",begin ?? ""),new SqlParameter("@end",end ?? ""));
		}

		/// <summary>
		/// 按天汇总,收入（菜类）统计
		/// </summary>
		public DataTable GetIncomeGroupByDay(string begin,string end)
		{
			// Same per-item formula as GetIncome, grouped by yyyy-mm-dd as well as department.
			string sql = 
				" select a.optioncode,a.optionname,b.total,b.rq from "+
				" systemoption a left join "+
				" ( "+
				" select convert(varchar(10),a.intime,120) as rq,c.productdepartment,sum(case when largess = '1' then 0 else  convert(money,a.rebate)*0.01   end*b.realprice*b.number) as total "+
				" from "+
				" sale a,saleitem b,v_menu c "+
				" where a.id = b.id and b.menuid = c.id "+
				" and a.intime >= @begin "+
				" and a.intime < dateadd(day,1,@end) group by convert(varchar(10),a.intime,120),c.productdepartment "+
				" ) b on a.optioncode = b.productdepartment "+
				" where a.optionid = "+((int)Eoption.PRODUCTDEPARTMENT).ToString()+" order by b.rq,a.orderid ";
			return DtQuery(sql,new SqlParameter("@begin",begin ?? ""),new SqlParameter("@end",end ?? ""));
		}

		/// <summary>
		/// 收入（酒类）统计
		/// </summary>
		public DataTable GetIncomeAlcohol(string begin,string end)
		{
			// Alcohol classes are the active classes whose classmode is named by the setting row
			// with identifier 'alcoholclassmode'. The string stops inside the outer subquery and
			// is completed by the next statement.
			string sql =
				" select a.id,a.classname,b.total,b.gain from "+
				" ( "+
				" select a.id,a.classname,a.orderid from class a where a.classmodeid in  "+
				" ( select a.id from classmode a,setting b where a.id = b.setting and b.identifier = 'alcoholclassmode') "+
				" and state = '1' ";
			// Sums realprice*number and gain*number from saleproduct lines whose sale falls in the
			// range. Neither rebate nor largess is applied here, unlike the department income.
			sql+=
				" )  a left join "+
				" ( "+
				"  select c.classid,sum(b.realprice*b.number) as total,sum(b.gain*b.number) as gain from saleproduct a,saleproductitem b,v_menu c,sale d "+
				"  where a.id = b.id and b.code = c.id "+
				"  and a.saleid = d.id and d.intime >= @begin "+
				"  and d.intime < dateadd(day,1,@end) group by c.classid "+
				" ) b on a.id = b.classid order by a.orderid ";
			return DtQuery(sql,new SqlParameter("@begin",begin ?? ""),new SqlParameter("@end",end ?? ""));
		}


		/// <summary>
		/// 按天汇总,收入（酒类）统计
		/// </summary>
		public DataTable GetIncomeAlcoholGroupByDay(string begin,string end)
		{
			string sql =
				" select a.id,a.classname,b.total,b.gain,b.rq from "+
				" ( "+
				" select a.id,a.classname,a.orderid from class a where a.classmodeid in  "+
				" ( select a.id from classmode a,setting b where a.id = b.setting and b.identifier = 'alcoholclassmode') "+
				" and state = '1' ";
			// Same as GetIncomeAlcohol with a per-day rq added to the grouping. Classes with no
			// sales keep a null rq.
			sql+=
				" )  a left join "+
                " ( "+
                "  select c.classid,sum(b.realprice*b.number) as total,sum(b.gain*b.number) as gain,convert(varchar(10),d.intime,120) as rq from saleproduct a,saleproductitem b,v_menu c,sale d "+
                "  where a.id = b.id and b.code = c.id "+
				"  and a.saleid = d.id and d.intime >= @begin "+
                "  and d.intime < dateadd(day,1,@end) group by convert(varchar(10),d.intime,120),c.classid "+
				" ) b on a.id = b.classid order by b.rq,a.orderid ";
			return DtQuery(sql,new SqlParameter("@begin",begin ?? ""),new SqlParameter("@end",end ?? ""));
		}

		#endregion

		#region 获得收款方式

		public DataTable GetPayStyle()
		{
			string sql = " select optioncode,optionname from systemoption where optionid = "+((int)Eoption.PAYSTYLE).ToString()+" and state = '1' order by orderid ";
			return DtQuery(sql);
		}
		
		/// <summary>
		/// 获得菜类
		/// </summary>
		public DataTable GetProductDepartment()
		{
			// Only active departments are listed, while GetIncome lists every department in the
			// group.
			string sql = " select optioncode,optionname from systemoption where optionid = "+((int)Eoption.PRODUCTDEPARTMENT).ToString()+" and state = '1' order by orderid ";
			return DtQuery(sql);
		}
		#endregion

		#region 获得酒类
		//获得酒类
		public DataTable GetAlcoholClass()
		{
			// Same class filter as GetIncomeAlcohol, but with no order by.
			string sql = 
				" select a.id,a.classname from class a where a.classmodeid in  "+
                   " ( select a.id from classmode a,setting b where a.id = b.setting and b.identifier = 'alcoholclassmode') "+
                   " and state = '1' " ;
                   return DtQuery(sql);
		}
		#endregion
	}
}
