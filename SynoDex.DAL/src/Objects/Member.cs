/*
 * Looks up member card rows, each joined to its level's row in systemoption (optionname and
 * reserve1), restricted to the MEMBERLEVEL option group, so a member whose level has no such row
 * is never returned. GetMemberByKey picks the column to search from the characters in the key. The
 * other lookups match id or mobile exactly. GetMemberIdByMobile reuses GetMemberByMobile to turn a
 * mobile into an id, or 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// Member 的摘要说明。
	/// </summary>
	public class Member:SqlHelper
	{
		public Member()
		{}

		#region 根据代码获得卡信息
		/// <summary>
		/// 根据代码获得卡信息
		/// </summary>
		public DataTable GetMemberByKey(string key)
		{
			// Trim is called directly, so the key must not be null here.
			key = key.Trim();
			// Anchored, so the whole key must be one or more digits: "138" passes, "138a" does
			// not.
			System.Text.RegularExpressions.Regex digitsRegex = new System.Text.RegularExpressions.Regex(@"^[0-9]{1,}$");
			// Unanchored, so a single character from this range anywhere in the key is enough:
			// "张a" matches.
			System.Text.RegularExpressions.Regex chineseRegex = new System.Text.RegularExpressions.Regex(@"[一-龥]+");
			 
			string sql = "";
			// Checked in this order: all digits searches mobile, then any Chinese character
			// searches name, and anything else searches shortname. An empty key fails both
			// patterns and becomes shortname like '%%', which matches every member with a non-null
			// shortname.
			if(digitsRegex.IsMatch(key))
			{
				sql = " select a.*,b.optionname,b.reserve1 from member a,systemoption b where a.level = b.optioncode and b.optionid = "+((int)Eoption.MEMBERLEVEL).ToString()+" and mobile like '%'+@key+'%' order by a.id ";
			}
			else
			{
				if(chineseRegex.IsMatch(key))
				{
					sql = " select a.*,b.optionname,b.reserve1 from member a,systemoption b where a.level = b.optioncode and b.optionid = "+((int)Eoption.MEMBERLEVEL).ToString()+" and name like '%'+@key+'%' order by a.id ";
				}
				else
				{
					sql = " select a.*,b.optionname,b.reserve1 from member a,systemoption b where a.level = b.optioncode and b.optionid = "+((int)Eoption.MEMBERLEVEL).ToString()+" and a.shortname like '%'+@key+'%' order by a.id ";
				}
			}


			
		
			return DtQuery(sql,new SqlParameter("@key",key));
		}
		#endregion

		#region 根据ID获得卡信息
		/// <summary>
		/// 根据ID获得卡信息
		/// </summary>
		public DataTable GetMemberById(string id)
		{
			string sql = " select a.*,b.optionname,b.reserve1 from member a,systemoption b where a.level = b.optioncode and b.optionid = "+((int)Eoption.MEMBERLEVEL).ToString()+" and a.id = @id ";
			return DtQuery(sql,new SqlParameter("@id",id ?? ""));
		}
		#endregion

		#region 根据卡号获得会员信息
		/// <summary>
		/// 根据卡号获得会员信息
		/// </summary>
		public DataTable GetMemberInfo(string memberid)
		{
			string sql = " select a.id,a.name,a.shortname,a.sex,a.birthday,a.mobile,a.level,a.state,a.memo,a.total,a.registertime,a.lasttime,b.optionname,b.reserve1,a.total from member a,systemoption b where a.level = b.optioncode and b.optionid = "+((int)Eoption.MEMBERLEVEL).ToString()+" and a.id = @memberid order by a.id ";
			return DtQuery(sql,new SqlParameter("@memberid",memberid ?? ""));
		}
		#endregion

		#region 根据手机号获得会员资料
		public DataTable GetMemberByMobile(string mobile)
		{
			string sql = " select a.id,a.name,a.shortname,a.sex,a.birthday,a.mobile,a.level,a.state,a.memo,a.total,a.registertime,a.lasttime,b.optionname,b.reserve1 from member a,systemoption b where a.level = b.optioncode and b.optionid = "+((int)Eoption.MEMBERLEVEL).ToString()+" and a.mobile = @mobile ";
			return DtQuery(sql,new SqlParameter("@mobile",mobile ?? ""));
		}
		#endregion

		#region 根据手机号获得会员ID
		public int GetMemberIdByMobile(string mobile)
		{
			DataTable dt = GetMemberByMobile(mobile);
			// No member with this mobile gives 0. With several matches the first row's id is
			// returned, and no order by fixes which row that is.
			if(dt.Rows.Count == 0)
			{
				return 0;
			}
			else
			{
				return int.Parse(dt.Rows[0]["id"].ToString());
			}
		}
		#endregion
	}
}
