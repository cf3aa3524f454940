/*
 * Provides the bill navigation and copy operations on top of BillBase's table names. The previous
 * and next lookups search the main table for the nearest id of the same bill type whose state is
 * not 0. That skips rows DeleteBillById has set to 0. CopyBillById sends one SQL batch that clones
 * a main row and its item rows inside a transaction, logs the copy, and yields the new id or -1.
 * BillBase's CopyBillById(id, userid) and CancelBillById reach it with type "0" or "1".
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
    /// <summary>
    /// 自动生成单号的单据
    /// </summary>
    public class BillAuto : BillBase
    {
        /// <summary>
        /// The one-argument form works on the goodsmain and goodsitem tables; the three-argument
        /// form lets subclasses such as BillCG supply their own tables.
        /// </summary>
        public BillAuto(string billType) : base("goodsmain", "goodsitem", billType) { }
        public BillAuto(string billMain, string billItem, string billType) : base(billMain, billItem, billType) { }

        /// <summary>
        /// 根据比尔Id获取上一张单的ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override string GetPreIdById(int id, string billtype)
        {
            string sql = "";
            // An id of -1 means there is no current bill, so the newest bill of the type is
            // returned: ids 5, 8 and 12 give "12", while id 8 gives "5".
            if (id == -1)
            {
                sql = " select max(id) from " + _BillMain + " where billtype = @billtype and state <> 0 ";
            }
            else
            {
                sql = " select max(id) from " + _BillMain + " where billtype = @billtype and state <> 0 and id <  " + id.ToString();
            }
            DataTable dt = DtQuery(sql, new SqlParameter[] { CreateParameter("@billtype", billtype) });
            // max returns one row holding NULL when nothing matches, so the DBNull check turns
            // that case into an empty string.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
            {
                return dt.Rows[0][0].ToString();
            }

            return "";
        }

        /// <summary>
        /// 根据比尔Id获取下一张单的ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override string GetNextIdById(int id, string billtype)
        {
            string sql = "";
            // With -1 the oldest bill of the type is returned; otherwise the smallest id above the
            // given one is returned, e.g. ids 5, 8 and 12 with id 8 give "12".
            if (id == -1)
            {
                sql = " select min(id) from " + _BillMain + "  where billtype = @billtype and state <> 0 ";
            }
            else
            {
                sql = " select min(id) from " + _BillMain + "  where billtype = @billtype and state <> 0 and id > " + id.ToString();
            }
            DataTable dt = DtQuery(sql, new SqlParameter[] { CreateParameter("@billtype", billtype) });
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
            {
                return dt.Rows[0][0].ToString();
            }

            return "";
        }



        /// <param name="id"></param>
        /// <param name="type">类型 0表示复制 1表示取消</param>
        /// <returns></returns>
        public override string CopyBillById(int id, string userid, string type)
        {
            // NOCOUNT suppresses row-count messages from the inserts; the main insert, the item
            // insert and the log insert all run inside one transaction, each followed by
            // TranError.
            string sql = "SET NOCOUNT ON;";
            sql += " Begin transaction ";
            sql += @" 
                            insert into goodsmain(billId,billtype,addtime,state,userid,relationid,storageID,originalityID,description, systemTm,attribute) 
                            select synodex.gengoodsbillid(),billtype,getdate(),'1',@userid,relationid,storageID,originalityID,description, getdate(),@type from goodsmain where id = " + id + @" " + TranError;
            // Captures the identity of the copied main row so the item rows and the log entry can
            // point at it.
            sql += @" declare @newid int set @newid = @@IDENTITY ";
            // Type "0" copies quantities unchanged and any other type negates them, so a cancel
            // (type "1") writes an offsetting bill with each num multiplied by -1; the new main
            // row's attribute stores the type.
            sql += @" 
                            insert into goodsitem(parentid,code,price,num,orderid,state) 
                            select @newid,code,price,num*" + (type == "0" ? "1" : "-1") + @",orderid,state from goodsitem where parentid = " + id + @" " + TranError;
            sql += @"
                            insert into operatelog(userid,tm,operate,logcontent) select @userid,getdate(),'复制','" + id.ToString() + @":' + convert(varchar(8),@newid) " + TranError;
            // On success the batch commits and selects the new id; the err: label rolls back and
            // selects -1, which comes back as the string "-1".
            sql += @" commit transaction  SELECT @newid return err: rollback transaction SELECT -1  return ";

            return ScalarQuery(sql, new SqlParameter[] {
                CreateParameter("@userid", userid),
                CreateParameter("@type", type) }).ToString();
        }


    }
}
