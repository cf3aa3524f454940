using System;
using System.Collections;
using System.Collections.Generic;
using Printer.Objects;

namespace Printer
{
    /// <summary>
    /// 打印类
    /// </summary>
    /// <IsCode>N</IsCode>
    public class Print
    {
        /// <summary>
        /// 账单打印
        /// </summary>
        /// <param name="fromName">服务员</param>
        /// <param name="menuStr">菜单</param>
        public static void PrintBillOrder(string fromName, string menuStr)
        {
            // Any failure is logged below and thrown on to the caller; a record that fails to parse
            // stops the order before any slip is queued. Empty records, such as after a trailing
            // '#', are skipped.
            try
            {
                string[] menus = menuStr.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
                string printlocal, menuname, unit, printerId;
                string[] fields;
                string printname = "";
                Hashtable menusByPrinter = new Hashtable();
                foreach (string menu in menus)
                {
                    // Each '#' record needs at least seven '|' fields: [1] name, [2] unit, [3]
                    // times [4] gives the line total, [5] must be "1" to print, [6] is the printer
                    // key. A short record throws.
                    fields = menu.Split(new[] {'|'});
                    printlocal = fields[5];
                    //当premenu为“是”时进行账单打印
                    if (printlocal == "1")
                    {
                        menuname = fields[1];
                        unit = fields[2];
                        printname = fields[6];
                        // Records are grouped by printer key so each printer gets one slip.
                        if (!menusByPrinter.Contains(printname))
                        {
                            menusByPrinter[printname] = new List<CookMenu>();
                        }
                        // double.Parse follows the current culture. For example, "12.5" and "2"
                        // give 25, printed as "25".
                        double lineTotal = double.Parse(fields[3])*double.Parse(fields[4]);
                        //输出整数时，去除小数点及后面数据，如果不是整数，则最多保留一位小数点
                        CookMenu c = new CookMenu(menuname, unit, GenNumber(fields[4]), GenNumber(lineTotal.ToString()));
                        (menusByPrinter[printname] as List<CookMenu>).Add(c);
                    }
                }
                // Hashtable order is unspecified, so printers receive their jobs in no fixed
                // order.
                foreach (DictionaryEntry de in menusByPrinter)
                {
                    printerId = de.Key.ToString();
                    List<CookMenu> list = (List<CookMenu>) de.Value;
                    // fromName fills BillOrder's table-name slot, which PrintOrder prints in the
                    // closing 【】 line.
                    JobPrint.GetSingleInstance().AddJob(printerId, new Printer.PrintObject(Printer.PrintType.BILLORDER,
                         new BillOrder(SynoDex.DAL.Factory.GetSetting().GetHotelName(), fromName, list)));
                }
            }
            catch (Exception ex)
            {
                Log.GetLog().LogEvent("Error:" + ex.Message);
                throw;
            }
        }

        //输出整数时，去除小数点及后面数据，如果不是整数，则最多保留一位小数点
        public static string GenNumber(string number)
        {
            string formatted = "";
            double forPrint = double.Parse(number);
            // Whole values lose the decimal point and others round to one place: "3.0" gives "3"
            // and "2.36" gives "2.4". "7.04" rounds to 7 and prints "7". Non-numeric input throws.
            if (forPrint != Math.Round(forPrint, 0))
            {
                formatted = Math.Round(forPrint, 1).ToString();
            }
            else
            {
                formatted = Math.Round(forPrint, 0).ToString();
            }
            return formatted;
        }
    }
}
