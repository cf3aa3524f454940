/*
 * Handles stock-count bills, whose headers are in inventorybillmain and whose items are in
 * inventorybillitem; the constructor passes those table names and the "PB" code to BillBase. The
 * two stepping methods find the neighbouring bill id with max or min over rows whose state is not
 * 0, and return an empty string when there is none. Copying runs one SQL batch that clones the
 * header and its items inside a transaction and returns the new id, or "-1".
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 盘点单据
	/// </summary>
	public class BillPb : BillBase
	{
		public BillPb():base("inventorybillmain","inventorybillitem","PB"){}
		#region 取上行（或下一行）数据
		/// <summary>
		/// 查找索引排序前一个单据的id，如果当前id为-1，则返回当前最后一个id
		/// </summary>
		public override string GetPreIdById(int id,string billtype)
		{
			string strSql = "";
			// id -1 means there is no current bill, so the highest live id is taken; otherwise the
			// highest id below it is taken. For example, with ids 3, 5 and 8, id 8 gives "5". The
			// billtype argument is not used in the query.
			if(id == -1)
			{
				strSql = " select max(id) from inventorybillmain where state <> 0 ";
			}
			else
			{
				strSql = " select max(id) from inventorybillmain where state <> 0 and id <  "+id.ToString();
			}
			DataTable dt = DtQuery(strSql);
		
			// max over no rows still yields one row holding NULL, so the DBNull check is what
			// turns "no earlier bill" into "".
			if(dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
			{
				return dt.Rows[0][0].ToString();
			}
			return "";
		}

		/// <summary>
		/// 查找索引排序下一个单据的id，如果当前id为-1，则返回当前第一个id
		/// </summary>
		public override string GetNextIdById(int id,string billtype)
		{
			string strSql = "";
			// Mirrors GetPreIdById: -1 gives the lowest live id, and any other id gives the
			// smallest live id above it.
			if(id == -1)
			{
				strSql = " select min(id) from inventorybillmain where state <> 0 ";
			}
			else
			{
				strSql = " select min(id) from inventorybillmain where state <> 0 and id > "+id.ToString();
			}
			DataTable dt = DtQuery(strSql);
		
			if(dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
			{
				return dt.Rows[0][0].ToString();
			}
			return "";
		}
		#endregion

		#region 复制
		public override string CopyBillById(int id,string userid,string type)
		{
			string strSql = @"SET NOCOUNT ON;";
			strSql += " Begin transaction ";
			strSql += " insert into inventorybillmain(inventoryId,billId,addtime,state,userid,originalityID,description, systemTm,attribute)  "+
					  @"  select inventoryId,synodex.GenInventoryBillId(),getdate(),'1',@userid,originalityID,description, getdate(),@type from inventorybillmain where id = "+id.ToString()+@" "+TranError;
			// @@IDENTITY holds the id of the header just inserted, so the item copies can point
			// their parentid at it.
			strSql += " declare @newid int set @newid = @@IDENTITY ";

			// Type "0" keeps item quantities as they are; any other type negates them, so num 5 is
			// copied as -5.
			strSql += @" insert into inventorybillitem(parentid,code,price,num,orderid,state)  "+
					  @" select @newid,code,price,num*"+(type == "0"?"1":"-1")+@",orderid,state from inventorybillitem where parentid = "+id.ToString()+" "+TranError;

			// 日志
			strSql += @" insert into operatelog(userid,tm,operate,logcontent) select @userid,getdate(),'复制PB','"+id.ToString()+@":' + convert(varchar(8),@newid) "+TranError;

			// On success the batch commits and selects @newid. The err label rolls back and
			// selects -1, so the caller receives "-1" on failure.
			strSql += @" commit transaction "+@" SELECT @newid "+@" return "+@"err: rollback transaction "+@"SELECT -1 "+@" return ";

			return ScalarQuery(strSql,new SqlParameter("@userid",userid ?? ""),new SqlParameter("@type",type ?? "")).ToString();
		}
		#endregion
	}
}
