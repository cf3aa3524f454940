/*
 * Carries one settled bill's summary and its dish lines to a printer's PrintBillList, which lays
 * them out as a slip. It extends BaseData. The nine-argument constructor calls the ten-argument
 * one with a new empty item list, so Items is non-null when built that way. The parameterless
 * constructor leaves every string and the list null and every amount zero. Values are only stored
 * here; all rounding, formatting and skipping of empty parts happens in the printer.
 */
using System.Collections.Generic;

namespace Printer.Objects
{
    /// <IsCode>N</IsCode>
    public class BillList:BaseData
    {
        #region 属性
        //放据头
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
        /// Printed inside square brackets on the last line of the slip by PrintBillList.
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


        /// <summary>
        /// PrintBillList prints this after "单号:" only when Member is not the empty string.
        /// </summary>
        private string billId;
        /// <summary>
        /// 单号
        /// </summary>
        /// <IsCode>N</IsCode>        
        public string BillId
        {
            get { return billId; }
            set { billId = value; }
        }

        /// <summary>
        /// Printed after "合计:" with format "0", so it loses its decimals, e.g. 12.6 prints as 13.
        /// </summary>
        private double total;

        public double Total
        {
            get { return total; }
            set { total = value; }
        }

        /// <summary>
        /// PrintBillList prints the 优惠 row only when this is not exactly 0, whatever its sign.
        /// </summary>
        private double rebate;
        /// <summary>
        /// 优惠
        /// </summary>
        /// <IsCode>N</IsCode>        
        public double Rebate
        {
            get { return rebate; }
            set { rebate = value; }
        }

        private double payable;
        /// <summary>
        /// 应收
        /// </summary>
        /// <IsCode>N</IsCode>        
        public double Payable
        {
            get { return payable; }
            set { payable = value; }
        }

        /// <summary>
        /// The printer treats only the empty string as "no member". Any other value prints the
        /// member and discount rows and the bill number, and so does null.
        /// </summary>
        private string member;
        /// <summary>
        /// 会员号
        /// </summary>
        /// <IsCode>N</IsCode>        
        public string Member
        {
            get { return member; }
            set { member = value; }
        }

        private string memberlevel;
        /// <summary>
        /// 会员等级
        /// </summary>
        /// <IsCode>N</IsCode>        
        public string Memberlevel
        {
            get { return memberlevel; }
            set { memberlevel = value; }
        }

        /// <summary>
        /// Held as text. The printer appends "%" to it, so it should hold the bare number, e.g.
        /// "95" prints as "折扣:95%".
        /// </summary>
        private string rebaterate;
        /// <summary>
        /// 折扣
        /// </summary>
        /// <IsCode>N</IsCode>        
        public string Rebaterate
        {
            get { return rebaterate; }
            set { rebaterate = value; }
        }



        /// <summary>
        /// Each entry prints as one row, or as two rows when its name does not fit in 18 columns.
        /// </summary>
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
        /// 账单对象
        /// </summary>
        public BillList()
        {

        }

        /// <summary>
        /// 账单对象
        /// </summary>
        /// <param name="header">表头:名称_server_id</param>
        /// <param name="total">总计</param>
        /// <param name="rebate">打折前总数</param>
        /// <param name="payable">付款总计</param>
        public BillList( string header, string billId, string tablename, double total, double rebate,
                        double payable, string member, string memberlevel, string rebaterate) :
            this(header, billId, tablename, total, rebate, payable, member,
            memberlevel, rebaterate, new List<CookMenu>())
        {
        }

        /// <summary>
        /// 出单列表
        /// </summary>
        /// <param name="header">表头:名称_server_id</param>
        /// <param name="total">总计</param>
        /// <param name="rebate">打折前总数</param>
        /// <param name="payable">付款总计</param>
        /// <param name="items">账单项目</param>
        public BillList( string header, string billId, string tablename, double total, double rebate,
                        double payable, string member, string memberlevel, string rebaterate, List<CookMenu> items)
        {
            // Every argument is stored as given. Items keeps the caller's list reference, so later
            // changes to that list show up on the bill.
            this.header = header;
            this.billId = billId;
            this.tableName = tablename;
            this.total = total;
            this.rebate = rebate;
            this.payable = payable;
            this.member = member;
            this.memberlevel =memberlevel;
            this.rebaterate = rebaterate;
            this.items = items;
        }
        #endregion
    }
}
