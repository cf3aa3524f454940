// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. Fill runs the command's
// batch and adds one DataTable per result: Table, Table1, ... Column names follow DbDataAdapter:
// an unnamed column becomes Column1, Column2, ...; a repeated name gets 1, 2, ... appended
// (id, id1). Columns carry only a name and a type, with no keys or constraints.

namespace System.Data.SqlClient
{
	public sealed class SqlDataAdapter
	{
		readonly SqlCommand selectCommand;

		public SqlDataAdapter(SqlCommand selectCommand)
		{
			this.selectCommand = selectCommand;
		}

		/// <summary>Opens a closed connection for the time of the fill. Returns the rows added.</summary>
		public int Fill(DataSet dataSet)
		{
			if (dataSet == null) throw new ArgumentNullException(nameof(dataSet));
			if (selectCommand == null) throw new InvalidOperationException("The SelectCommand property has not been initialized before calling 'Fill'.");
			SqlConnection connection = selectCommand.Connection;
			bool opened = false;
			if (connection != null && connection.State == ConnectionState.Closed)
			{
				connection.Open();
				opened = true;
			}
			try
			{
				int rows = 0;
				foreach (DataTable table in selectCommand.Run("Fill", int.MaxValue, out _))
				{
					table.TableName = dataSet.Tables.Count == 0 ? "Table" : "Table" + dataSet.Tables.Count;
					dataSet.Tables.Add(table);
					rows += table.Rows.Count;
				}
				return rows;
			}
			finally
			{
				if (opened) connection.Close();
			}
		}
	}
}
