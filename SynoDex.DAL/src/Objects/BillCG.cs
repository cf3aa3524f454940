/*
 * Handles purchase bills on the orders and orderitem tables, bill type "CG". It inherits
 * BillAuto's previous and next lookups, which run on those tables. Its copy override repeats
 * BillAuto's steps on _BillMain and _BillItem, so BillBase's CopyBillById(id, userid) and
 * CancelBillById clone or negate purchase orders in one transaction and return the new id or -1.
 */
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
    /// <summary>
    /// 采购单
    /// </summary>
    public class BillCG : BillAuto
    {
        public BillCG() : base("orders", "orderitem", "CG") { }


        /// <summary>
        /// Same steps as BillAuto, but on this class's tables, numbered by synodex.genordersbillid
        /// and logged as '复制订单'.
        /// </summary>
        public override string CopyBillById(int id, string userid, string type)
        {
            string sql = "SET NOCOUNT ON;";
            sql += " Begin transaction ";
            sql += @" 
                            insert into " + _BillMain + @"(billId,billtype,addtime,state,userid,relationid,storageID,originalityID,description, systemTm,attribute) 
                            select synodex.genordersbillid(),billtype,getdate(),'1',@userid,relationid,storageID,originalityID,description, getdate(),@type from " + _BillMain + @" where id = " + id + @" " + TranError;
            sql += @" declare @newid int set @newid = @@IDENTITY ";
            // As in BillAuto, type "0" keeps quantities and any other type negates them.
            sql += @" 
                            insert into " + _BillItem + @"(parentid,code,price,num,orderid,state) 
                            select @newid,code,price,num*" + (type == "0" ? "1" : "-1") + @",orderid,state from " + _BillItem + @" where parentid = " + id + @" " + TranError;
            sql += @"
                            insert into operatelog(userid,tm,operate,logcontent) select @userid,getdate(),'复制订单','" + id.ToString() + @":' + convert(varchar(8),@newid) " + TranError;
            sql += @" commit transaction  SELECT @newid return err: rollback transaction SELECT -1  return ";

            return ScalarQuery(sql, new SqlParameter[] {
                CreateParameter("@userid", userid),
                CreateParameter("@type", type) }).ToString();
        }
    }
}
