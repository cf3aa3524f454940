/*
 * Checks and closes stock counts for a storage location. Each query helper counts matching rows
 * and returns true when the count is above zero. CheckInventory reads the count record, then
 * builds one transactional SQL batch. That batch adds missing storage rows, creates an
 * already-checked YK goods bill, computes counted and difference quantities, posts the differences
 * to stock, and marks the count '02'. State '01' marks an open count and '02' a closed one, and
 * the BillCheckState setting decides which bills count as checked.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 库存查询
	/// </summary>
	public class Inventory : SqlHelper
	{

		#region 相关配置
		/// <summary>
		/// Maps the ten goods-bill type codes to display names. It is filled once in the
		/// constructor and exposed by reference through HbBillType.
		/// </summary>
		private Hashtable hbBillType = new Hashtable();
		public Hashtable HbBillType
		{
			get
			{
				return hbBillType;
			}
		}

		public Inventory()
		{
			hbBillType.Add("JH","进货");
			hbBillType.Add("TH","退货");
			hbBillType.Add("LL","领料");
			hbBillType.Add("TL","退料");
			hbBillType.Add("XS","销售");
			hbBillType.Add("TX","退销");
			hbBillType.Add("SY","损溢");
			hbBillType.Add("YK","盈亏");
			hbBillType.Add("ZB","直拔");
			hbBillType.Add("DB","调拔");
		}
		#endregion

		#region 盘点未结帐
		/// <summary>
		/// 检查是否存在未结帐的盘点单
		/// </summary>
		/// <param name="storageId">仓库</param>
		/// <param name="id">盘点Id</param>
		/// <returns>是否存在,false 不存在 true有</returns>
		public bool HaveInventoryUnChecked(string storageId,int id)
		{
			string strSql = "";
			// id -1 checks every open ('01') count for the storage. Any other id excludes that
			// count, so a record being edited does not find itself.
			if(id == -1)
			{
				strSql = @" select count(*) from inventory where storageid = @storageId and state = '01' ";
			}
			else
			{
				strSql = @" select count(*) from inventory where storageid = @storageId and state = '01' and id <> "+id.ToString();
			}

			if(int.Parse(ScalarQuery(strSql,new SqlParameter("@storageId",storageId ?? "")).ToString()) > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 看范围内有无盘点单
		/// </summary>
		public bool HaveInventoryAfterTime(DateTime tm,string storageId)
		{
			// Only counts made strictly after tm match; the time is written into the SQL as a
			// yyyy-MM-dd HH:mm:ss literal.
			string strSql = @" select count(*) from inventory where storageid = @storageId and inventorytime > '"+tm.ToString(@"yyyy-MM-dd HH:mm:ss")+@"' ";
			if(int.Parse(ScalarQuery(strSql,new SqlParameter("@storageId",storageId ?? "")).ToString()) > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 当前盘点时间范围内仓库有无单据产生
		/// </summary>
		public bool HaveGoodsmainAfterTime(DateTime tm,string storageId)
		{
			// Single-storage bill types match on storageid only. The transfer types ZB and DB also
			// match when this storage is the relationid side, so movements in either direction
			// after tm count.
			string strSql = " select count(*) from    "+
							" ( "+
							" select * from goodsmain where billtype in ('JH','TH','LL','TL','XS','TX','SY','YK') and storageid = @storageId "+
							@"  and addtime > '"+tm.ToString(@"yyyy-MM-dd HH:mm:ss")+@"' "+
							" union all "+
							" select * from goodsmain where billtype in ('ZB','DB') and (storageid = @storageId or relationid = @storageId  ) "+
							@"  and addtime > '"+tm.ToString(@"yyyy-MM-dd HH:mm:ss")+@"' "+
							"  ) a ";

			if(int.Parse(ScalarQuery(strSql,new SqlParameter("@storageId",storageId ?? "")).ToString()) > 0)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region 结帐
		public bool CheckInventory(int id,string userid)
		{
			string Transql = " select * from inventory where id = "+id.ToString();
			DataTable dtInventory = DtQuery(Transql);

			// Returns false both for an unknown id and for a count already closed ('02'), so a
			// closed count is not posted a second time.
			if(dtInventory == null || dtInventory.Rows.Count == 0)
			{
				return false;
			}

			if(dtInventory.Rows[0]["state"].ToString() == "02")
			{
				return false;
			}

			string storageId = dtInventory.Rows[0]["storageid"].ToString();

			bool bRes;

			try
			{

				// Adds a zero-quantity storage row for each product this storage lacks, so the
				// later stock update has a row to change for every counted code.
				Transql = " insert into storage select @storageId,code,0,0,0,0 from v_product where code not in  (  "+
						  @"  select code from storage where storageid = @storageId   ) "+TranError;
		
				//生成盘盈单
				Transql += @" declare @billid varchar(20) ";
				Transql += @" set @billid = synodex.gengoodsbillid() ";
				// The YK bill is written with state '2' and the closing user as its checker, so it
				// enters the books already checked.
				Transql += @" insert into goodsmain(billId,billtype,addtime,state,userid,relationid,storageID,originalityID,description, systemTm,attribute,checkuserid,checktime)  "+
						   @"  select @billid,'YK',getdate(),'2',@userid,'',@storageId,'','', getdate(),'',@userid,getdate() "+TranError;

				Transql += " declare @newid int set @newid = @@IDENTITY ";

				// realnum becomes the sum of num over every count bill under this count, grouped
				// by code. Item codes with no bill lines keep their earlier realnum.
				Transql += @" update a set a.realnum = b.num from inventoryitem a, "+
						   @" ( select b.code,sum(b.num) as num from inventorybillmain a,inventorybillitem b where a.id = b.parentid and  "+
						   @"  a.inventoryid = "+id.ToString()+@" group by b.code ) b where a.inventoryid = "+id.ToString()+@" and a.code = b.code "+TranError;

				// The difference is counted minus book. For example, realnum 8 and accountnum 10
				// give -2, which becomes a YK goods line of -2 and lowers stock by 2.
				Transql += @" update a set a.discrepantnum = a.realnum - a.accountnum from inventoryitem a where a.inventoryid = "+id.ToString()+@" "+TranError;

				//插入盘单进出量
				Transql += @" insert into goodsitem(parentid,code,price,num,orderid,state)  "+
						   @" select @newid,b.code,b.stockprice,b.discrepantnum,1,'1' from  "+
						   @" inventoryitem b where inventoryid = "+id.ToString()+@" and discrepantnum <> 0 "+TranError;

				//修改库存的结存量
				Transql += @" update a set a.num = a.num + b.discrepantnum,a.initialnum = b.realnum from storage a,inventoryitem b where  "+
						   @"  a.storageid = b.storageid and b.code = a.code and b.inventoryid = "+id.ToString() + TranError;

				// The count is marked closed as the last step of the same batch, so it stays open
				// if an earlier statement fails.
				Transql += @" update inventory set state='02',checkTime=getdate(),checkUser=@userid where id = "+id.ToString()+" " + TranError;

				// SET NOCOUNT ON and the transaction wrapper are added after the body is built.
				// Any exception from execution is caught and reported as false.
				Transql = " SET NOCOUNT ON; "+TranBegin + Transql + TranEnd;
				ExecNonQuery(Transql,new SqlParameter("@storageId",storageId),new SqlParameter("@userid",userid ?? ""));
				bRes = true;
			}
			catch
			{
				bRes = false;
			}

			return bRes;
		}
		#endregion

		#region 盘点单帐单情况
		/// <summary>
		/// 盘点有无未结自的单据
		/// </summary>
		/// <returns>true 有  false无</returns>
		public bool HaveUncheckInventoryBill(int id)
		{
			// Counts bills under this count that are neither deleted ('0') nor in the state
			// configured as BillCheckState; any such bill gives true.
			string strSql = " select count(*) from inventorybillmain where state <>  '0' and state <> ( select setting from setting  where identifier = 'BillCheckState') and inventoryid = "+id.ToString()+" ";
			if(int.Parse(ScalarQuery(strSql).ToString()) <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 是否已结帐
		/// </summary>
		/// <returns>true已结帐 false未结帐</returns>
		public bool IsChecked(int id)
		{
			string strSql = " select * from inventory where id = "+id.ToString();
			DataTable dt = DtQuery(strSql);
			if(dt == null || dt.Rows.Count == 0)
			{
				return false;
			}
			// Only state '02' counts as closed, and a missing record reads as not closed.
			return (dt.Rows[0]["state"].ToString() == "02");
		}
		#endregion

		#region 单据
		/// <summary>
		/// 取得仓库未结帐的单据
		/// </summary>
		public DataTable GetUnCheckBill(string storageId)
		{
			// Returns one row per billtype with the number of unchecked bills for the storage,
			// using the same storageid/relationid rule as HaveGoodsmainAfterTime. The count column
			// has no name.
			string strSql = " select billtype,count(*) from    "+
							" ( "+
							" select * from goodsmain where billtype in ('JH','TH','LL','TL','XS','TX','SY','YK') and storageid = @storageId "+
							" and state <>  '0' "+
							"and state <>      (select setting from setting where identifier = 'BillCheckState') "+
							" union all "+
							" select * from goodsmain where billtype in ('ZB','DB') and (storageid = @storageId or relationid = @storageId  ) "+
							" and state <>  '0' "+
							"and state <>     (select setting from setting where identifier = 'BillCheckState') "+
							"  ) a group by billtype ";			

			return DtQuery(strSql,new SqlParameter("@storageId",storageId ?? ""));
		}
		#endregion
	}
}
