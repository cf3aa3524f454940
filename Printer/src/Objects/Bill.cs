/*
 * Holds one settled bill for printing: header text, bill number, money amounts as doubles, member
 * details as strings, and the lists of ordered dishes and payment entries. It only stores values
 * and computes nothing from them, so the caller must keep total, rebate, paid amount and change
 * consistent.
 */
using System;
using System.Collections.Generic;

namespace Printer.Objects
{
    public class Bill : BaseData
    {
        private string header;
        private string billId;
        private double total;
        private double rebate;
        private double paymoney;
        private double givechange;

        private string member;
        private string memberlevel;
        /// <summary>
        /// Rebate rate and integral are kept as preformatted text, unlike the double amounts above.
        /// </summary>
        private string rebaterate;
        private string integral;

        /// <summary>
        /// Both lists are null after the parameterless constructor and empty after the ten-argument
        /// one.
        /// </summary>
        private List<CookMenu> items;
        private List<PayStyle> pays;

        public string Header
        {
            get { return header; }
            set { header = value; }
        }

        public string BillId
        {
            get { return billId; }
            set { billId = value; }
        }

        public double Total
        {
            get { return total; }
            set { total = value; }
        }

        public double Rebate
        {
            get { return rebate; }
            set { rebate = value; }
        }

        public double Paymoney
        {
            get { return paymoney; }
            set { paymoney = value; }
        }

        public double Givechange
        {
            get { return givechange; }
            set { givechange = value; }
        }

        public String Member
        {
            get { return member; }
            set { member = value; }
        }

        public String Memberlevel
        {
            get { return memberlevel; }
            set { memberlevel = value; }
        }

        public String Rebaterate
        {
            get { return rebaterate; }
            set { rebaterate = value; }
        }

        public String Integral
        {
            get { return integral; }
            set { integral = value; }
        }

        public List<CookMenu> Items
        {
            get { return items; }
            set { items = value; }
        }

        public List<PayStyle> Pays
        {
            get { return pays; }
            set { pays = value; }
        }

        /// <summary>
        /// Leaves every field at its default, so Items and Pays stay null until they are set.
        /// </summary>
        public Bill() { }

        /// <summary>
        /// Chains to the full constructor with fresh empty lists, so callers can add dishes and
        /// payments through Items and Pays right away.
        /// </summary>
        public Bill(string header, string billId, double total, double rebate, double paymoney,
            double givechange,String member,String memberlevel, String rebaterate, String integral)
            : this(header, billId, total, rebate, paymoney, givechange,member,memberlevel,rebaterate,integral,new List<CookMenu>(),new List<PayStyle>())
        {
        }

        public Bill(string header, string billId, double total, double rebate, double paymoney,
            double givechange, String member, String memberlevel, String rebaterate, String integral,List<CookMenu> items, List<PayStyle> pays)
        {
            this.header = header;
            this.billId = billId;
            this.total = total;
            this.rebate = rebate;
            this.paymoney = paymoney;
            this.givechange = givechange;
            this.member = member;
            this.memberlevel = memberlevel;
            this.rebaterate = rebaterate;
            this.integral = integral;
            // The list references are stored as given, not copied, so later changes made through
            // the caller's lists show up in this bill.
            this.items = items;
            this.pays = pays;
        }

    }
}
