using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Data; 

namespace IECookBook
{
    public static class Utils
    {
        /// <summary>
        /// Returns the text of option A, B or C for a menu row by reading the parenthesised option
        /// list in its second '|' field; it returns an empty string when there are no parentheses
        /// or no segment fits the requested type.
        /// </summary>
        public static string GetMenuOptionString(string _type, string menuRowString)
        {
            string retString = "";
            // The greedy capture runs from the first '(' to the last ')', so nested or repeated
            // brackets end up in one captured group.
            Regex optionRegex = new Regex(@"\((.*)\)");//对应remark中饺子的分析饺子外皮的正则
            // The row must contain at least one '|', because only the field after the first '|' is
            // searched.
            string optionMenu = menuRowString.Split('|')[1];
            //获取饺子菜的三个分类
            MatchCollection matches = optionRegex.Matches(optionMenu);
            if (matches.Count > 0)
            {
                  string allTypeString = matches[0].Groups[1].Value;
                // Options are separated by '/', so "(A0012:pork/B0034:thin/C:fried)" yields three
                // segments.
                string[] allType = allTypeString.Split('/');
                foreach (string segment in allType)
                {
                    // An A or B segment needs a five-character code ending in ':' at index 5, so
                    // for type A, "A0012:pork" gives Substring(6) = "pork".
                    if (_type.ToUpper() == "A" && segment.StartsWith("A", StringComparison.InvariantCultureIgnoreCase) && segment.IndexOf(":") == 5)
                    {
                        retString = segment.Substring(6);
                        break;
                    }
                    if (_type.ToUpper() == "B" && segment.StartsWith("B", StringComparison.InvariantCultureIgnoreCase) && segment.IndexOf(":") == 5)
                    {
                        retString = segment.Substring(6);
                        break;
                    }
                    // The C option carries no code, so only the two-character "C:" prefix is
                    // stripped, and "C:fried" gives "fried".
                    if (_type.ToUpper() == "C" && segment.StartsWith("C:", StringComparison.InvariantCultureIgnoreCase))
                    {
                        retString = segment.Substring(2);
                        break;
                    }
                    // A single segment with no prefix counts as option A. The prefixed checks run
                    // first, so a lone "A0012:pork" still yields "pork"; a lone B or C segment is not A.
                    if (_type.ToUpper() == "A" && allType.Length == 1 && !(segment.StartsWith("B", StringComparison.InvariantCultureIgnoreCase) && segment.IndexOf(":") == 5) && !segment.StartsWith("C:", StringComparison.InvariantCultureIgnoreCase))
                    {
                        retString = segment;
                        break;
                    }
                }
            }
            return retString;
        }

        /// <summary>
        /// Makes a row fit for printing by removing each A/B code such as "A0012:" and every
        /// case-sensitive "C:", so "dumpling(A0012:pork/C:fried)" becomes "dumpling(pork/fried)".
        /// </summary>
        public static string GetPrintableString(string menuRowString)
        {
            Regex codeRegex = new Regex(@"[AB][0-9]{4}\:");
            return codeRegex.Replace(menuRowString, "").Replace("C:","");
        }

    }

    /// <summary>
    /// Lists the operations taking table, user and menu strings, plus a user check that returns a
    /// string and three lookups that return DataSets.
    /// </summary>
    public interface IBusiness
    {
        void Open(string tableId, string userid,string clientNumber);
        void Close(string tableId, string userid);
        void Pay(string tableId, string userid);
        void Subscribe(string tableId,string subscribeDate,string userid);
		void CancelSubscribe(string tableId,string subscribeDate,string userid);
		void ArrivedSubscribe(string tableId,string subscribeDate,string userid);
        void CombinTable(string fromTableId, string toTableId,string userid);
        void ChangeTable(string fromTableId, string toTableId,string userid);
        void Call(string tableId);
        void Order(string tableId, string deskId, string userId, string personnumber, string menus);
        void Reject(string tableId, string menus);
        void Hurry(string tableId, string menus);
        void Wait(string tableId, string menus);
        void Continue(string tableId,string menus);
        void Serving(string tableId, string menus);
        void Transfer(string tableId, string menus);
        string CheckUser(string userid, string password);
        DataSet GetDesk();
        DataSet GetDeskType();
        DataSet GetUser();
}
}
