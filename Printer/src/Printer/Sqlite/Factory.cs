/*
 * Builds and caches printer objects per printer id, loading each from its database settings row on
 * first request. GetPrint parses the id, stores the row in PrintInfo for GetPrintInfo, derives a
 * type__ip__port identity, and reuses an existing printer object when another id already has the
 * same identity, so ids that point at one device share one object. GetPrinterIdByIdentify searches
 * that cache the other way, from identity back to an id.
 */
using System;
using System.Collections;
using LibDal;
using System.Data;

namespace Printer.Printer.Sqlite
{
    public static class Factory
    {
        /// <summary>
        /// Maps printer id strings to BasePrinter objects; several ids may hold the same object.
        /// </summary>
        private static Hashtable PrintCollections = new Hashtable();
        private static Hashtable PrintByPhysicsCollections = new Hashtable();
        /// <summary>
        /// Maps printer id to its settings DataRow; filled only by GetPrint, and only when a row is
        /// found.
        /// </summary>
        private static Hashtable PrintInfo = new Hashtable();
        /// <summary>
        /// 通过id 从打印机信息表获取特定字段信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetPrintInfo(string id, string field)
        {
            // Stays empty when the id was never loaded by GetPrint or had no row; a missing column
            // throws, and the catch also turns that into an empty string.
            string result = "";
            try
            {
                if (PrintInfo.Contains(id))
                {
                    result = ((DataRow)PrintInfo[id])[field].ToString();
                }
            }
            catch (Exception)
            {
                return "";
            }
            return result;
        }
        /// <summary>
        /// 根据物理地址 获取网络打印机id
        /// </summary>
        /// <param name="identity"></param>
        /// <returns></returns>
        public static String GetPrinterIdByIdentify(String identity)
        {
            String key ;
            BasePrinter printer;
            foreach(DictionaryEntry entry in PrintCollections)
            {
                key = entry.Key.ToString();
                printer = (BasePrinter)entry.Value;
                // Returns the first match in Hashtable order, which is unspecified, so when
                // several ids share one printer any of them may come back; an empty string means
                // no match.
                if (identity == printer.Identity)
                {
                    return key;
                }
            }
            return "";
        }

        /// <summary>
        /// 初始化Print对象
        /// </summary>
        /// <param name="id">打印机ID</param>
        /// <returns></returns>
        public static BasePrinter GetPrint(String id)
        {
            if (!PrintCollections.Contains(id))
            {
                // int.Parse throws on a non-numeric id, and nothing here catches that exception.
                DataTable result = Menu.GetPrinterSettingById(int.Parse(id)).Tables[0];
                if (result != null && result.Rows.Count > 0)
                {
                    PrintInfo[id] = result.Rows[0];
                    String printerType = result.Rows[0]["printerdevice"].ToString();
                    String printerAddress = result.Rows[0]["printeraddress"].ToString();

                    String ip = "";
                    String port = "";
                    // For example "host:9100" gives ip "host" and port "9100", while "host" alone
                    // falls back to the configured default port; anything after a second colon is
                    // ignored.
                    String[] addressParts = printerAddress.Split(':');
                    ip = addressParts[0];
                    if (addressParts.Length > 1)
                    {
                        port = addressParts[1];
                    }
                    else
                    {
                        port = Config.Configure.DEFAULTPRINTPORT; 
                    }
                    // For example GP5890X3__host__9100; GetPrinterIdByIdentify and the loop below
                    // compare against this exact string.
                    String identity =printerType + "__" +ip + "__" + port;
                    bool added = false;
                    foreach (DictionaryEntry entry in PrintCollections)
                    {
                        BasePrinter printer = (BasePrinter)entry.Value;
                        if (identity == printer.Identity)
                        {
                            PrintCollections.Add(id, printer);
                            added = true;
                            break;
                        }
                    }
                    if (!added)
                    {
                        // The device text must equal an enum name exactly; any other value,
                        // including empty, gives a NOPRINT that still carries the computed
                        // identity.
                        if (printerType == PrinterType.GP5890X3.ToString())
                        {
                            GP5890X3 g = new GP5890X3(ip, port);
                            g.Identity = identity;
                            PrintCollections.Add(id, g);
                        }
                        else if (printerType == PrinterType.POS58N.ToString())
                        {
                            POS58N p = new POS58N(ip, port);
                            p.Identity = identity;
                            PrintCollections.Add(id, p);
                        }
                        else
                        {
                            NOPRINT n = new NOPRINT();
                            n.Identity = identity;
                            PrintCollections.Add(id, n);
                        }
                    }
                }
                else
                {
                    // With no settings row, a NOPRINT with its default identity is cached, so
                    // later calls for this id never query the database again.
                    PrintCollections.Add(id, new NOPRINT());
                }
            }
            return (BasePrinter)PrintCollections[id];
        }
    }
}
