/*
 * Reads and writes product data: photo bytes by code, active products of a class or class mode,
 * and price adjustment records. The list queries alias columns to id and menuname so product rows
 * have the same shape as menu rows. AddAdjustPrice sends a header insert and an item insert as one
 * server-side transaction batch and reads success from the value the batch selects.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SynoDex.DAL.Objects;
using SynoDex.DAL.Common;

namespace SynoDex.DAL.Objects
{
    public class Product : SqlHelper
    {
        public Product()
        {
        }

        public byte[] GetImage(string code)
        {
            string cmd = " select ProductPhoto from product where code = @code ";
            // A null code is sent as "". The method returns null when no product matches or its
            // photo is NULL.
            DataTable result = this.DtQuery(cmd, new SqlParameter[] { new SqlParameter("@code", code ?? "") });
            if (result != null && result.Rows.Count > 0 && result.Rows[0][0] != System.DBNull.Value)
            {
                return (byte[])result.Rows[0][0];
            }
            return null;
        }


        public DataTable GetProductByClass(Int16 classid)
        {
            // Only active products (state '1') are listed, in orderid order.
            string cmd = @" select code as id,productname as menuname,unit,price from product where state = '1' and classid = " + classid + @" order by orderid ";
            return this.DtQuery(cmd, null);
        }

        /// <summary>
        /// 通过类别模式查找商品
        /// </summary>
        public DataTable GetMenuByClassMode(Int16 classmodeid)
        {
            string cmd = @" select a.code as id,a.productname as menuname,a.unit,a.price from product a,class c,classmode d where a.state = '1' and a.classid = c.id 
                        and c.classmodeid = d.id and d.id = " + classmodeid + @" order by a.orderid  ";
            return this.DtQuery(cmd, null);
        }


        #region 调价
        public bool AddAdjustPrice(EpriceType priceType, string userId, string code, double oldprice, double newprice)
        {
            // The header is stored with state '2' and the same user as both creator and checker.
            // @@IDENTITY gives the item row the header's new id. On success the batch selects that
            // id and returns before the err label; the err path rolls back and selects -1.
            string cmd = " SET NOCOUNT ON; " +
                         @" Begin transaction " +
                         @" insert into adjustprice(billId,originalityID,priceType,addtime,userid,description,systemTm,attribute,checkuserid,checktime,state) " +
                         @"  values('','','" + (int)priceType + @"',getdate(),@userId,'',getdate(),'0',@userId,getdate(),'2') " + TranError +
                         @" declare @newid int set @newid = @@IDENTITY " +
                         @" insert into adjustpriceitem(parentid,code,oldprice,newprice,orderid) " +
                         @" select @newid,@code," + oldprice + @"," + newprice + @",1 " + TranError +
                         @" commit transaction " +
                         @" SELECT @newid return " +
                         @" err: rollback transaction SELECT -1 " +
                         @" return ";
            SqlParameter[] parms = new SqlParameter[]
            {
                new SqlParameter("@userId", userId ?? ""),
                new SqlParameter("@code", code ?? "")
            };
            string rtn = this.ScalarQuery(cmd, parms).ToString();
            // Only -1 means failure; any other selected value, including the new id, counts as
            // success.
            if (rtn == "-1")
            {
                return false;
            }
            return true;
        }

        public bool DeleteAdjustById(int id)
        {
            try
            {
                // Items are deleted before their header, both in one command. Any exception from
                // the command makes the method return false.
                string cmd = " delete from adjustpriceitem where parentid = " + id +
                             @"  delete from adjustprice where id = " + id;
                this.ExecNonQuery(cmd, new SqlParameter[0]);
                return true;
            }
            catch
            {
                return false;
            }
        }


        #endregion

    }
}
