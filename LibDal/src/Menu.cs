/*
 * Reads desks, desk types, users and printer settings from a SQLite file whose path comes from the
 * LibDalDatabase appSetting, and checks logins against the user table. Every public method goes
 * through Query, which opens a new connection for each call, runs one parameterized command and
 * returns its rows as the only table of a new DataSet, so callers read Tables[0].
 */
using System.Configuration;
using System.Data;
using Microsoft.Data.Sqlite;

namespace LibDal
{
    /// <summary>
    /// 直接打印版的本地数据（SQLite）：桌台、桌台类型、用户、打印机。
    /// 数据库文件由 appSettings 的 LibDalDatabase 指定，表结构见 schema.sql。
    /// </summary>
    public static class Menu
    {
        private static DataSet Query(string sql, params SqliteParameter[] paras)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + ConfigurationManager.AppSettings["LibDalDatabase"]))
            {
                connection.Open();
                SqliteCommand cmd = new SqliteCommand(sql, connection);
                cmd.Parameters.AddRange(paras);
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    // Load copies every row out of the reader before the reader and connection are
                    // disposed, so the returned DataSet stays usable after Query returns.
                    dt.Load(reader);
                }
                ds.Tables.Add(dt);
                return ds;
            }
        }

        /// <summary>
        /// "1" when the user exists with that password, "0" otherwise.
        /// </summary>
        public static string CheckUser(string userid, string password)
        {
            // A null userid or password is bound as an empty string, so both parameters always
            // carry a string value; a row counts only when both columns match.
            DataSet ds = Query("select userid from user where userid = @userid and password = @password",
                new SqliteParameter("@userid", userid ?? ""), new SqliteParameter("@password", password ?? ""));
            // The result is a text flag, not a bool: one or more matching rows give "1", none give
            // "0".
            return ds.Tables[0].Rows.Count > 0 ? "1" : "0";
        }

        public static DataSet GetDesk2()
        {
            return Query("select id, name, desktypeid from desk order by id");
        }

        public static DataSet GetDeskType()
        {
            return Query("select id, name from desktype order by id");
        }

        public static DataSet GetUserAll()
        {
            return Query("select userid, name from user order by userid");
        }

        /// <summary>
        /// Tables[0] holds the printer's printerdevice and printeraddress, and is empty when there is no such printer.
        /// </summary>
        public static DataSet GetPrinterSettingById(int id)
        {
            // The id is bound as an int parameter, so an unknown id gives an empty Tables[0]
            // rather than an error.
            return Query("select id, printerdevice, printeraddress from printer where id = @id", new SqliteParameter("@id", id));
        }
    }
}
