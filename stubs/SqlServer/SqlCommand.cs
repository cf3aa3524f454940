// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. A T-SQL batch, or a stored
// procedure's name, with its parameters; TSqlRunner does the work.

using System.Collections.Generic;

namespace System.Data.SqlClient
{
	public sealed class SqlCommand
	{
		readonly string commandText;
		readonly SqlConnection connection;

		public SqlCommand(string cmdText, SqlConnection connection)
		{
			commandText = cmdText;
			this.connection = connection;
		}

		/// <summary>The transaction is only carried: T-SQL batches run their own transactions.</summary>
		public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction)
			: this(cmdText, connection)
		{
		}

		public CommandType CommandType { get; set; } = CommandType.Text;

		public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

		internal SqlConnection Connection => connection;

		internal string CommandText => commandText;

		/// <summary>Runs the batch. Returns the rows its INSERT, UPDATE and DELETE statements touched, or -1 (none, or SET NOCOUNT ON).</summary>
		public int ExecuteNonQuery()
		{
			Run("ExecuteNonQuery", 0, out int affected);
			return affected;
		}

		/// <summary>The first value of the first result: null when it has no row, DBNull.Value for a NULL.</summary>
		public object ExecuteScalar()
		{
			List<DataTable> results = Run("ExecuteScalar", 1, out _);
			if (results.Count == 0 || results[0].Rows.Count == 0 || results[0].Columns.Count == 0) return null;
			return results[0].Rows[0][0];
		}

		/// <summary>Runs the command; keeps the first tableLimit results (each read whole, or only its first row for ExecuteScalar).</summary>
		internal List<DataTable> Run(string method, int tableLimit, out int affected)
		{
			if (connection == null) throw new InvalidOperationException(method + ": Connection property has not been initialized.");
			if (connection.State != ConnectionState.Open)
				throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is closed.");
			if (string.IsNullOrEmpty(commandText)) throw new InvalidOperationException(method + ": CommandText property has not been initialized");
			int rowLimit = method == "ExecuteScalar" ? 1 : int.MaxValue;
			switch (CommandType)
			{
				case CommandType.Text:
					return TSqlRunner.RunBatch(this, tableLimit, rowLimit, out affected);
				case CommandType.StoredProcedure:
					return TSqlRunner.RunProcedure(this, tableLimit, rowLimit, out affected);
				default:
					throw new ArgumentOutOfRangeException(nameof(CommandType), "The SQL Server stand-in runs Text and StoredProcedure commands.");
			}
		}
	}
}
