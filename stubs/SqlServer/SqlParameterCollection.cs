// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. The parameters of one
// command; only the members the SynoDex DAL uses.

using System.Collections.Generic;

namespace System.Data.SqlClient
{
	public sealed class SqlParameterCollection
	{
		readonly List<SqlParameter> items = new List<SqlParameter>();

		internal SqlParameterCollection() { }

		internal IReadOnlyList<SqlParameter> Items => items;

		public SqlParameter Add(SqlParameter value)
		{
			if (value == null) throw new ArgumentNullException(nameof(value), "The SqlParameterCollection only accepts non-null SqlParameter type objects.");
			if (value.Owner != null)
				throw new ArgumentException("The SqlParameter is already contained by another SqlParameterCollection.");
			value.Owner = this;
			items.Add(value);
			return value;
		}

		public SqlParameter this[string parameterName]
		{
			get
			{
				string name = new SqlParameter { ParameterName = parameterName }.Name;
				foreach (SqlParameter item in items)
					if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)) return item;
				throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + parameterName + "' is not contained by this SqlParameterCollection.");
			}
		}
	}
}
