using System;
using System.Configuration;
using System.IO;
using Microsoft.Data.Sqlite;

namespace ECookBook.Tests
{
    /// <summary>
    /// A fresh LibDal database (LibDal/schema.sql) at the file that App.config names, filled with the given SQL.
    /// </summary>
    public static class LibDalDatabase
    {
        public static void Create(string rows)
        {
            string file = ConfigurationManager.AppSettings["LibDalDatabase"];
            SqliteConnection.ClearAllPools();
            File.Delete(file);
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
                new SqliteCommand(schema + rows, connection).ExecuteNonQuery();
            }
        }
    }
}
