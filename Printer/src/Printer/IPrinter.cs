/*
 * Declares the supported printer models, the printer connection states and the IPrinter contract,
 * in which each print method returns a bool for one kind of ticket.
 */
using System;
using Printer.Objects;

namespace Printer.Printer
{
    /// <summary>
    /// Factory compares the stored device text against these names, so renaming a member changes
    /// which settings rows match it.
    /// </summary>
    public enum PrinterType
    {
        NOPRINT,        //没有连接
        GP5890X3,
        POS58N          //星敏　POS58N
    }

    public enum PrinterState
    {
        UNINIT,
        NORMAL,
        /// <summary>
        /// DISCONNECT is pinned to 3, so NORMAL is 1 and no member has the value 2.
        /// </summary>
        DISCONNECT = 3,
    }

    public interface IPrinter
    {
        #region 打印票据
        /// <summary>
        /// 打印厨通知单
        /// </summary>
        bool PrintServing(String printerName);
        /// <summary>
        /// 打印账单
        /// </summary>
        bool PrintBill(Bill bill);
        /// <summary>
        /// 打印条码
        /// </summary>
        bool PrintCodebar(CookBar cookbar);
        /// <summary>
        /// 打印账单列表
        /// </summary>
        bool PrintBillList(BillList bill);

        bool PrintOrder(BillOrder bill);
        #endregion
    }
}
