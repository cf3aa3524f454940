/*
 * Records service calls from tables and marks them handled. AddNew stores a call with the current
 * time and state '0' and returns its new id. Process sets state '1', either for one id or for
 * today's calls of one content at one table. The read methods join table names and format the time
 * as hh:mm:ss.
 */
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 服务信息
	/// </summary>
	public class ServiceInfo:SqlHelper
	{
		public ServiceInfo()
		{}

		#region 公共方法
		#region 新增加新的记录

		/// <param name="content">内容呼叫服务、呼叫经理、呼叫结账、输入支付款、已上菜品、请上酒水、请上点心、上酒配料</param>
		public long AddNew(string tableid,string content)
		{
			// The insert and SELECT @@IDENTITY run in one batch, so the scalar returned is the new
			// row's id, parsed to long.
			string sql = 
				" insert into serviceinfo(tm,tableid,content,state) "+
				" values(getdate(),@tableid,@content,'0') SELECT @@IDENTITY AS SEQUENCE ";
			return long.Parse(ScalarQuery(sql,new SqlParameter("@tableid",tableid ?? ""),new SqlParameter("@content",content ?? "")).ToString());

		}
		#endregion

		#region 处理服务信息
		public bool Process(int id)
		{
			try
			{
				string sql = " update serviceinfo set state = '1' where id = "+id.ToString();
				ExecNonQuery(sql);
				return true;
			}
			catch
			{
				// Any exception from the update gives false, and an id matching no row still gives
				// true.
				return false;
			}
			
		}
		#endregion

		#region 处理服务信息
		public bool Process(string tableid,string type)
		{
			try
			{
				// DATEDIFF(d, ...) = 0 limits this to calls from the server's current calendar
				// day. Every matching call is marked, and none matching still returns true.
				string sql = " update serviceinfo set state = '1' where DATEDIFF (d, tm,getdate()) = 0 and content = @type and tableid = @tableid ";
				ExecNonQuery(sql,new SqlParameter("@type",type ?? ""),new SqlParameter("@tableid",tableid ?? ""));
				return true;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region 获得服务信息
		public DataTable GetCurrentDayInfo()
		{
			// Only today's unhandled calls are listed, newest first by id.
			string sql = 
				" select a.id,convert(varchar(8),tm,108) as tm,b.optioncode,b.optionname,a.content,a.state from serviceinfo a,"+
				" systemoption b where  a.tableid = b.optioncode and b.optionid = "+((int)Eoption.TABLE).ToString()+
				" and DATEDIFF (d, a.tm,getdate()) = 0 and a.state = '0' order by a.id desc ";
			return DtQuery(sql);

		}
		#endregion

		#region 根据ID获得服务信息
		public DataTable GetInfoById(long id)
		{
			string sql = 
				" select a.id,convert(varchar(8),tm,108) as tm,b.optioncode,b.optionname,a.content,a.state from serviceinfo a,"+
				" systemoption b where  a.tableid = b.optioncode and b.optionid = "+((int)Eoption.TABLE).ToString()+
				" and a.id = "+id.ToString()+" order by a.id desc ";
			return DtQuery(sql);

		}
		#endregion
		
		#endregion

	}
}
