/*
 * Holds the four strings a barcode ticket prints: CookName, CodeNumber, CookNumber and TableName.
 * Each one defaults to an empty string.
 */
namespace Printer.Objects
{
    public class CookBar : BaseData
    {
        private string cookName="";
        /// <summary>
        /// POS58N.PrintCodebar puts only the first 13 ASCII bytes of this value into the barcode,
        /// but it prints the whole value as text below it.
        /// </summary>
        private string codeNumber="";
        private string cookNumber="";
        private string tableName="";

        public CookBar()
        { 
        
        }
        public CookBar(string cookName, string codeNumber, string cookNumber, string tableName)
        {
            this.cookName = cookName;
            this.codeNumber = codeNumber;
            this.cookNumber = cookNumber;
            this.tableName = tableName;
        }
        public string CookName
        {
            get { return cookName; }
            set { cookName = value; }
        }

        public string CodeNumber
        {
            get { return codeNumber; }
            set { codeNumber = value; }
        }

        public string CookNumber
        {
            get { return cookNumber; }
            set { cookNumber = value; }
        }

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
    }
}
