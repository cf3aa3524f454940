/*
 * Manages table reservations. Each row in subscribe is linked through saleid to a tableinfo record
 * created by the table component. Adding, updating, arrival, deleting and cancelling each change
 * both sides, mostly inside one transactional SQL batch. A reservation gets state '1' on creation,
 * '2' on arrival, '3' after delete and '0' after cancel. Its tableinfo record starts in state '2'
 * and is set to '1' on arrival. Write methods catch exceptions and return false instead of
 * throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 预订管理类
	/// </summary>
	public class Subscribe : SqlHelper
	{
		#region 预定操作
		/// <summary>
		/// 新增预定
		/// </summary>
		public bool AddSubscibe(string name,string phone,string period,string tm,string tableid,string deposit,string memberid,string memo,string number,string subscribetype,string userid)
		{
			try
			{
				string saleid = "";
				// The table record is created first, with state "2" and the date in yyyyMMdd form,
				// and its id comes back as saleid for the reservation row. A tm that is not a
				// date, or a number that is not an integer, throws here and yields false.
				if(Factory.GetTable().AddTableInfoByState(tableid,int.Parse(number),userid,memberid,
					memo,"2",userid,name,out saleid,period,Convert.ToDateTime(tm).ToString("yyyyMMdd")))
				{
					string strSql = @"  insert into subscribe(name,phone,period,tm,tableid,deposit,memo,number,userid,receivetm,state,saleid,subscribetype) values "+
						@"  (@name,@phone,@period,@tm,@tableid,@deposit,@memo,@number,@userid,getdate(),'1',@saleid,@subscribetype) "+TranError;

					// The single insert is still wrapped in TranBegin/TranEnd, so the TranError
					// check after it applies.
					strSql = TranBegin + strSql + TranEnd;

					try
					{
						ExecNonQuery(strSql,
							new SqlParameter("@name",name ?? ""),
							new SqlParameter("@phone",phone ?? ""),
							new SqlParameter("@period",period ?? ""),
							new SqlParameter("@tm",tm ?? ""),
							new SqlParameter("@tableid",tableid ?? ""),
							new SqlParameter("@deposit",deposit ?? ""),
							new SqlParameter("@memo",memo ?? ""),
							new SqlParameter("@number",number ?? ""),
							new SqlParameter("@userid",userid ?? ""),
							new SqlParameter("@saleid",saleid ?? ""),
							new SqlParameter("@subscribetype",subscribetype ?? ""));
						return true;
					}
					catch
					{
						// If inserting the reservation fails, the table record just created is
						// deleted, so no table stays held without a reservation.
						Factory.GetTable().DeleteTableinfo(saleid);
						return false;
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// 直接修改预定
		/// </summary>
		public bool UpdateSubscibe(long id,string name,string phone,string period,string tm,string tableid,string deposit,string memo,string number,string subscribetype)
		{
			try
			{
				string strSql = @" update subscribe set name = @name, phone = @phone, period = @period, "+
								@" tm = @tm, tableid = @tableid, deposit = @deposit, memo = @memo"+
								@",  number = @number,  subscribetype = @subscribetype  where id = "+id.ToString()+@" "+TranError;

				// Keeps the linked table record, found through saleid, in step with the booking,
				// its datetm taken from the new tm. phone and deposit are not copied there.
				strSql += @" update a set a.clientname = @name,a.number = @number,a.memo = @memo,a.tableid = @tableid,period = @period,a.datetm = convert(varchar(8),b.tm,112) "+
						  @" from tableinfo a,subscribe b where b.saleid = a.id  and b.id = "+id.ToString()+@" "+TranError;

				strSql = TranBegin + strSql + TranEnd;
				// The @phone and @deposit parameters feed only the subscribe update; both updates
				// commit or fail together.
				ExecNonQuery(strSql,
					new SqlParameter("@name",name ?? ""),
					new SqlParameter("@phone",phone ?? ""),
					new SqlParameter("@period",period ?? ""),
					new SqlParameter("@tm",tm ?? ""),
					new SqlParameter("@tableid",tableid ?? ""),
					new SqlParameter("@deposit",deposit ?? ""),
					new SqlParameter("@memo",memo ?? ""),
					new SqlParameter("@number",number ?? ""),
					new SqlParameter("@subscribetype",subscribetype ?? ""));
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 得到预订开台餐位信息
		/// </summary>
		public DataTable GetSubscribeDeskInfoById(string id)
		{
			// Joins the reservation's tableid to the TABLE system options and returns the option
			// row that describes that table.
			string strSql = " select a.* from systemoption a,subscribe b where a.optioncode = b.tableid and a.optionid = "+((int)Eoption.TABLE).ToString()+" and b.id = @id";
			return DtQuery(strSql,new SqlParameter("@id",id ?? ""));
		}

		public bool Arrival(long id)
		{
			return false;
		}

		public bool UpdateSubscibeState(long id,string state)
		{
			try
			{
				// The state is written exactly as given, with null stored as "".
				string strSql = "  update subscribe set state = @state  where id = "+id.ToString()+" ";
				ExecNonQuery(strSql,new SqlParameter("@state",state ?? ""));
				return true;
			}
			catch
			{
				return false;
			}
		}

		public string GetTableById(long id)
		{
			string strSql = @" select tableid from subscribe where id = "+id.ToString();
			return ScalarQuery(strSql).ToString();
		}

		public bool DeleteSubscibe(long id)
		{
			try
			{
				// The linked record's tableitem rows are deleted before the tableinfo record
				// itself. The reservation row is kept but marked '3', with opentime set to now.
				string strSql = @" delete c from tableinfo a,subscribe b,tableitem c  where a.id = b.saleid and a.id = c.id and b.id = "+id.ToString()+" "+TranError;
				strSql += @" delete a from tableinfo a,subscribe b  where a.id = b.saleid and b.id = "+id.ToString()+" "+TranError;
				strSql += @" update subscribe set opentime = getdate(),state = '3'  where id = "+id.ToString()+" "+TranError;
				strSql = TranBegin + strSql + TranEnd;
				ExecNonQuery(strSql);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 取消预订
		/// </summary>
		public bool CancelSubscibe(long id)
		{
			// The linked table record goes as in DeleteSubscibe, so the table is no longer held.
			return Factory.GetTable().DeleteTableinfo(GetTableinfoIdBySubscribeId(id.ToString())) && UpdateSubscibeState(id,"0");
		}

		public bool ArrivalSubscribe(long id)
		{
			try
			{
				// On arrival the table record moves to state '1' and is re-dated to the current
				// business date and period, whatever was booked. The reservation then gets state
				// '2' and an opentime.
				string strSql = @" update a set a.intime = getdate(),a.state='1',datetm=@datetm,period=@period "+
					@" from tableinfo a,subscribe b  where a.id = b.saleid and b.id = "+id.ToString()+" "+TranError;
				strSql += @" update subscribe set opentime = getdate(),state = '2'  where id = "+id.ToString()+" "+TranError;
				strSql = TranBegin + strSql + TranEnd;
				ExecNonQuery(strSql,
					new SqlParameter("@datetm",""+Factory.GetTable().GetCurrentDatetm()),
					new SqlParameter("@period",Factory.GetTable().GetCurrentPeriod() ?? ""));
				return true;
			}
			catch
			{
				return false;
			}
		}

		public DataTable GetSubscibeById(long id)
		{
			// The joins are inner joins to the period option, the table option and the staff row.
			// A reservation with no match in any of them returns no rows.
			string strSql = @"  select a.*,b.optionname as periodname,c.optionname as tablename,d.pb_name as username from subscribe a,systemoption b,systemoption c,pb_staff d where "+
				@" a.period = b.optioncode and b.optionid = "+((int)Eoption.PERIOD).ToString()+@" and a.tableid = c.optioncode and c.optionid = "+((int)Eoption.TABLE).ToString()+@"  "+
				@" and a.userid = d.pb_login_id and a.id = "+id.ToString()+@"  ";
			return DtQuery(strSql);
		}

		/// <summary>
		/// 当前营业日期内某桌台的预定
		/// </summary>
		public int GetSubscribeIdByTableId(string tableid)
		{
			// Matches today's calendar date, formatted yyyyMMdd, against tm, together with the
			// current period. Returns the first matching id, or -1 when none matches.
			string strSql = @" select id from subscribe where tableid = @tableid and convert(varchar(8),tm,112) = '"+System.DateTime.Now.ToString("yyyyMMdd")+@"' and period = @period ";
			DataTable dt = DtQuery(strSql,
				new SqlParameter("@tableid",tableid ?? ""),
				new SqlParameter("@period",Factory.GetTable().GetCurrentPeriod() ?? ""));
			if(dt != null && dt.Rows.Count > 0)
			{
				return int.Parse(dt.Rows[0][0].ToString());
			}
			return -1;
		}

		/// <summary>
		/// 得到预订的状态
		/// </summary>
		public string GetSubscribeStateById(long id)
		{
			// Reuses GetSubscibeById, so a reservation hidden by its joins reads as an empty
			// state.
			DataTable dt = GetSubscibeById(id);
			string strState = "";
			if(dt != null && dt.Rows.Count > 0)
			{
				strState = dt.Rows[0]["state"].ToString();
			}
			return strState;
		}

		/// <summary>
		/// 据预订单取得预订信息
		/// </summary>
		public DataTable GetSubscibeBySaleId(string saleid)
		{
			string strSql = @"  select a.*,b.optionname as periodname,c.optionname as tablename,d.pb_name as username from subscribe a,systemoption b,systemoption c,pb_staff d where "+
				@" a.period = b.optioncode and b.optionid = "+((int)Eoption.PERIOD).ToString()+@" and a.tableid = c.optioncode and c.optionid = "+((int)Eoption.TABLE).ToString()+@"  "+
				@" and a.userid = d.pb_login_id and a.saleid = @saleid  ";
			return DtQuery(strSql,new SqlParameter("@saleid",saleid ?? ""));
		}

		/// <summary>
		/// 取得预订列表
		/// </summary>
		public DataTable GetSubscibe(string begin,string end,string state)
		{
			string strState = "";
			// An empty state lists every state. A null state adds the filter and compares with "",
			// because @state is sent as state ?? "".
			if(state != "")
			{
				strState =  " and a.state = @state ";
			}

			// The tm range is half-open: begin is included and end is excluded.
			string strSql = @" select a.*,b.optionname as periodname,c.optionname as tablename,d.pb_name as username,e.optionname as subscribename from subscribe a,systemoption b,systemoption c,pb_staff d,systemoption e where "+
				@" a.period = b.optioncode and b.optionid = "+((int)Eoption.PERIOD).ToString()+@" and a.tableid = c.optioncode and c.optionid = "+((int)Eoption.TABLE).ToString()+@"  "+
				@" and a.subscribetype = e.optioncode and e.optionid = "+((int)Eoption.SUBSCRIBETYPE).ToString()+@" and a.userid = d.pb_login_id and tm >= @begin and tm < @end "+strState+@" order by id ";

			return DtQuery(strSql,
				new SqlParameter("@begin",begin ?? ""),
				new SqlParameter("@end",end ?? ""),
				new SqlParameter("@state",state ?? ""));
		}

		/// <summary>
		/// 当前营业期预定餐位列表
		/// </summary>
		public DataTable GetCurrentSubscribeTable()
		{
			// Uses the current period with today's date, the same pairing as
			// GetSubscribeIdByTableId.
			string period = Factory.GetTable().GetCurrentPeriod();

			string strSql = @" select * from subscribe where period = @period and convert(varchar(8),tm,112) = '"+System.DateTime.Now.ToString("yyyyMMdd")+@"' ";
			
			return DtQuery(strSql,new SqlParameter("@period",period ?? ""));
		}
		#endregion

		#region 防误差
		/// <summary>
		/// 检查桌台是否已经被预订
		/// </summary>
		public bool CheckSubscribeExists(string tableid,string datetm,string period,long subscribeId)
		{
			string strSql = "";
			// For a new booking (-1), only table records in state '2' for that table, date and
			// period count. When editing, every record except this reservation's own counts,
			// whatever its state. Any nonzero count means the table is taken.
			if(subscribeId == -1)
			{
				strSql = @" select count(*) from tableinfo where state = '2' and datetm = @datetm"+
					@" and period = @period and tableid = @tableid ";
			}
			else
			{
				strSql = " select count(*) from tableinfo where id <> ( select saleid from subscribe where id = "+subscribeId.ToString()+" ) and datetm = @datetm"+
					" and period = @period and tableid = @tableid ";
			}
			if(ScalarQuery(strSql,
				new SqlParameter("@tableid",tableid ?? ""),
				new SqlParameter("@datetm",datetm ?? ""),
				new SqlParameter("@period",period ?? "")).ToString() != "0")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 通过预订id得到tableinfoid
		/// </summary>
		public string GetTableinfoIdBySubscribeId(string subscribeId)
		{
			string ret = "";
			string strSql = " select saleid from subscribe where id = @subscribeId  ";
			DataTable dt = DtQuery(strSql,new SqlParameter("@subscribeId",subscribeId ?? ""));

			// Returns "" when no reservation has that id; CancelSubscibe passes that value to
			// DeleteTableinfo.
			if(dt != null && dt.Rows.Count > 0)
			{
				ret = dt.Rows[0][0].ToString();
			}
			return ret;
		}
		#endregion
	}
}
