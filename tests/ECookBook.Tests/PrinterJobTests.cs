/*
 * Puts print jobs straight into the JobPrint queue and checks the text that PrinterStandIn
 * receives, for both slip drivers and for failing jobs. Printers are registered through
 * LibDalDatabase printer rows (id, driver, address) for the Sqlite factory, or through
 * SynodexDatabase systemoption rows in group 5 for the other factory. Each test waits with
 * WaitUntilSent before it reads the output.
 */
using System;
using System.Collections.Generic;
using Printer;
using Printer.Objects;
using Printer.Printer;
using Xunit;
using SqliteFactory = Printer.Printer.Sqlite.Factory;
using SynodexFactory = Printer.Printer.Factory;

namespace ECookBook.Tests
{
    /// <summary>
    /// Print jobs through JobPrint and the printer factories, read back from the printer stand-in.
    /// JobPrint and both factories cache printers per id for the whole process: each test has its own ids.
    /// </summary>
    public class PrinterJobTests
    {
        // The price does not fit its 4-column cell, so it is cut, and the row must stay 32 columns wide.
        private static readonly string TeaRow = "Tea".PadRight(20) + "1cup".PadRight(8) + "123.\n";

        /// <summary>
        /// Two rows of name, unit, quantity and amount. Tea's amount 123.5 is too wide for its
        /// cell, which TeaRow counts on.
        /// </summary>
        private static List<CookMenu> Items()
        {
            return new List<CookMenu> { new CookMenu("宫保鸡丁", "份", "2", "56"), new CookMenu("Tea", "cup", "1", "123.5") };
        }

        /// <summary>
        /// Wraps the data in a PrintObject of the given type and queues it for that printer id.
        /// </summary>
        private static void AddJob(string printerId, PrintType type, BaseData data)
        {
            JobPrint.GetSingleInstance().AddJob(printerId, new PrintObject(type, data));
        }

        [Theory]
        [InlineData("GP5890X3", "501", "【A01】")]
        [InlineData("POS58N", "502", "[A01]")]
        public void EachJobPrintsItsSlipThroughJobPrint(string driver, string printerId, string orderFooter)
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            {
                // Both drivers run the same four jobs; only the footer brackets of the order slip
                // differ.
                LibDalDatabase.Create("insert into printer values (" + printerId + ", '" + driver + "', '" + printer.Address + "');");
                // The dollar line shows 15 × 6.5 = 97.5, rounded to 98.
                List<PayStyle> pays = new List<PayStyle> { new PayStyle("现金", 100, 1), new PayStyle("美元", 15, 6.5) };

                AddJob(printerId, PrintType.BILL, new Bill("悦来酒家", "B0601", 179, 20, 200, 41, "M01", "金卡", "90", "160", Items(), pays));
                // On GP5890X3 the bill has closed the connection before the label.
                AddJob(printerId, PrintType.BARCODE, new CookBar("宫保鸡丁", "2401150001011", "2", "A01"));
                // The pre-bill's 159 prints as 实收, and on either driver its table prints as [A02].
                AddJob(printerId, PrintType.BILLLIST, new BillList("悦来酒家", "B0602", "A02", 179, 20, 159, "", "", "", Items()));
                AddJob(printerId, PrintType.BILLORDER, new BillOrder("悦来酒家", "A01", Items()));
                JobPrint.GetSingleInstance().WaitUntilSent();

                // The order slip is the last job queued, so its footer is what Received waits for.
                string text = printer.Received(orderFooter);
                Assert.Contains("悦来酒家\n", text);
                Assert.Contains("应收:179", text);
                Assert.Contains("优惠:20", text);
                Assert.Contains("美元:98(折现)", text);
                Assert.Contains("会员:M01", text);
                Assert.Contains("单号:B0601", text);
                Assert.Contains("谢谢您的惠顾，欢迎下次光临！", text);
                Assert.Contains("2401150001011\n", text);
                Assert.Contains("实收:159", text);
                Assert.Contains("[A02]", text);
                Assert.Contains(orderFooter, text);
                // Receipt, pre-bill and kitchen slip each print the item rows.
                Assert.Equal(4, text.Split(new[] { TeaRow }, StringSplitOptions.None).Length);
            }
        }

        [Fact]
        public void AJobForAnUnknownDeviceOrAnIdWithoutSettingsPrintsNothingAndCountsAsPrinted()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            {
                // No driver matches this device name, so GetPrint gives NOPRINT; id 512 has no
                // printer row at all.
                LibDalDatabase.Create("insert into printer values (511, 'EPSON', '" + printer.Address + "');");
                BillOrder order = new BillOrder("悦来酒家", "A05", Items());

                AddJob("511", PrintType.BILLORDER, order);
                AddJob("512", PrintType.BILLORDER, order);
                JobPrint.GetSingleInstance().WaitUntilSent();

                Assert.IsType<NOPRINT>(SqliteFactory.GetPrint("511"));
                // Even so, PrintOrder reports success, and PrinterStandIn receives nothing for
                // A05.
                Assert.True(SqliteFactory.GetPrint("512").PrintOrder(order));
                Assert.Equal("", printer.Received("A05"));
            }
        }

        [Fact]
        public void AJobWhoseDataDoesNotFitItsTypeFailsAndThePrinterPrintsTheNextJob()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            {
                LibDalDatabase.Create("insert into printer values (541, 'GP5890X3', '" + printer.Address + "');");

                // A BARCODE job carrying BillOrder data fails, yet the same printer still prints
                // the A08 order queued after it.
                AddJob("541", PrintType.BARCODE, new BillOrder("悦来酒家", "A07", Items()));
                JobPrint.GetSingleInstance().WaitUntilSent();
                AddJob("541", PrintType.BILLORDER, new BillOrder("悦来酒家", "A08", Items()));
                JobPrint.GetSingleInstance().WaitUntilSent();

                Assert.Contains("【A08】", printer.Received("【A08】"));
            }
        }

        [Fact]
        public void AJobForAPrinterNotListeningIsRetriedAndPrintsOnceItListens()
        {
            int port;
            // The port comes from a PrinterStandIn that is closed again, so the first attempt
            // finds nothing listening.
            using (PrinterStandIn gone = new PrinterStandIn())
            {
                port = gone.Port;
            }
            LibDalDatabase.Create("insert into printer values (521, 'GP5890X3', '127.0.0.1:" + port + "');");

            AddJob("521", PrintType.BILLORDER, new BillOrder("悦来酒家", "A03", Items()));
            // WaitUntilSent returns here even though the job has not printed yet.
            JobPrint.GetSingleInstance().WaitUntilSent();

            // A new PrinterStandIn opens on the same port.
            using (PrinterStandIn printer = new PrinterStandIn(port))
            {
                // The retry thread tries again every 10 s.
                string text = "";
                // Reads up to three times, so a retry that lands after one read is still caught.
                for (int i = 0; i < 3 && !text.Contains("【A03】"); i++)
                {
                    text = printer.Received("【A03】");
                }
                Assert.Contains("【A03】", text);
            }
        }

        [Fact]
        public void BothFactoriesGiveTheDriversAndAnswerFromWhatGetPrintLoaded()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            {
                // These group-5 rows give the Synodex factory reserve1 as the address and reserve2
                // as the driver. P33 names a device that no driver matches.
                SynodexDatabase.Create("insert into systemoption(optionid, optioncode, optionname, orderid, reserve1, reserve2, state) values " +
                    "(5, 'P31', '厨房', 1, '" + printer.Address + "', 'GP5890X3', '1'), (5, 'P32', '吧台', 2, '" + printer.Address + "', 'POS58N', '1'), " +
                    "(5, 'P33', '前台', 3, '" + printer.Address + "', 'EPSON', '1');");
                LibDalDatabase.Create("insert into printer values (531, 'POS58N', '" + printer.Address + "');");
                // An identity is the driver, host and port joined by double underscores.
                string pos58n = "POS58N__127.0.0.1__" + printer.Port;

                // Before GetPrint loads an id, GetPrintInfo in both factories answers "".
                Assert.Equal("", SynodexFactory.GetPrintInfo("P32", "reserve1"));
                Assert.Equal("", SqliteFactory.GetPrintInfo("531", "printeraddress"));
                Assert.True(SynodexFactory.GetPrint("P31").PrintOrder(new BillOrder("悦来酒家", "A04", Items())));
                Assert.True(SynodexFactory.GetPrint("P32").PrintOrder(new BillOrder("悦来酒家", "A06", Items())));
                // GetPrint hands back the driver type of each row; the missing id P34 also gives
                // NOPRINT.
                Assert.IsType<GP5890X3>(SynodexFactory.GetPrint("P31"));
                Assert.IsType<NOPRINT>(SynodexFactory.GetPrint("P33"));
                Assert.IsType<NOPRINT>(SynodexFactory.GetPrint("P34"));
                Assert.Equal(pos58n, SqliteFactory.GetPrint("531").Identity);

                string text = printer.Received("[A06]");
                Assert.Contains("【A04】", text);
                Assert.Contains("[A06]", text);
                // After loading, the info comes from the loaded row: reserve1 for the Synodex
                // factory and printerdevice for the Sqlite one. P34 stays empty.
                Assert.Equal(printer.Address, SynodexFactory.GetPrintInfo("P32", "reserve1"));
                Assert.Equal("POS58N", SqliteFactory.GetPrintInfo("531", "printerdevice"));
                Assert.Equal("", SynodexFactory.GetPrintInfo("P34", "reserve1"));
                // GetPrinterIdByIdentify maps an identity back to the id each factory loaded. The
                // GP5890X3 identity was loaded only by the Synodex factory, so the Sqlite factory
                // answers "".
                Assert.Equal("P32", SynodexFactory.GetPrinterIdByIdentify(pos58n));
                Assert.Equal("531", SqliteFactory.GetPrinterIdByIdentify(pos58n));
                Assert.Equal("", SqliteFactory.GetPrinterIdByIdentify("GP5890X3__127.0.0.1__" + printer.Port));
            }
        }
    }
}
