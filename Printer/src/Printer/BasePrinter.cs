/*
 * Base for network printers: holds the address, port, Identity, connection state and TCP socket,
 * and gives subclasses such as POS58N their connect and disconnect logic. Its print methods are
 * virtual and throw unless overridden, so a subclass implements only the documents it supports.
 * JobPrint catches that exception and treats the job as failed. ConntectPrinter creates the socket
 * when there is none, connects it when it is not connected and turns on TCP keep-alive;
 * DisconnectPrinter closes the socket and drops it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Printer.Config;
using System.Net.Sockets;
using System.Net;
using System.Runtime.InteropServices;
using Printer.Objects;

namespace Printer.Printer
{
    public class BasePrinter : IPrinter
    {
        protected PrinterType printType;
        private string identity;
        protected PrinterState printerState;
        protected Socket clientSocket;

        protected string serverIp;

        public string ServerIp
        {
            get { return serverIp; }
            set { serverIp = value; }
        }
        protected string serverPort;
        public string ServerPort
        {
            get { return serverPort; }
            set { serverPort = value; }
        }

        /// <summary>
        /// Set by subclasses; JobPrint keys its queues and worker threads by this value.
        /// </summary>
        public string Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        /// <summary>
        /// Static counter shared by every subclass; each constructor increments it and takes the
        /// new value, so the first printer built gets Pid 1 and the second gets Pid 2.
        /// </summary>
        private static int pidC;
        private int pid;

        public int Pid
        {
            get { return pid; }
        }
        public BasePrinter(PrinterType pt)
        {
            pidC++;
            pid = pidC;
            printType = pt;
        }

        public virtual bool PrintServing(string printerName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual bool PrintBill(Bill bill)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual bool PrintCodebar(CookBar cookbar)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Builds the 12-byte block that IOControlCode.KeepAliveValues expects: three uints at
        /// offsets 0, 4 and 8, each 4 bytes wide as Marshal.SizeOf reports.
        /// </summary>
        public byte[] GetSocketOption()
        {
            uint dummy = 0;
            byte[] inOptionValues = new byte[Marshal.SizeOf(dummy) * 3]; //实际上用到了3个uint
            BitConverter.GetBytes((uint)1).CopyTo(inOptionValues, 0); //是否启用Keep-Alive
            BitConverter.GetBytes((uint)5000).CopyTo(inOptionValues, Marshal.SizeOf(dummy)); //多长时间没有动静进行第一次探测，单位是毫秒
            // The third uint is the time in milliseconds between keep-alive probes once probing
            // has begun.
            BitConverter.GetBytes((uint)5000).CopyTo(inOptionValues, Marshal.SizeOf(dummy) * 2);
            return inOptionValues;
        }

        public void ConntectPrinter()
        {
            try
            {
                if (clientSocket == null)
                {
                    clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                if (!clientSocket.Connected)
                {
                    // Any failure in parsing the address or port, in connecting or in IOControl is
                    // swallowed; printerState becomes NORMAL only after all of them succeed.
                    clientSocket.Connect(new IPEndPoint(IPAddress.Parse(serverIp), int.Parse(serverPort)));
                    clientSocket.IOControl(IOControlCode.KeepAliveValues, GetSocketOption(), null);
                    printerState = PrinterState.NORMAL;
                }
            }
            catch 
            {
                
            }
        }
        /// <summary>
        /// The socket is closed and dropped only while the state is NORMAL, so the next
        /// ConntectPrinter builds a fresh one, also when the link had already dropped and the
        /// disconnect throws. The state always ends as DISCONNECT.
        /// </summary>
        public void DisconnectPrinter()
        {
            try
            {
                if (printerState == PrinterState.NORMAL)
                {
                    try
                    {
                        clientSocket.Disconnect(true);
                    }
                    finally
                    {
                        clientSocket.Close();
                        clientSocket = null;
                    }
                }
            }
            catch 
            { 
            }

            printerState = PrinterState.DISCONNECT;
        }

        public virtual bool PrintBillList(BillList bill)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual bool PrintOrder(BillOrder bill)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
