/*
 * Reads and writes cashier handover amounts in CashRecord for one bill date and one cashier. The
 * read methods list every active payment style from systemoption with the cashier's amount for
 * that day, or total the day's amounts converted by exchange rate. The save methods take a
 * Hashtable of payment style code to amount. They look up each style in CashRecord, then build one
 * batch of delete, update or insert statements with numbered parameters and run it between the
 * TranBegin and TranEnd text from SqlHelper, returning false if that batch fails. The
 * supply-record pair uses the same SQL as the handover pair.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
    /// <summary>
    /// 财务管理
    /// </summary>
    public class Finance : SqlHelper
    {
        public Finance() { }
        /// <summary>
        /// 获取交班报表
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public DataTable GetCashierPay(string dt, string userid)
        {
            // The date and cashier filters sit in the ON clause rather than WHERE, so every active
            // payment style comes back in orderid order, with je as 0 when that cashier has no
            // record for the day. dt must be in yyyy-MM-dd form, because style 120 cut to ten
            // characters keeps only the date part of billdate. reserve1 is the value the save
            // methods store as exchangeRate.
            string sql = " select optioncode,optionname,isnull(b.paynumber,0) as je,a.reserve1 from systemoption a left join CashRecord b "
        +             " on a.optioncode = b.paystyle and  convert(varchar(10),b.billdate,120) = @date "
        +             " and b.cashieruser = @userid where a.optionid = " + (int)Eoption.PAYSTYLE + " and a.state = '1' order by a.orderid  ";

            // A null dt or userid becomes an empty string, which matches no bill date or cashier,
            // so every style then shows 0.
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@date", dt ?? ""), new SqlParameter("@userid", userid ?? "") });
        }

        /// <summary>
        /// 获取交接总额
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public double GetCashierPayTotal(string dt, string userid)
        {
            // Each amount is converted by its own stored exchange rate before summing, e.g. 100 at
            // rate 1 plus 10 at rate 6.5 gives 165. isnull turns the sum over no rows into 0, and
            // the date must again be yyyy-MM-dd.
            string sql = " select isnull(sum(a.paynumber*a.exchangerate),0) from CashRecord a "
         + "  where convert(varchar(10),a.billdate,120) = @date "
         + "  and a.cashieruser = @userid ";
            return double.Parse(ScalarQuery(sql, new SqlParameter[] { new SqlParameter("@date", dt ?? ""), new SqlParameter("@userid", userid ?? "") }).ToString());
        }

        /// <summary>
        /// 保存交接信息
        /// </summary>
        /// <param name="date"></param>
        /// <param name="cashierId"></param>
        /// <param name="financeId"></param>
        /// <param name="hb"></param>
        /// <returns></returns>
        public bool SaveCashPay(string date, string cashierId, string financeId, System.Collections.Hashtable hb)
        {
            // tsql collects every statement so they run as one batch at the end, and all of them
            // draw on the single paras list.
            string tsql = "";
            string existsSql = "";
            bool exists = false;
            int index = 0;
            List<SqlParameter> paras = new List<SqlParameter>();
            // @date, @cashier and @finance are added once and reused by every statement in the
            // batch.
            paras.Add(new SqlParameter("@date", date ?? ""));
            paras.Add(new SqlParameter("@cashier", cashierId ?? ""));
            paras.Add(new SqlParameter("@finance", financeId ?? ""));
            // Each key is a payment style code and each value an amount parsed as a double.
            // Hashtable enumeration order is unspecified, so statements are not built in key
            // order.
            foreach (System.Collections.DictionaryEntry de in hb)
            {
                existsSql = " select count(*) from CashRecord where convert(varchar(10),billdate,120) = @date "
               + "  and cashieruser = @cashier and paystyle = @paystyle ";
                // The existence check runs as its own query right away, before any statement of
                // the batch executes, so it sees the table as it was before this save.
                exists = ScalarQuery(existsSql, new SqlParameter[] { new SqlParameter("@date", date ?? ""), new SqlParameter("@cashier", cashierId ?? ""), new SqlParameter("@paystyle", de.Key.ToString()) }).ToString() != "0";
                // Numbered names keep each entry's parameters distinct inside the shared list,
                // e.g. the third entry uses @paystyle2 and @paynumber2. index advances even for
                // entries skipped below, so the numbers can have gaps.
                string styleName = "@paystyle" + index;
                string numberName = "@paynumber" + index;
                index++;
                if (exists)//修改
                {
                    // An existing record whose new amount is 0 is deleted rather than kept as a
                    // zero row. Like the update, the delete touches every row for that date,
                    // cashier and style.
                    if (double.Parse(de.Value.ToString()) == 0)
                    {
                        tsql +=
                        " delete from CashRecord where convert(varchar(10),billdate,120) = @date "
                        + "  and cashieruser = @cashier and paystyle = " + styleName + " " + TranError;
                        paras.Add(new SqlParameter(styleName, de.Key.ToString()));
                    }
                    else
                    {
                        // Only paynumber changes; the stored exchange rate, payDate and
                        // financeUser keep their values.
                        tsql +=
                        " update CashRecord set paynumber = " + numberName + " where convert(varchar(10),billdate,120) = @date "
                        + "  and cashieruser = @cashier and paystyle = " + styleName + " " + TranError;
                        paras.Add(new SqlParameter(styleName, de.Key.ToString()));
                        paras.Add(new SqlParameter(numberName, double.Parse(de.Value.ToString())));
                    }
                }
                else//增补
                {
                    // Zero with no existing record needs no statement and adds no parameters.
                    if (double.Parse(de.Value.ToString()) == 0)
                    {
                        continue;
                    }
                    else
                    {
                        // The insert selects from systemoption, so a row is written only when the
                        // key is a PAYSTYLE option code. The exchange rate is copied from that
                        // option's reserve1 and payDate is the server's current time. A code not
                        // found there produces no row.
                        tsql +=
                        " insert into cashrecord(billDate,payDate,payStyle,payNumber,exchangeRate,cashierUser,financeUser) "
                        + " select @date,getdate(),optioncode," + numberName + ",reserve1,@cashier,@finance"
                        + " from systemoption where optionid = " + (int)Eoption.PAYSTYLE + " and optioncode = " + styleName + " " + TranError;
                        paras.Add(new SqlParameter(styleName, de.Key.ToString()));
                        paras.Add(new SqlParameter(numberName, double.Parse(de.Value.ToString())));
                    }
                }
            }
            // Only failures while executing the batch become false. Exceptions from the existence
            // queries or from double.Parse above are thrown outside this try and reach the caller.
            // If every entry was skipped, the batch holds only the TranBegin and TranEnd text.
            try
            {
                ExecNonQuery(TranBegin + tsql + TranEnd, paras.ToArray());
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取财务补单报表
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public DataTable GetSupplyRecord(string dt, string userid)
        {
            // Same query as GetCashierPay: every active payment style with this cashier's amount
            // for the yyyy-MM-dd date, 0 where there is none.
            string sql = " select optioncode,optionname,isnull(b.paynumber,0) as je,a.reserve1 from systemoption a left join CashRecord b "
        +             " on a.optioncode = b.paystyle and  convert(varchar(10),b.billdate,120) = @date "
        +             " and b.cashieruser = @userid where a.optionid = " + (int)Eoption.PAYSTYLE + " and a.state = '1' order by a.orderid  ";

            // Null arguments become empty strings, which leaves every je at 0.
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@date", dt ?? ""), new SqlParameter("@userid", userid ?? "") });
        }

        /// <summary>
        /// 保存财务补单
        /// </summary>
        /// <param name="date"></param>
        /// <param name="cashierId"></param>
        /// <param name="financeId"></param>
        /// <param name="hb"></param>
        /// <returns></returns>
        public bool SaveSupplyRecord(string date, string cashierId, string financeId, System.Collections.Hashtable hb)
        {
            // Builds the same batch as SaveCashPay over the same CashRecord rows, keyed by date,
            // cashier and payment style.
            string tsql = "";
            string existsSql = "";
            bool exists = false;
            int index = 0;
            List<SqlParameter> paras = new List<SqlParameter>();
            paras.Add(new SqlParameter("@date", date ?? ""));
            paras.Add(new SqlParameter("@cashier", cashierId ?? ""));
            paras.Add(new SqlParameter("@finance", financeId ?? ""));
            foreach (System.Collections.DictionaryEntry de in hb)
            {
                existsSql = " select count(*) from CashRecord where convert(varchar(10),billdate,120) = @date "
               + "  and cashieruser = @cashier and paystyle = @paystyle ";
                // Checked per entry, before any statement of the batch runs.
                exists = ScalarQuery(existsSql, new SqlParameter[] { new SqlParameter("@date", date ?? ""), new SqlParameter("@cashier", cashierId ?? ""), new SqlParameter("@paystyle", de.Key.ToString()) }).ToString() != "0";
                // Per-entry numbered names avoid clashes in the shared parameter list; the counter
                // also advances for skipped entries.
                string styleName = "@paystyle" + index;
                string numberName = "@paynumber" + index;
                index++;
                if (exists)//修改
                {
                    // An existing record with amount 0 is deleted; a nonzero amount updates
                    // paynumber only.
                    if (double.Parse(de.Value.ToString()) == 0)
                    {
                        tsql +=
                        " delete from CashRecord where convert(varchar(10),billdate,120) = @date "
                        + "  and cashieruser = @cashier and paystyle = " + styleName + " " + TranError;
                        paras.Add(new SqlParameter(styleName, de.Key.ToString()));
                    }
                    else
                    {
                        tsql +=
                        " update CashRecord set paynumber = " + numberName + " where convert(varchar(10),billdate,120) = @date "
                        + "  and cashieruser = @cashier and paystyle = " + styleName + " " + TranError;
                        paras.Add(new SqlParameter(styleName, de.Key.ToString()));
                        paras.Add(new SqlParameter(numberName, double.Parse(de.Value.ToString())));
                    }
                }
                else//增补
                {
                    // No record and amount 0: nothing is written.
                    if (double.Parse(de.Value.ToString()) == 0)
                    {
                        continue;
                    }
                    else
                    {
                        // A row is inserted only when the key matches a PAYSTYLE option code, with
                        // that option's reserve1 as the exchange rate.
                        tsql +=
                        " insert into cashrecord(billDate,payDate,payStyle,payNumber,exchangeRate,cashierUser,financeUser) "
                        + " select @date,getdate(),optioncode," + numberName + ",reserve1,@cashier,@finance"
                        + " from systemoption where optionid = " + (int)Eoption.PAYSTYLE + " and optioncode = " + styleName + " " + TranError;
                        paras.Add(new SqlParameter(styleName, de.Key.ToString()));
                        paras.Add(new SqlParameter(numberName, double.Parse(de.Value.ToString())));
                    }
                }
            }
            // Only a failure of the batch itself becomes false.
            try
            {
                ExecNonQuery(TranBegin + tsql + TranEnd, paras.ToArray());
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
