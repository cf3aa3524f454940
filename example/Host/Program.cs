using System;
using System.Data;
using ECookBookStandard;
using IECookBook;
using Printer;

namespace Host
{
    /// <summary>
    /// The handheld service's part: creates DirectPrint as an IBusiness, calls the member that the
    /// command line names with the arguments given, and prints what comes back.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            IBusiness business = new DirectPrint();
            switch (args.Length > 0 ? args[0] : "")
            {
                case "CheckUser":
                    Console.WriteLine(business.CheckUser(args[1], args[2]));
                    break;
                case "GetDesk":
                    Write(business.GetDesk());
                    break;
                case "GetDeskType":
                    Write(business.GetDeskType());
                    break;
                case "GetUser":
                    Write(business.GetUser());
                    break;
                case "Order":
                    business.Order(args[1], args[2], args[3], args[4], args[5]);
                    // The printer workers never end by themselves: wait for the slips, then exit.
                    JobPrint.GetSingleInstance().WaitUntilSent();
                    Console.WriteLine("sent");
                    break;
                default:
                    Console.Error.WriteLine("usage: Host CheckUser userid password | GetDesk | GetDeskType | GetUser | Order tableId deskId userId personnumber menus");
                    Environment.Exit(2);
                    break;
            }
            Environment.Exit(0);
        }

        private static void Write(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataColumn column in table.Columns)
                {
                    Console.Write(column.ColumnName + "\t");
                }
                Console.WriteLine();
                foreach (DataRow row in table.Rows)
                {
                    Console.WriteLine(string.Join("\t", row.ItemArray));
                }
            }
        }
    }
}
