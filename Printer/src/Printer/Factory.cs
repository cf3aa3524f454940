/*
 * Resolves a printer id to a cached BasePrinter built from that id's PRINTER system option row. In
 * that row, reserve2 names the model and reserve1 holds "host" or "host:port". The first GetPrint
 * call for an id loads the row, keeps it for GetPrintInfo, and builds or reuses a driver; later
 * calls return the cached one. Ids with the same model, host and port share one driver object.
 * Unknown models and ids with no row get a NOPRINT.
 */
using System;
using System.Collections;
using System.Data;

namespace Printer.Printer
{
    /// <summary>
    /// Summary description for Factory.
    /// </summary>
    /// <IsCode>N</IsCode>
    public static class Factory
    {
        /// <summary>
        /// Maps printer id to driver; several ids may point to the same driver instance.
        /// </summary>
        static Hashtable PrintCollections = new Hashtable();
        static Hashtable PrintByPhysicsCollections = new Hashtable();
        /// <summary>
        /// Maps printer id to its option row; filled only by GetPrint.
        /// </summary>
        static Hashtable PrintInfo = new Hashtable();

        /// <summary>
        /// 获取打印机详细信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetPrintInfo(string id, string field)
        {
            // Yields the empty string when the id has not been loaded yet, or when reading the
            // field throws, e.g. for a column that does not exist.
            string result = "";
            try
            {
                if (PrintInfo.Contains(id))
                {
                    result = ((DataRow) PrintInfo[id])[field].ToString();
                }
            }
            catch (Exception)
            {
                return result;
            }
            return result;
        }

        public static string GetPrinterIdByIdentify(string identity)
        {
            // Returns the first match in hashtable order, which is not fixed when several ids
            // share a driver. Returns "" when nothing matches.
            foreach (DictionaryEntry de in PrintCollections)
            {
                var key = de.Key.ToString();
                var p = ((BasePrinter) de.Value);
                if (identity == p.Identity) return key;
            }
            return "";
        }


        public static BasePrinter GetPrint(string id)
        {
            if (!PrintCollections.Contains(id))
            {
                // Runs only on the first request for an id. The result, even a NOPRINT, stays
                // cached in the static table, so later option changes for that id are not picked
                // up.
                DataTable dt = SynoDex.DAL.Factory.GetSystemOption()
                    .GetSystemOptionByOptionCode(SynoDex.DAL.Objects.Eoption.PRINTER, id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    PrintInfo[id] = dt.Rows[0];
                    string printType = dt.Rows[0]["reserve2"].ToString();
                    string printerAddress = dt.Rows[0]["reserve1"].ToString();
                    string serverIp = "127.0.0.1";
                    string serverPort;
                    // With no colon, the whole address is the host and the configured default port
                    // is used. "host:port" is split instead, and anything after a second colon is
                    // dropped.
                    if (printerAddress.IndexOf(":") < 0)
                    {
                        serverIp = printerAddress;
                        serverPort = Config.Configure.DEFAULTPRINTPORT;
                    }
                    else
                    {
                        string[] addressParts = printerAddress.Split(':');
                        serverIp = addressParts[0];
                        serverPort = addressParts[1];
                    }
                    // Same "model__host__port" form as the drivers build themselves; equal strings
                    // mean the same physical printer.
                    string identity = printType + "__" + serverIp + "__" + serverPort;

                    bool isContain = false;
                    foreach (DictionaryEntry de in PrintCollections)
                    {
                        var p = ((BasePrinter) de.Value);
                        if (identity == p.Identity)
                        {
                            // The new id is mapped to the existing driver, so both ids share one
                            // connection.
                            PrintCollections.Add(id, p);
                            isContain = true;
                            break;
                        }
                    }

                    if (isContain) return ((BasePrinter) PrintCollections[id]);
                    switch (printType)
                    {
                        case "GP5890X3":
                            GP5890X3 gp = new GP5890X3(serverIp, serverPort);
                            gp.Identity = identity;
                            PrintCollections.Add(id, gp);
                            break;
                        case "POS58N":
                            POS58N pos = new POS58N(serverIp, serverPort);
                            pos.Identity = identity;
                            PrintCollections.Add(id, pos);
                            break;
                        // An unknown model still gets the identity, so another id with the same
                        // address reuses this NOPRINT.
                        default:
                            NOPRINT noPrint = new NOPRINT();
                            noPrint.Identity = identity;
                            PrintCollections.Add(id, noPrint);
                            break;
                    }
                }
                else
                {
                    // When there is no row, the NOPRINT gets no Identity and no PrintInfo entry,
                    // so GetPrintInfo returns "" for this id.
                    PrintCollections.Add(id, new NOPRINT());
                }
            }

            return ((BasePrinter) PrintCollections[id]);
        }
    }
}
