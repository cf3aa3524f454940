// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. A named value for a command;
// only the members the SynoDex DAL uses.

using System.Globalization;

namespace System.Data.SqlClient
{
	public sealed class SqlParameter
	{
		SqlDbType? sqlDbType;

		public SqlParameter() { }

		public SqlParameter(string parameterName, SqlDbType dbType)
		{
			ParameterName = parameterName;
			sqlDbType = dbType;
		}

		public SqlParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; set; }

		/// <summary>null means "not supplied": the server then reports the parameter as missing.</summary>
		public object Value { get; set; }

		public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

		/// <summary>The collection the parameter belongs to; a parameter joins only one.</summary>
		internal SqlParameterCollection Owner;

		internal string Name => ParameterName == null ? "@" : ParameterName.StartsWith("@", StringComparison.Ordinal) ? ParameterName : "@" + ParameterName;

		/// <summary>The value as MariaDB gets it: converted to the SqlDbType the parameter was given.</summary>
		internal object ProviderValue()
		{
			object value = Value;
			if (value == null || value is DBNull || sqlDbType == null) return value;
			try
			{
				switch (sqlDbType.Value)
				{
					case SqlDbType.VarChar:
						return value as string ?? Convert.ToString(value, CultureInfo.CurrentCulture);
					case SqlDbType.Int:
						return Convert.ToInt32(value, CultureInfo.CurrentCulture);
					case SqlDbType.Money:
						return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
					case SqlDbType.DateTime:
						return Convert.ToDateTime(value, CultureInfo.CurrentCulture);
					default:
						return value;
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				throw new InvalidCastException("Failed to convert parameter value from a " + value.GetType().Name + " to a " + sqlDbType.Value + ".", e);
			}
		}
	}
}
