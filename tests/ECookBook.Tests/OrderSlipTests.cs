/*
 * Sends whole orders through IBusiness.Order with DirectPrint and reads the slips back from
 * PrinterStandIn instances registered in the printer table. The first test splits one order across
 * two printers and checks names, quantities and amounts on each slip. The second checks that one
 * malformed record rejects the whole order.
 */
using System;
using ECookBookStandard;
using IECookBook;
using Printer;
using Xunit;

namespace ECookBook.Tests
{
    public class OrderSlipTests
    {
        [Fact]
        public void OrderPrintsOneSlipPerPrinterWithItsDishes()
        {
            using (PrinterStandIn kitchen = new PrinterStandIn())
            using (PrinterStandIn bar = new PrinterStandIn())
            {
                // Ids 11 and 12 match the last field of each record below, which sends that record
                // to the kitchen or the bar printer.
                LibDalDatabase.Create("insert into printer values (11, 'GP5890X3', '" + kitchen.Address + "'), (12, 'POS58N', '" + bar.Address + "');");
                SynodexDatabase.Create("");
                // The saved HotelName heads every slip.
                Assert.True(SynoDex.DAL.Factory.GetSetting().SaveSetting("HotelName", "悦来酒家"));
                IBusiness business = new DirectPrint();

                // The trailing '#' leaves an empty record, which is skipped.
                business.Order("A01", "1", "w01", "4", "1|宫保鸡丁(A0012:微辣)|份|28|2|1|11#2|鱼香肉丝|份|22.5|1|1|12#3|米饭|碗|2|3|1|11#4|茶位|位|3|4|0|12#");
                JobPrint.GetSingleInstance().WaitUntilSent();

                // The kitchen slip shows 宫保鸡丁 with its bracketed code dropped, 2 × 28 = 56 and 3 ×
                // 2 = 6, and the 【A01】 footer of the GP5890X3 driver.
                string slip = kitchen.Received("【A01】");
                Assert.Contains("悦来酒家", slip);
                Assert.Contains("宫保鸡丁(微辣)", slip);
                Assert.Contains("2份    56", slip);
                Assert.Contains("3碗    6", slip);
                Assert.Contains("【A01】", slip);
                Assert.DoesNotContain("鱼香肉丝", slip);
                // The bar slip shows 1 × 22.5. The 茶位 record, whose sixth field is 0, is not
                // printed.
                string barSlip = bar.Received("[A01]");
                Assert.Contains("悦来酒家", barSlip);
                Assert.Contains("鱼香肉丝", barSlip);
                Assert.Contains("1份    22.5", barSlip);
                Assert.DoesNotContain("茶位", barSlip);
                Assert.DoesNotContain("米饭", barSlip);
            }
        }

        [Fact]
        public void ARecordTooShortToParseFailsTheOrderAndPrintsNothing()
        {
            using (PrinterStandIn kitchen = new PrinterStandIn())
            {
                LibDalDatabase.Create("insert into printer values (21, 'GP5890X3', '" + kitchen.Address + "');");
                IBusiness business = new DirectPrint();

                // The second record has only three fields, so Order throws, and not even the valid
                // first record reaches the kitchen.
                Assert.ThrowsAny<Exception>(() => business.Order("A02", "1", "w01", "2", "1|宫保鸡丁|份|28|2|1|21#2|米饭|碗"));
                JobPrint.GetSingleInstance().WaitUntilSent();

                Assert.Equal("", kitchen.Received("宫保鸡丁"));
            }
        }
    }
}
