/*
 * Builds the documents for PrintBill, PrintBillList, PrintOrder and PrintCodebar as fixed-width
 * text lines and writes them, together with fixed control byte sequences, straight to the TCP
 * socket opened in the constructor. Column widths are byte counts fitted by Utility.SnapString.
 * Rows add up to 32 bytes, the width of the dashed separators: 18+2+6+2+4 for items and 16+1+15
 * for paired fields. Each print method returns true only when every Send succeeds. A
 * SocketException makes it call ConntectPrinter before returning false, and any other exception
 * just returns false. JobPrint then retries the job, sending it again from its first byte.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using Printer.Objects;
using Printer.Config;

namespace Printer.Printer
{
    class POS58N : BasePrinter
    {
        private string PrinterName = "";

        public POS58N(string serverIp,string serverPort):base(PrinterType.POS58N)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            // Identity joins type, IP and port, so two POS58N objects for the same address share
            // one queue and one worker in JobPrint.
            Identity = PrinterType.POS58N.ToString() + "__" + serverIp + "__" + serverPort;
            try
            {
                 // A failed connect is swallowed and leaves printerState as it was; unlike
                 // ConntectPrinter, this sets no keep-alive values.
                 clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                clientSocket.Connect(new IPEndPoint(IPAddress.Parse(serverIp), int.Parse(serverPort)));
                printerState = PrinterState.NORMAL;
            }
            catch
            {
                
            }
        }

        public override bool PrintBill(Bill bill)
        {
            byte[] bytes;

            try
            {
                bool lingerEnabled = clientSocket.LingerState.Enabled;

                // Every document opens with these three two-byte sequences; PrintBillList and
                // PrintOrder send the same ones.
                bytes=new byte[2];
                bytes[0] =27;
                bytes[1] =64;
                clientSocket.Send(bytes);

                bytes = new byte[2];
                bytes[0] = 28;
                bytes[1] = 38;
                clientSocket.Send(bytes);

                bytes = new byte[2];
                bytes[0] = 27;
                bytes[1] = 14;
                clientSocket.Send(bytes);

                // The header goes out as given, with no width limit, followed by the byte 10 that
                // ends each line in this class.
                bytes = Encoding.Default.GetBytes(bill.Header);
                clientSocket.Send(bytes);
                clientSocket.Send(new byte[1] { 10 });

                string tmpString = "";

                // The column titles fill 18, 2, 6, 2 and 4 bytes, 32 in all.
                tmpString = Utility.SnapString("名称", 18);
                tmpString += "  ";
                tmpString += Utility.SnapString("数量", 6);
                tmpString += "  ";
                tmpString += Utility.SnapString("金额", 4);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));
                clientSocket.Send(new byte[1] { 10 });

                foreach (CookMenu item in bill.Items)
                {
                    tmpString = Utility.SnapString(item.MenuName, 18);

                    // A name that fits in 18 bytes comes back padded and equals the name after
                    // Trim. A longer name comes back cut with dots and so differs, which sends it
                    // down the wrapping path.
                    if (tmpString.Trim() != item.MenuName.Trim())
                    {
                        // The long name gets a line of its own, up to 30 bytes without dots. With
                        // a 40-character ASCII name, characters 0 to 29 print here, and characters
                        // 30 to 39, padded to 18 bytes, start the item row.
                        tmpString = Utility.SnapString(item.MenuName, 30, false);
                        clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                        clientSocket.Send(new byte[1] { 10 });

                        // realLength counts the characters of the padded result, so it is at least
                        // the name's length whenever the name fits in 30 bytes; the item row then
                        // starts with 18 spaces.
                        int realLength = tmpString.Length;

                        tmpString = "";

                        if (item.MenuName.Length > realLength)
                        {
                            tmpString = Utility.SnapString(item.MenuName.Substring(realLength), 18);
                        }
                        else
                        {
                            tmpString = "                  ";
                        }
                    }

                    tmpString += "  ";
                    // The quantity column is Number followed by Unit in 6 bytes; Price gets 4
                    // bytes, and longer values are cut and end in dots.
                    tmpString += Utility.SnapString(item.Number + item.Unit, 6);
                    tmpString += "  ";
                    tmpString += Utility.SnapString(item.Price, 4);

                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });
                }
                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));

                // Amounts print rounded to whole units by the "0" format, so 12.6 prints as 13.
                tmpString = Utility.SnapString("应收:" + bill.Total.ToString("0"), 16);
                tmpString += " ";
                tmpString += Utility.SnapString("优惠:" + bill.Rebate.ToString("0"), 15);
                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                tmpString = Utility.SnapString("实收:" + bill.Paymoney.ToString("0"), 16);
                tmpString += " ";
                tmpString += Utility.SnapString("找零:" + bill.Givechange.ToString("0"),15);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                clientSocket.Send(Encoding.Default.GetBytes("---------------其中-------------"));
                // Payments go two per line: 16 bytes on the left, then a space and 15 bytes on the
                // right. A line is sent after each odd index or after the last payment, so three
                // payments make one full line and one half line.
                for (int i = 0; i < bill.Pays.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        tmpString = "";
                    }
                    else {
                        tmpString += " ";
                    }

                    // A payment whose PayRate is not 1 gets the "(折现)" marker.
                    tmpString += Utility.SnapString(bill.Pays[i].PayName + ":" + bill.Pays[i].PayReal.ToString("0") + (bill.Pays[i].PayRate != 1 ? "(折现)" : ""), i % 2 == 0 ? 16 : 15);

                    if (i % 2 == 1 || i == bill.Pays.Count-1)
                    {
                        clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                        clientSocket.Send(new byte[1] { 10 });
                    }
                }

                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));
                // The two member lines appear only when Member is non-empty.
                if (bill.Member != "")
                {
                    tmpString = Utility.SnapString("会员:" + bill.Member, 16);
                    tmpString += " ";
                    tmpString += Utility.SnapString("级别:" + bill.Memberlevel, 15);

                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });

                    tmpString = Utility.SnapString("折扣:" + bill.Rebaterate + "%", 16);
                    tmpString += " ";
                    tmpString += Utility.SnapString("积分:" + bill.Integral, 15);

                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });

                }
                // The bill number and the closing message are each fitted to the full 32 bytes.
                tmpString = Utility.SnapString("单号:" + bill.BillId, 32);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });
                tmpString = Utility.SnapString("谢谢您的惠顾，欢迎下次光临！", 32);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                // Every document ends with a three-byte sequence; PrintBillList and PrintOrder end
                // with this same one.
                clientSocket.Send(new byte[3] { 27, 74, 127 });

                return true;
            }
            catch (SocketException)
            {
                // ConntectPrinter reuses the existing socket object and connects only if it is not
                // connected; this job still counts as failed.
                ConntectPrinter();
                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends nothing: it returns true when reading the socket's linger option succeeds, and
        /// otherwise false, calling ConntectPrinter first after a SocketException.
        /// </summary>
        public override bool PrintServing(string printerName)
        {
            try
            {
                bool lingerEnabled = clientSocket.LingerState.Enabled;
                return true;
            }
            catch (SocketException)
            {
                ConntectPrinter();
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool PrintCodebar(CookBar cookbar)
        {
            try
            {
                bool lingerEnabled = clientSocket.LingerState.Enabled;

                clientSocket.Send(new byte[3] { 29, 104, 162 });

                // Characters outside ASCII become "?" bytes in the barcode, while the text line
                // below uses Encoding.Default.
                byte[] codeBytes = Encoding.ASCII.GetBytes(cookbar.CodeNumber);
                // this is b/w barcode printing

                byte[] blk = new byte[17];
                // blk holds 4 fixed bytes and then 13 code slots; a shorter code leaves the
                // remaining slots as zero bytes, and a longer one is cut. For example, "12345"
                // fills slots 4 to 8 and leaves 9 to 16 at zero.
                blk[0] = 29;
                blk[1] = 107;
                blk[2] = 67;
                blk[3] = 13;

                for (int i = 0; i < codeBytes.Length && i<13; i++)
                {
                    blk[i + 4] = codeBytes[i];
                
                }
                clientSocket.Send(blk);
                //end barcode
                clientSocket.Send(Encoding.Default.GetBytes(cookbar.CodeNumber));
                clientSocket.Send(new byte[1] { 10 });

                //Font A 12x24
                //Font B 9x17
                //Font C 9x24
                clientSocket.Send(new byte[3] { 27, 33, 16 });

                // The first line is the name in 22 bytes plus CookNumber in 6, 28 bytes in all;
                // the second line is the table in 22 bytes plus the time as HH:mm in 5.
                string tmpStr = Utility.SnapString(cookbar.CookName, 22);
                tmpStr += Utility.SnapString(cookbar.CookNumber, 6);
                clientSocket.Send(Encoding.Default.GetBytes(tmpStr));
                clientSocket.Send(new byte[1] { 10 });

                // The same three-byte sequence sent before the first line is sent again before the
                // table line.
                clientSocket.Send(new byte[3] { 27, 33, 16 });

                tmpStr = Utility.SnapString(cookbar.TableName, 22);
                tmpStr += Utility.SnapString(DateTime.Now.ToString("HH:mm"), 5);
                clientSocket.Send(Encoding.Default.GetBytes(tmpStr));
                clientSocket.Send(new byte[1] { 10 });
                clientSocket.Send(new byte[3] { 29, 33, 0 });

                clientSocket.Send(new byte[3] { 27, 74, 255 });

                return true;
            }
            catch (SocketException)
            {
                ConntectPrinter();
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same opening and item table as PrintBill, but a different footer: total and
        /// Payable share a line, the discount line appears only when Rebate is not 0, the member
        /// lines show no points, and there is no payment breakdown or closing message.
        /// </summary>
        public override bool PrintBillList(BillList bill)
        {
            byte[] bytes;

            try
            {
                bool lingerEnabled = clientSocket.LingerState.Enabled;

                bytes = new byte[2];
                bytes[0] = 27;
                bytes[1] = 64;
                clientSocket.Send(bytes);

                bytes = new byte[2];
                bytes[0] = 28;
                bytes[1] = 38;
                clientSocket.Send(bytes);

                bytes = new byte[2];
                bytes[0] = 27;
                bytes[1] = 14;
                clientSocket.Send(bytes);

                bytes = Encoding.Default.GetBytes(bill.Header);
                clientSocket.Send(bytes);
                clientSocket.Send(new byte[1] { 10 });

                string tmpString = "";

                tmpString = Utility.SnapString("名称", 18);
                tmpString += "  ";
                tmpString += Utility.SnapString("数量", 6);
                tmpString += "  ";
                tmpString += Utility.SnapString("金额", 4);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));
                clientSocket.Send(new byte[1] { 10 });

                foreach (CookMenu item in bill.Items)
                {
                    tmpString = Utility.SnapString(item.MenuName, 18);

                    if (tmpString.Trim() != item.MenuName.Trim())
                    {
                        tmpString = Utility.SnapString(item.MenuName, 30, false);
                        clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                        clientSocket.Send(new byte[1] { 10 });

                        int realLength = tmpString.Length;

                        tmpString = "";

                        if (item.MenuName.Length > realLength)
                        {
                            tmpString = Utility.SnapString(item.MenuName.Substring(realLength), 18);
                        }
                        else
                        {
                            tmpString = "                  ";
                        }
                    }

                    tmpString += "  ";
                    tmpString += Utility.SnapString(item.Number + item.Unit, 6);
                    tmpString += "  ";
                    tmpString += Utility.SnapString(item.Price, 4);
                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });
                }

                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));

                // The right half here is Payable rather than Paymoney, and there is no change
                // field.
                tmpString = Utility.SnapString("合计:" + bill.Total.ToString("0"), 16);
                tmpString += " ";
                tmpString += Utility.SnapString("实收:" + bill.Payable.ToString("0"), 15);
                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                if (bill.Rebate != 0)
                {
                    tmpString = Utility.SnapString("优惠:" + bill.Rebate.ToString("0"), 16);

                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });
                }
                string tmpBillString = "";

                if (bill.Member != "")
                {
                    tmpString = Utility.SnapString("会员:" + bill.Member, 16);
                    tmpString += " ";
                    tmpString += Utility.SnapString("级别:" + bill.Memberlevel, 15);

                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });

                    tmpString = Utility.SnapString("折扣:" + bill.Rebaterate + "%", 16);
                    // The discount line has only its left half: 16 bytes plus a space.
                    tmpString += " ";

                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });
                    // The bill number prints only for members and joins the table name on the last
                    // line; with Member empty and TableName "A1", that line is "[A1]" padded to 32
                    // bytes.
                    tmpBillString = "单号:" + bill.BillId;
                }

                tmpString = Utility.SnapString(tmpBillString + "[" + bill.TableName + "]", 32);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                clientSocket.Send(new byte[3] { 27, 74, 127 });

                return true;
            }
            catch (SocketException)
            {
                ConntectPrinter();
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same opening and item table as PrintBill, closed by one line with the table
        /// name and the current time instead of totals.
        /// </summary>
        public override bool PrintOrder(BillOrder bill)
        {
            byte[] bytes;

            try
            {
                bool lingerEnabled = clientSocket.LingerState.Enabled;

                bytes = new byte[2];
                bytes[0] = 27;
                bytes[1] = 64;
                clientSocket.Send(bytes);

                bytes = new byte[2];
                bytes[0] = 28;
                bytes[1] = 38;
                clientSocket.Send(bytes);

                bytes = new byte[2];
                bytes[0] = 27;
                bytes[1] = 14;
                clientSocket.Send(bytes);

                bytes = Encoding.Default.GetBytes(bill.Header);
                clientSocket.Send(bytes);
                clientSocket.Send(new byte[1] { 10 });

                string tmpString = "";

                tmpString = Utility.SnapString("名称", 18);
                tmpString += "  ";
                tmpString += Utility.SnapString("数量", 6);
                tmpString += "  ";
                tmpString += Utility.SnapString("金额", 4);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));
                clientSocket.Send(new byte[1] { 10 });

                foreach (CookMenu item in bill.Items)
                {
                    tmpString = Utility.SnapString(item.MenuName, 18);

                    if (tmpString.Trim() != item.MenuName.Trim())
                    {
                        tmpString = Utility.SnapString(item.MenuName, 30, false);
                        clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                        clientSocket.Send(new byte[1] { 10 });

                        int realLength = tmpString.Length;

                        tmpString = "";

                        if (item.MenuName.Length > realLength)
                        {
                            tmpString = Utility.SnapString(item.MenuName.Substring(realLength), 18);
                        }
                        else
                        {
                            tmpString = "                  ";
                        }
                    }

                    tmpString += "  ";
                    tmpString += Utility.SnapString(item.Number + item.Unit, 6);
                    tmpString += "  ";
                    tmpString += Utility.SnapString(item.Price, 4);
                    clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                    clientSocket.Send(new byte[1] { 10 });
                }
                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));

                // For example, TableName "A1" gives "[A1] " plus the 14 characters of MM-dd
                // HH:mm:ss, 19 bytes in all, padded to 32.
                tmpString = Utility.SnapString("[" + bill.TableName + "] " + DateTime.Now.ToString("MM-dd HH:mm:ss"), 32);

                clientSocket.Send(Encoding.Default.GetBytes(tmpString));
                clientSocket.Send(new byte[1] { 10 });

                clientSocket.Send(new byte[3] { 27, 74, 127 });

                return true;
            }
            catch (SocketException)
            {
                ConntectPrinter();
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
