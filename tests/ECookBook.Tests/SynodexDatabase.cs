using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ECookBook.Tests
{
    /// <summary>
    /// The synodex database made afresh from SynoDex.DAL/synodex.sql, then filled with the given
    /// SQL, through the mysql client (as root on this machine, as setup.sh leaves it).
    /// </summary>
    public static class SynodexDatabase
    {
        public static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        public static void Create(string rows)
        {
            string script = File.ReadAllText(Path.Combine(RepositoryRoot, "SynoDex.DAL/synodex.sql"));
            ProcessStartInfo start = new ProcessStartInfo("mysql", "--default-character-set=utf8mb4 synodex")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardError = true,
            };
            using (Process mysql = Process.Start(start))
            {
                byte[] input = new UTF8Encoding(false).GetBytes(script + "\n" + rows);
                mysql.StandardInput.BaseStream.Write(input, 0, input.Length);
                mysql.StandardInput.Close();
                string error = mysql.StandardError.ReadToEnd();
                mysql.WaitForExit();
                if (mysql.ExitCode != 0)
                {
                    throw new Exception(error);
                }
            }
        }
    }
}
