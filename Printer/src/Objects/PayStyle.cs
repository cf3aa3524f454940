/*
 * Describes one payment method on a bill: the amount given, the rate applied to it, and the
 * resulting real amount. The bill printer lists these two to a row.
 */
namespace Printer.Objects
{
    /// <summary>
    /// 付款方式
    /// </summary>
    /// <IsCode>N</IsCode>
    public class PayStyle
    {
        #region 属性

        private string payName = "";
        /// <summary>
        /// 支付方式
        /// </summary>
        /// <IsCode>N</IsCode>        
        public string PayName
        {
            get { return payName; }
            set { payName = value; }
        }

        private double payNumber;
        /// <summary>
        /// 结算数值
        /// </summary>
        /// <IsCode>N</IsCode>        
        public double PayNumber
        {
            get { return payNumber; }
            set { payNumber = value; }
        }

        private double payRate;
        /// <summary>
        /// 汇率
        /// </summary>
        /// <IsCode>N</IsCode>        
        public double PayRate
        {
            get { return payRate; }
            set { payRate = value; }
        }

        private double payReal;
        /// <summary>
        /// 实际支付
        /// </summary>
        /// <IsCode>N</IsCode>        
        public double PayReal
        {
            get { return payReal; }
            set { payReal = value; }
        }
        #endregion

        #region ctor
        public PayStyle(string payName, double payNumber, double payRate)
        {
            this.payName = payName;
            this.payNumber = payNumber;
            this.payRate = payRate;
            // PayReal is computed only here, so setting PayNumber or PayRate afterwards leaves it
            // unchanged; e.g. 100 at rate 0.8 gives 80. On the printed bill, any rate other than
            // exactly 1 adds "(折现)".
            payReal = this.payNumber*this.payRate;
        }
        #endregion
    }
}
