/*
 * Fits strings into fixed byte widths for printer lines. SnapString pads with spaces when the
 * Encoding.Default byte count fits; otherwise it passes the string to CutString. CutString keeps
 * characters while counting 1 for each ASCII character and 2 for any other, and marks a cut with
 * dots unless addPoint is false.
 */
using System;
using System.Text;

namespace Printer.Printer
{
    public static class Utility
    {
        public static string SnapString(string s, int l)
        {
            return SnapString(s, l, true);
        }
        public static string SnapString(string s, int l,bool addPoint)
        {
            int stringLen = System.Text.Encoding.Default.GetByteCount(s);

            if (stringLen > l)
            {
                return CutString(s, l, addPoint);
            }
            // For example, "ab" with l 5 gives "ab" plus 3 spaces.
            return s + "".PadRight(l - stringLen, ' ');
        }

        public static string CutString(string inputString, int len)
        {
            return CutString(inputString,len,true);
        }
         public static string CutString(string inputString, int len,bool addPoint)
        {
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            int tempLen = 0;
            String tempString = "";
            int lastCharWidth = 0;
            // ASCIIEncoding turns each non-ASCII character into "?" (63), which is how such
            // characters count as 2 wide; this agrees with SnapString only where Encoding.Default
            // uses two bytes for them.
            byte[] bytes = ascii.GetBytes(inputString);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (tempLen >= len)
                {
                    break;
                }
                if (bytes[i] == 63)
                {
                    tempLen += 2;
                }
                else
                {
                    tempLen += 1;
                }
                lastCharWidth = bytes[i] == 63 ? 2 : 1;
                try
                {
                    tempString += inputString.Substring(i, 1);
                }
                catch
                {
                    break;
                }
                 
            }
            // A string that fits comes back unchanged, without dots. For example, ten Chinese
            // characters cut to len 8 keep four, and the last becomes "..", which is still 8 wide.
            if (tempString != inputString)
            {
                if (addPoint)
                {
                    // When text was cut, the last kept character is replaced by "." if its width
                    // is 1, otherwise by "..", so the width stays the same. Example: "abcdef" with
                    // len 4 keeps "abcd" and returns "abc.".
                    tempString = tempString.Substring(0, tempString.Length - 1) + (lastCharWidth == 1 ? "." : "..");
                }
            }

            return tempString;
        }
    }
}
