/*
 * Carries a header, a table label and dish lines for an order slip. Print.PrintBillOrder builds
 * one per printer, using the hotel name as header and the waiter's name as TableName. The
 * printer's PrintOrder then lays it out with no amounts in the footer.
 */
using System.Collections.Generic;

namespace Printer.Objects
{
    /// <summary>
    /// 账单对象
    /// </summary>
    /// <IsCode>N</IsCode>
    public class BillOrder:BaseData
    {
        #region 属性
        private string header;
        /// <summary>
        /// 表头是店名称_server_id
        /// </summary>
        /// <IsCode>N</IsCode>        
        public string Header
        {
            get { return header; }
            set { header = value; }
        }

        /// <summary>
        /// Printed inside 【】 next to the current time at the foot of the order slip.
        /// </summary>
        private string tableName;
        /// <summary>
        /// 桌号
        /// </summary>
        /// <IsCode>N</IsCode>        
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        private List<CookMenu> items;

        /// <summary>
        /// 账单项目
        /// </summary>
        /// <IsCode>N</IsCode>        
        public List<CookMenu> Items
        {
            get { return items; }
            set { items = value; }
        }
        #endregion
        #region ctor
        /// <summary>
        /// 出单列表
        /// </summary>
        /// <param name="header">表头:名称_server_id</param>
        /// <param name="tablename">桌号</param>
        /// <param name="items">账单项目</param>
        public BillOrder( string header, string tablename, List<CookMenu> items) 
        {
            this.header = header;
            this.tableName = tablename;
            // The list reference is kept as passed in, so the caller's later changes to it are
            // seen when printing.
            this.items = items;
        }
        #endregion
    }
}
