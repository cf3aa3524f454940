using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 收付详情
	/// </summary>
	public class Business:SqlHelper
	{
		public Business()
		{}

		#region 获得收付详情
		/// <summary>
		/// Lines read "name:cash", or "name:cash*rate" when the rate is not 1. Cash is rounded to
		/// whole numbers, and a total line comes last. For example, 100 at rate 6.8 prints "100*6.8"
		/// and adds 680. A bill with no payments gives only "合计:0".
		/// </summary>
		public System.Collections.ArrayList GetPayDetail(string saleid)
		{
			string sql = " select b.optionname,a.cash,a.exchangerate from pay a,systemoption b where a.paytype = b.optioncode "+
				" and b.optionid = "+((int)Eoption.PAYSTYLE).ToString()+" and saleid = @saleid order by indexid ";

			System.Collections.ArrayList plist = new System.Collections.ArrayList();
			double total = 0;
			DataTable dt = DtQuery(sql,new SqlParameter("@saleid",saleid ?? ""));
			foreach(DataRow dr in dt.Rows)
			{
				double cash = double.Parse(dr["cash"].ToString());
				double rate = double.Parse(dr["exchangerate"].ToString());
				
				if(rate != 1)
				{
					plist.Add((dr["optionname"].ToString()+":"+cash.ToString("0")+"*"+rate.ToString()));
				}
				else
				{
					plist.Add((dr["optionname"].ToString()+":"+cash.ToString("0")));
				}

				total = total+cash*rate;
			}
			plist.Add("合计:"+total.ToString("0"));
			return plist;
		}
		

		#endregion
		
	}
}
