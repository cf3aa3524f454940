/*
 * A key/value store over the setting table, where identifier is the key and the setting column is
 * the value. GetValue returns the first matching value, or "" when the key is missing. SaveSetting
 * updates the key if it exists and inserts it otherwise. The named getters wrap GetValue with
 * fixed keys, so a missing key reads the same as an empty value.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
    public class Setting : SqlHelper
    {
        public Setting()
        {
        }

        public string GetValue(string key)
        {
            string cmd = " select setting from setting where identifier = @key ";
            // A null key is queried as "", so it matches only a row whose identifier is the empty
            // string.
            DataTable dt = this.DtQuery(cmd, new SqlParameter[] { new SqlParameter("@key", key ?? "") });
            if (dt != null && dt.Rows.Count > 0)
            {
                // If several rows share the identifier, only the first returned row is read.
                return dt.Rows[0][0].ToString();
            }
            return "";
        }


        public bool SaveSetting(string key,string value)
        {
            string cmd = "";
            bool rtn = true;
            try
            {
                cmd = " select count(*) from setting where identifier = @key ";
                // The existence check and the write are separate commands. When the count is above
                // 0, every row with that identifier is updated.
                if (Int32.Parse(this.ScalarQuery(cmd, new SqlParameter[] { new SqlParameter("@key", key ?? "") }).ToString()) > 0)
                {
                    cmd = " update setting set setting = @value where identifier = @key ";
                }
                else
                {
                    // New rows get an empty description and state '1'.
                    cmd = @" insert into setting(identifier,description,setting,state) "+
                                    @"  values(@key,'',@value,'1') ";
                }
                this.ExecNonQuery(cmd, new SqlParameter[] { new SqlParameter("@key", key ?? ""), new SqlParameter("@value", value ?? "") });
            }
            catch (Exception ex)
            {
                // Any exception from the check or the write gives false; the exception details are
                // discarded.
                rtn = false;
            }

            return rtn;
        }

        /// <summary>
        /// 收银员
        /// </summary>
        public string GetCashierID()
        {
            return this.GetValue("CashierID");
        }
        /// <summary>
        /// 服务员
        /// </summary>
        public string GetWaiterID()
        {
            return this.GetValue("WaiterID");
        }

        /// <summary>
        /// 菜品类别模式
        /// </summary>
        public string GetMenuClassMode()
        {
            return this.GetValue("MenuClassMode");
        }

        /// <summary>
        /// 酒水类别模式
        /// </summary>
        public string GetAlcoholClassMode()
        {
            return this.GetValue("AlcoholClassMode");
        }

        /// <summary>
        /// 商品类别模式
        /// </summary>
        public string GetProductClassMode()
        {
            return this.GetValue("ProductClassMode");
        }

        /// <summary>
        /// 材料类别模式
        /// </summary>
        public string GetStuffClassMode()
        {
            // MakeMenu's IsMeat and GetMeatRate read this same key by joining the setting table in
            // their SQL.
            return this.GetValue("StuffClassMode");
        }


        /// <summary>
        /// 账单打印机
        /// </summary>
        public string GetBillListPrinter()
        {
            return this.GetValue("BillListPrinter");
        }

        /// <summary>
        /// 结账打印机
        /// </summary>
        public string GetBillPrinter()
        {
            return this.GetValue("BillPrinter");
        }

        /// <summary>
        /// 酒店名称
        /// </summary>
        public string GetHotelName()
        {
            return this.GetValue("HotelName");
        }
    }
}
