/*
 * Runs one table visit through the SynoDex DAL and prints each result. It opens table A01, changes
 * the counts of dishes 1 and 2, confirms them, and pays. It then reads back the sale, its items
 * and the last consumption. The sale id returned by GetLastSaleIdByTableId is what the two sale
 * lookups use.
 */
using System;
using System.Data;
using SynoDex.DAL;
using SynoDex.DAL.Common;
using SynoDex.DAL.Objects;

namespace DalExample
{
    /// <summary>
    /// Opens table A01, orders dishes 1 and 2, confirms them and checks out with cash through
    /// SynoDex.DAL.Factory and Common.Command, printing what each call returns.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Table table = Factory.GetTable();
            Console.WriteLine("AddTableInfo: " + table.AddTableInfo("A01", 4, "w01", "", "", "u01", "王先生"));
            Console.WriteLine("GetTableCurrentStateById: " + table.GetTableCurrentStateById("A01"));
            Console.WriteLine("ChangeNumber 1: " + Command.ChangeNumber("A01", "-1", "1", "1", "0", "-1"));
            Console.WriteLine("ChangeNumber 2: " + Command.ChangeNumber("A01", "-1", "2", "1", "0", "-1"));
            DataTable ensured;
            // Ensure returns its table through the out parameter, and Write prints it next.
            Console.WriteLine("Ensure: " + Command.Ensure("A01", out ensured));
            Write(ensured);
            Console.WriteLine("Pay: " + table.Pay("A01", "", "XJ_100", "u01"));
            string saleId = table.GetLastSaleIdByTableId("A01");
            Console.WriteLine("GetLastSaleIdByTableId: " + saleId);
            Write(table.GetSaleById(saleId));
            Write(table.GetSaleItemById(saleId));
            Write(table.GetLastConsumeByTableid("A01"));
        }

        /// <summary>
        /// Prints the column names tab-separated on one line, then one tab-separated line per row.
        /// A null table throws at table.Columns.
        /// </summary>
        private static void Write(DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                Console.Write(column.ColumnName + "\t");
            }
            Console.WriteLine();
            foreach (DataRow row in table.Rows)
            {
                // string.Join calls ToString on each item, so a DBNull or null value prints as an
                // empty field. For example, a row holding 1, DBNull and "A01" prints as
                // "1\t\tA01".
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
        }
    }
}
