// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. One SqlConnection is one
// MySqlConnection. The connection string is a MySqlConnector one, e.g.
// "Server=127.0.0.1;Database=synodex;User ID=root;Password=;"; the stand-in adds the options it
// needs, and on each Open sets the session's sql_mode:
//   MSSQL                   || concatenates, [name] and "name" quote names, spaces may stand
//                           before '('; it also leaves out STRICT_TRANS_TABLES, so that '' stored
//                           into a numeric column becomes 0 as in SQL Server
//   NO_BACKSLASH_ESCAPES    '\' is an ordinary character in literals, as in T-SQL
//   SIMULTANEOUS_ASSIGNMENT SET a = b, b = a reads the old values, as in T-SQL

using MySqlConnector;

namespace System.Data.SqlClient
{
	public sealed class SqlConnection
	{
		const string SqlMode = "MSSQL,NO_BACKSLASH_ESCAPES,SIMULTANEOUS_ASSIGNMENT";

		readonly string connectionString;
		MySqlConnection connection;

		/// <summary>@@TRANCOUNT of the session: BEGIN TRANSACTION nests, COMMIT undoes one level.</summary>
		internal int TranCount;
		internal bool NoCount;

		public SqlConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public string ConnectionString => connectionString;

		public ConnectionState State => connection != null && connection.State == ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed;

		internal MySqlConnection Inner => connection;

		public void Open()
		{
			if (connection != null) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
			var builder = new MySqlConnectionStringBuilder(connectionString ?? "")
			{
				AllowUserVariables = true,      // DECLAREd T-SQL variables live on as @user variables
				NoBackslashEscapes = true,      // quote parameter values for NO_BACKSLASH_ESCAPES
				GuidFormat = MySqlGuidFormat.None, // CHAR(36) stays text
				TreatTinyAsBoolean = false,     // TINYINT(1) stays a number
				ConvertZeroDateTime = true,     // '' stored into a DATETIME reads back as DateTime.MinValue
			};
			var inner = new MySqlConnection(builder.ConnectionString);
			inner.Open();
			try
			{
				using (var command = new MySqlCommand("SET SESSION sql_mode = '" + SqlMode + "'", inner))
					command.ExecuteNonQuery();
			}
			catch
			{
				inner.Dispose();
				throw;
			}
			connection = inner;
			TranCount = 0;
			NoCount = false;
		}

		public void Close()
		{
			if (connection == null) return;
			try
			{
				// Closing a SQL Server connection rolls back the transaction it left open.
				if (TranCount > 0 && connection.State == ConnectionState.Open)
					using (var command = new MySqlCommand("ROLLBACK", connection))
						command.ExecuteNonQuery();
			}
			finally
			{
				TranCount = 0;
				connection.Dispose();
				connection = null;
			}
		}
	}
}
