/*
 * A printer that does nothing: every print method reports success, so callers carry on as if the
 * ticket had been printed.
 */
using Printer.Objects;
using LibDal;

namespace Printer.Printer
{
    public class NOPRINT : BasePrinter
    {
        public NOPRINT()
            : base(PrinterType.NOPRINT)
        {
            // This default identity is kept only when Factory finds no settings row; otherwise
            // Factory overwrites it with the type, address and port identity.
            this.Identity = PrinterType.NOPRINT.ToString() + "____";
        }

        public override bool PrintServing(string printerName)
        {
            return true;
        }
        public override bool PrintBill(Bill bill)
        {
            return true;
        }
        public override bool PrintCodebar(CookBar cookbar)
        {
            return true;
        }
        public override bool PrintBillList(BillList bill)
        {
            return true;
        }
        public override bool PrintOrder(BillOrder bill)
        {
            return true;
        }
    }
}
