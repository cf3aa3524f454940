/*
 * Implements IBusiness so that placing an order sends the menu text directly to a printer as a
 * bill order. User login checks and the desk, desk-type and user lookups are handed on to Menu.
 * Order converts the menus with Utils.GetPrintableString and passes the result, with the table id,
 * to Printer.Print.PrintBillOrder. The class has no fields, so calls share no state and need no
 * set order.
 */
using System;
using System.Data;
using LibDal;
using IECookBook;
using Printer;

namespace ECookBookStandard
{
    public class DirectPrint : IBusiness
    {
        public void Order(string tableId, string deskId, string userId, string personnumber, string menus)
        {
            // The converted text overwrites the parameter, so the printer gets the form returned
            // by Utils.GetPrintableString rather than the caller's string.
            menus = Utils.GetPrintableString(menus);
            // The print call receives the table id and the converted menus, and this method
            // returns nothing.
            Printer.Print.PrintBillOrder(tableId, menus);
        }

        public void Open(string tableId, string userid, string clientNumber)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Close(string tableId, string userid)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Pay(string tableId, string userid)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Subscribe(string tableId, string subscribeDate, string userid)
        {
            throw new Exception("The method is not implemented.");
        }

        public void CancelSubscribe(string tableId, string subscribeDate, string userid)
        {
            throw new Exception("The method is not implemented.");
        }

        public void ArrivedSubscribe(string tableId, string subscribeDate, string userid)
        {
            throw new Exception("The method is not implemented.");
        }

        public void CombinTable(string fromTableId, string toTableId, string userid)
        {
            throw new Exception("The method is not implemented.");
        }

        public void ChangeTable(string fromTableId, string toTableId, string userid)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Call(string tableId)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Reject(string tableId, string menus)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Hurry(string tableId, string menus)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Wait(string tableId, string menus)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Continue(string tableId, string menus)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Serving(string tableId, string menus)
        {
            throw new Exception("The method is not implemented.");
        }

        public void Transfer(string tableId, string menus)
        {
            throw new Exception("The method is not implemented.");
        }

        public string CheckUser(string userid, string password)
        {
            // Menu.CheckUser's string is returned unchanged, and this class adds no checks of its
            // own.
            return Menu.CheckUser(userid, password);
        }

        public DataSet GetDesk()
        {
            // The desk list is read through Menu.GetDesk2, and its DataSet is returned as is.
            return Menu.GetDesk2();
        }

        public DataSet GetDeskType()
        {
            // Desk types come straight from Menu.GetDeskType with no filtering here.
            return Menu.GetDeskType();
        }

        public DataSet GetUser()
        {
            // Callers get the DataSet that Menu.GetUserAll returns, without any change.
            return Menu.GetUserAll();
        }
    }
}
