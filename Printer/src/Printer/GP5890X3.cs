/*
 * Drives one network receipt printer by writing ESC/POS-style command bytes, and text encoded with
 * Encoding.Default, to clientSocket; the socket, address and ConntectPrinter/DisconnectPrinter
 * come from BasePrinter. PrintBill, PrintBillList and PrintOrder follow one shape: connect, print
 * an enlarged centred header, a column title, a 32-dash rule and each dish, then their own footer,
 * feed paper and disconnect. PrintCodebar prints a barcode slip and leaves the link open. Each
 * method returns false on any exception, and most reconnect after a SocketException. PrintServing
 * prints nothing.
 */
using System;
using System.Net.Sockets;
using System.Text;
using Printer.Objects;

namespace Printer.Printer
{

    /// <summary>
    /// Summary description for GP5890X3.
    /// </summary>
    /// <IsCode>N</IsCode>
    public class GP5890X3 : BasePrinter
    {
        /// <summary>
        /// Connects at once, so creating the object opens the link. Factory then sets Identity
        /// again from the model string it read, so both forms must match for drivers to be shared.
        /// </summary>
        public GP5890X3(string serverIp, string serverPort):base(PrinterType.GP5890X3)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            this.Identity = PrinterType.GP5890X3 + "__" + serverIp + "__" + serverPort;
            ConntectPrinter();
        }

        #region 打印功能
        /// <summary>
        /// 打印菜单
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public override bool PrintServing(string printerName)
        {
            // Reading LingerState only probes the socket, which throws if it is unusable.
            // printerName is not used.
            try
            {
                //To check the connection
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

        /// <summary>
        /// 打印账单
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public override bool PrintBill(Bill bill)
        {
            try
            {
                // Connects first, since every earlier bill, bill list or order slip ended by
                // disconnecting.
                ConntectPrinter();

                //To check the connection
                bool lingerEnabled = clientSocket.LingerState.Enabled;
                //send data 
                //居中
                clientSocket.Send(new byte[] {0x1B, 0x61, 49});
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //8X8
                clientSocket.Send(new byte[] {0x1B, 0x21, 8});
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //店名
                byte[] op = Encoding.Default.GetBytes(bill.Header);
                //4X4
                clientSocket.Send(new byte[] {0x1D, 0x21, 16});
                //回车
                clientSocket.Send(new byte[] {0x0A});

                // The header bytes were encoded earlier but are sent here, after the size command
                // and a line feed, so only the header is enlarged; the GS ! 0 below resets the
                // size.
                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //3X3
                clientSocket.Send(new byte[] {0x1D, 0x21, 0});
                //标题
                var title = "";
                // Column widths 18 + 2 + 6 + 2 + 4 add up to 32 characters, the same width as the
                // dash rules.
                title = Utility.SnapString("名称", 18) + "  ";
                title += Utility.SnapString("数量", 6) + "  ";
                title += Utility.SnapString("金额", 4);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //8X8
                clientSocket.Send(new byte[] {0x1B, 0x21, 0});
                //空格
                op = Encoding.Default.GetBytes("--------------------------------");
                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});
                // A name that survives the 18-column cut prints on one row with its quantity and
                // amount. Otherwise up to 30 columns of it go on a row of their own. The next row
                // then starts with the rest of the name cut to 18 columns, or with 18 spaces when
                // nothing is left, so quantity and amount stay aligned.
                foreach (var c in bill.Items)
                {
                    title = Utility.SnapString(c.MenuName, 18);
                    if (title.Trim() != c.MenuName.Trim())
                    {
                        title = Utility.SnapString(c.MenuName, 30, false);
                        clientSocket.Send(Encoding.Default.GetBytes(title));
                        //回车
                        clientSocket.Send(new byte[] {0x0A});
                        // The rest of the name starts where the first printed part stopped,
                        // measured on the string SnapString returned.
                        var len = title.Length;
                        title = "";
                        if (c.MenuName.Length > len)
                        {
                            title = Utility.SnapString(c.MenuName.Substring(len), 18);
                        }
                        else
                        {
                            title = "                  ";
                        }
                    }
                    // Quantity and unit share six columns, e.g. "2" and "份" become "2份"; the
                    // amount gets four columns.
                    title += "  " + Utility.SnapString(c.Number + c.Unit, 6) + "  " + Utility.SnapString(c.Price, 4);
                    op = Encoding.Default.GetBytes(title);
                    clientSocket.Send(op);
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                }
                //空格
                op = Encoding.Default.GetBytes("--------------------------------");
                clientSocket.Send(op);
                // Amounts use format "0", so they are rounded to whole units, e.g. 12.6 shows as
                // 13. Each row is 16 + 1 + 15 = 32 columns.
                title = Utility.SnapString("应收:" + bill.Total.ToString("0"), 16) + " ";
                title += Utility.SnapString("优惠:" + bill.Rebate.ToString("0"), 15);
                op = Encoding.Default.GetBytes(title);
                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});

                title = Utility.SnapString("实收:" + bill.Paymoney.ToString("0"), 16) + " ";
                title += Utility.SnapString("找零:" + bill.Givechange.ToString("0"), 15);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //其中： 单行
                clientSocket.Send(Encoding.Default.GetBytes("---------------其中-------------"));
                // Payments print two to a row. An even index starts a new 16-column row; an odd
                // index adds a space and 15 columns. A row is sent after each odd index or after
                // the last entry, so three payments give rows (0,1) and (2).
                for (var i = 0; i < bill.Pays.Count; i++)
                {
                    if (i%2 == 0)
                    {
                        title = "";
                    }
                    else
                    {
                        title += " ";
                    }
                    title += Utility.SnapString(bill.Pays[i].PayName + ":" + bill.Pays[i].PayReal.ToString("0") +
                                                (bill.Pays[i].PayRate == 1 ? "" : "(折现)"), i%2 == 0 ? 16 : 15);
                    if (i%2 == 1 || i == bill.Pays.Count - 1)
                    {
                        clientSocket.Send(Encoding.Default.GetBytes(title));
                        //回车
                        clientSocket.Send(new byte[] {0x0A});
                    }
                }
                //空格
                clientSocket.Send(Encoding.Default.GetBytes("--------------------------------"));
                // Only an empty Member skips these rows; null still prints them.
                if (bill.Member != "")
                {
                    title = Utility.SnapString("会员:" + bill.Member, 16) + " ";
                    title += Utility.SnapString("级别:" + bill.Memberlevel, 15);
                    clientSocket.Send(Encoding.Default.GetBytes(title));
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                    // A "%" is appended to Rebaterate, and the points value shares the row.
                    title = Utility.SnapString("折扣:" + bill.Rebaterate + "%", 16) + " ";
                    title += Utility.SnapString("积分:" + bill.Integral, 15);
                    clientSocket.Send(Encoding.Default.GetBytes(title));
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                }

                //末行打印
                title = Utility.SnapString("单号:" + bill.BillId, 32);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                // The thank-you line is fitted to the full 32 columns, like the bill number row
                // above it.
                title = Utility.SnapString("谢谢您的惠顾，欢迎下次光临！", 32);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //打印完成 回车
                clientSocket.Send(new byte[] {0x0A});
                //走纸
                clientSocket.Send(new byte[] {0x1B, 0x4A, 0xff});
                // Closes the link after the paper feed; the next print call reconnects by itself.
                DisconnectPrinter();
                return true;
            }
            catch (SocketException)
            {
                // A socket error reconnects and returns false; nothing already sent is repeated.
                ConntectPrinter();
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 打印条码
        /// </summary>
        /// <param name="cookbar"></param>
        /// <returns></returns>
        public override bool PrintCodebar(CookBar cookbar)
        {
            // Unlike the bill methods, this does not disconnect. It connects first, since a bill,
            // pre-bill or slip closes the connection when it is done.
            try
            {
                ConntectPrinter();
                //To check the connection
                bool lingerEnabled = clientSocket.LingerState.Enabled;
                //设置条码显示位置
                var src = Encoding.ASCII.GetBytes(cookbar.CodeNumber);
                // Four command bytes followed by 13 data bytes. A code shorter than 13 characters
                // leaves zero bytes at the end, and anything past 13 characters is dropped.
                var cmd = new byte[17];
                cmd[0] = 0x1D;
                cmd[1] = 0x6B;
                cmd[2] = 67;
                cmd[3] = 13;
                for (var i = 0; i < src.Length && i < 13; i++)
                {
                    cmd[i + 4] = src[i];
                }
                clientSocket.Send(cmd);
                // The full code is also printed as text under the barcode, without the
                // 13-character limit.
                clientSocket.Send(Encoding.Default.GetBytes(cookbar.CodeNumber));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //2*2
                clientSocket.Send(new byte[] {0x1D, 0x21, 1});
                //空格
                var btitle = Utility.SnapString(cookbar.CookName, 22);
                // Dish name in 22 columns and count in 6, on the row enlarged by the command
                // above.
                btitle += Utility.SnapString(cookbar.CookNumber, 6);
                clientSocket.Send(Encoding.Default.GetBytes(btitle));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                // Table name in 22 columns, then the current local time as HH:mm in 5 columns.
                btitle = Utility.SnapString(cookbar.TableName, 22) + Utility.SnapString(DateTime.Now.ToString("HH:mm"), 5);
                clientSocket.Send(Encoding.Default.GetBytes(btitle));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //3x3
                clientSocket.Send(new byte[] {0x1D, 0x21, 0});
                //走纸
                clientSocket.Send(new byte[] {0x1B, 0x4A, 0xff});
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
        /// Uses the same header and dish layout as PrintBill. The footer shows 合计 and 实收, an
        /// optional 优惠 row, member details and the table. Unlike the other print methods, it does
        /// not reconnect after a SocketException.
        /// </summary>
        public override bool PrintBillList(BillList bill)
        {
            try
            {
                ConntectPrinter();
                //To check the connection
                bool lingerEnabled = clientSocket.LingerState.Enabled;
                //send data 
                //居中
                clientSocket.Send(new byte[] {0x1B, 0x61, 49});
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //8X8
                clientSocket.Send(new byte[] {0x1B, 0x21, 8});
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //店名
                byte[] op = Encoding.Default.GetBytes(bill.Header);
                //4X4
                clientSocket.Send(new byte[] {0x1D, 0x21, 16});
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //打印头
                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //3X3
                clientSocket.Send(new byte[] {0x1D, 0x21, 0});
                //标题
                var title = "";
                title = Utility.SnapString("名称", 18) + "  ";
                title += Utility.SnapString("数量", 6) + "  ";
                title += Utility.SnapString("金额", 4);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //8X8
                clientSocket.Send(new byte[] {0x1B, 0x21, 0});
                //空格
                op = Encoding.Default.GetBytes("--------------------------------");
                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //菜单数据
                foreach (var c in bill.Items)
                {
                    title = Utility.SnapString(c.MenuName, 18);
                    if (title.Trim() != c.MenuName.Trim())
                    {
                        title = Utility.SnapString(c.MenuName, 30, false);
                        clientSocket.Send(Encoding.Default.GetBytes(title));
                        //回车
                        clientSocket.Send(new byte[] {0x0A});
                        int len = title.Length;
                        title = "";
                        if (c.MenuName.Length > len)
                        {
                            title = Utility.SnapString(c.MenuName.Substring(len), 18);
                        }
                        else
                        {
                            title = "                  ";
                        }
                    }
                    title += "  " + Utility.SnapString(c.Number + c.Unit, 6) + "  " + Utility.SnapString(c.Price, 4);
                    op = Encoding.Default.GetBytes(title);
                    clientSocket.Send(op);
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                }
                //空格
                op = Encoding.Default.GetBytes("--------------------------------");
                clientSocket.Send(op);
                // 合计 shows Total and 实收 shows Payable, both rounded with format "0".
                title = Utility.SnapString("合计:" + bill.Total.ToString("0"), 16) + " ";
                title += Utility.SnapString("实收:" + bill.Payable.ToString("0"), 15);
                op = Encoding.Default.GetBytes(title);
                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});

                // The 优惠 row appears only when Rebate is not exactly 0.
                if (bill.Rebate != 0)
                {
                    title = Utility.SnapString("优惠:" + bill.Rebate.ToString("0"), 16);
                    clientSocket.Send(Encoding.Default.GetBytes(title));
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                }

                if (bill.Member != "")
                {
                    title = Utility.SnapString("会员:" + bill.Member, 16) + " ";
                    title += Utility.SnapString("级别:" + bill.Memberlevel, 15);
                    clientSocket.Send(Encoding.Default.GetBytes(title));
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                    // Prints only the discount on this row; there is no points value here, unlike
                    // PrintBill.
                    title = Utility.SnapString("折扣:" + bill.Rebaterate + "%", 16);
                    clientSocket.Send(Encoding.Default.GetBytes(title));
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                }
                //单号
                string sn = "";
                // The bill number is printed only for members. A non-member's row is just the
                // table in brackets, e.g. "[5]"; a member's row is e.g. "单号:A12[5]".
                if (bill.Member != "")
                {
                    sn = "单号:" + bill.BillId;
                }
                title = Utility.SnapString(sn + "[" + bill.TableName + "]", 32);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //走纸
                clientSocket.Send(new byte[] {0x1B, 0x4A, 0xff});
                DisconnectPrinter();
                return true;
            }
            catch (SocketException)
            {
                // Returns false without reconnecting; the next call connects at its start anyway.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same header and dish layout again, but the footer has no amounts: only the
        /// table label in 【】 and the time of printing. Print.PrintBillOrder passes the waiter's
        /// name as TableName.
        /// </summary>
        public override bool PrintOrder(BillOrder bill)
        {
            try
            {
                ConntectPrinter();
                //To check the connection
                bool lingerEnabled = clientSocket.LingerState.Enabled;
                //send data 
                //居中
                clientSocket.Send(new byte[] {0x1B, 0x61, 49});
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //8X8
                clientSocket.Send(new byte[] {0x1B, 0x21, 8});
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //店名
                byte[] op = Encoding.Default.GetBytes(bill.Header);
                //4X4
                clientSocket.Send(new byte[] {0x1D, 0x21, 16});
                //回车
                clientSocket.Send(new byte[] {0x0A});

                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});

                //3X3
                clientSocket.Send(new byte[] {0x1D, 0x21, 0});
                //标题
                var title = "";
                title = Utility.SnapString("名称", 18) + "  ";
                title += Utility.SnapString("数量", 6) + "  ";
                title += Utility.SnapString("金额", 4);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //8X8
                clientSocket.Send(new byte[] {0x1B, 0x21, 0});
                //空格
                op = Encoding.Default.GetBytes("--------------------------------");
                clientSocket.Send(op);
                //回车
                clientSocket.Send(new byte[] {0x0A});
                foreach (var c in bill.Items)
                {
                    title = Utility.SnapString(c.MenuName, 18);
                    if (title.Trim() != c.MenuName.Trim())
                    {
                        title = Utility.SnapString(c.MenuName, 30, false);
                        clientSocket.Send(Encoding.Default.GetBytes(title));
                        //回车
                        clientSocket.Send(new byte[] {0x0A});

                        var len = title.Length;
                        title = "";
                        if (c.MenuName.Length > len)
                        {
                            title = Utility.SnapString(c.MenuName.Substring(len), 18);
                        }
                        else
                        {
                            title = "                  ";
                        }
                    }
                    title += "  " + Utility.SnapString(c.Number + c.Unit, 6) + "  " + Utility.SnapString(c.Price, 4);
                    op = Encoding.Default.GetBytes(title);
                    clientSocket.Send(op);
                    //回车
                    clientSocket.Send(new byte[] {0x0A});
                }
                //空格
                op = Encoding.Default.GetBytes("--------------------------------");
                clientSocket.Send(op);
                //【桌号】 07-26 15:30:00
                title = Utility.SnapString("【" + bill.TableName + "】 " + DateTime.Now.ToString("MM-dd HH:mm:ss"), 32);
                clientSocket.Send(Encoding.Default.GetBytes(title));
                //回车
                clientSocket.Send(new byte[] {0x0A});
                //走纸
                clientSocket.Send(new byte[] {0x1B, 0x4A, 0xff});
                // Disconnects after the paper feed, as PrintBill does.
                DisconnectPrinter();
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

        #endregion
    }
}
