/*
 * Pairs one piece of BaseData with the kind of ticket it is meant for and a flag saying whether it
 * has been printed yet.
 */
using System;
using Printer.Objects;

namespace Printer.Printer
{
    public enum PrintState
    {
        NOTPRINT,
        PRINT,
    }

    public enum PrintType
    {
        BARCODE,
        BILL,
        BILLLIST,
        BILLORDER
    }

    /// <summary>
    /// CookBookService 自己的打印对象
    /// </summary>
    public class PrintObject
    {
        private PrintState state;
        private PrintType type;
        /// <summary>
        /// Data is held as the BaseData base type, so code reading it must cast it to the concrete
        /// class that matches Type.
        /// </summary>
        private BaseData data;

        public PrintState State
        {
            get { return state; }
            set { state = value; }
        }
        public PrintType Type
        {
            get { return type; }
            set { type = value; }
        }
        public BaseData Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// The two-argument form chains to the full constructor with NOTPRINT, so a new object
        /// starts as not yet printed.
        /// </summary>
        public PrintObject(PrintType type, BaseData data):this(PrintState.NOTPRINT,type,data)
        {
        }

        public PrintObject(PrintState state, PrintType type, BaseData data)
        {
            this.state = state;
            this.type = type;
            this.data = data;
        }
    }



}
