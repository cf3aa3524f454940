/*
 * Writes front-desk operation records to operatelog, one inserted row per public call. Each public
 * method fixes a Chinese operation label and passes its identifiers, in a set order, to Add. Add
 * joins those identifiers with ':' into logcontent, stamps the row with the database's getdate(),
 * and writes it through the inherited ExecNonQuery.
 */
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 前台操作日志：每个方法写一行 operatelog(userid, tm, operate, logcontent)
	/// </summary>
	public class Frontlog : SqlHelper
	{
		/// <summary>
		/// Example: AddLargessMenu("u01", "12", "3") stores operate "赠送" and logcontent "12:3".
		/// Only the position of each value says which field it was, so readers must split by ':'
		/// and index. A null id becomes an empty field, so "12::3" keeps the field count.
		/// </summary>
		private void Add(string userid, string operate, params string[] ids)
		{
			string sql = " insert into operatelog(userid,tm,operate,logcontent) values(@userid,getdate(),@operate,@logcontent) ";
			ExecNonQuery(sql, new SqlParameter[] {
				new SqlParameter("@userid", userid ?? ""),
				new SqlParameter("@operate", operate),
				new SqlParameter("@logcontent", string.Join(":", ids)) });
		}

		public void AddCancel(string userid, string tableinfoId, string indexId, string menuid, string number, string cause)
		{
			Add(userid, "退菜", tableinfoId, indexId, menuid, number, cause);
		}

		public void AddCombination(string userid, string fromTableid, string toTableid, string fromTableinfoId)
		{
			Add(userid, "并台", fromTableid, toTableid, fromTableinfoId);
		}

		public void AddTransfer(string userid, string fromTableid, string toTableid, string tableinfoId)
		{
			Add(userid, "转台", fromTableid, toTableid, tableinfoId);
		}

		public void AddLargessMenu(string userid, string tableinfoId, string indexid)
		{
			Add(userid, "赠送", tableinfoId, indexid);
		}

		public void AddChangePriceByUse(string userid, string tableid, string indexid, string oldPrice, string newPrice)
		{
			Add(userid, "改价", tableid, indexid, oldPrice, newPrice);
		}

		public void AddChangePriceBySubscribe(string userid, string subscribeId, string indexid, string oldPrice, string newPrice)
		{
			Add(userid, "预约改价", subscribeId, indexid, oldPrice, newPrice);
		}

		public void AddTransferMenu(string userid, string fromTableinfoId, string toTableinfoId, string toIndexid, string fromTableid, string toTableid)
		{
			// The argument order here puts the tableinfo ids and index first and the table ids
			// last, unlike AddTransfer, which puts the table ids first.
			Add(userid, "转菜", fromTableinfoId, toTableinfoId, toIndexid, fromTableid, toTableid);
		}
	}
}
