// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. This file runs a parsed
// T-SQL batch statement by statement on the connection's MySqlConnection:
//   - BEGIN TRANSACTION starts a MariaDB transaction (nesting counts as @@TRANCOUNT does),
//     COMMIT TRANSACTION commits at the outermost level, ROLLBACK TRANSACTION rolls back.
//   - A statement that fails at run time (a duplicate key, a NULL into NOT NULL, ...) is
//     remembered and the batch goes on, as after a statement error in SQL Server; IF @@ERROR <> 0
//     GOTO label right after it jumps to the label. RETURN ends the batch. Once the batch has
//     ended, the first error is thrown, as SqlClient would.
//   - Errors SQL Server reports while compiling (bad syntax, an unknown table, column or
//     function) or that abort its batch (a failed conversion) end the batch at once and are
//     thrown; a transaction the batch began stays open, and closing the connection rolls it back.
//   - DECLAREd variables are MariaDB user variables.
// It also reads results into DataTables typed as SqlClient types them (TSqlRewriter's probes).

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MySqlConnector;

namespace System.Data.SqlClient
{
	internal static partial class TSqlRunner
	{
		public static List<DataTable> RunBatch(SqlCommand command, int tableLimit, int rowLimit, out int affected)
		{
			TSqlBatch batch = TSqlBatch.Parse(command.CommandText);
			var parameters = Supplied(command);
			foreach (string variable in batch.Variables)
				if (!batch.Declared.Contains(variable) && !parameters.Any(p => string.Equals(p.Name, variable, StringComparison.OrdinalIgnoreCase)))
					throw new TSqlException("Must declare the scalar variable \"" + variable + "\".");

			SqlConnection connection = command.Connection;
			var results = new List<DataTable>();
			Exception firstError = null;
			bool lastFailed = false;
			int counted = -1;
			for (int pc = 0; pc < batch.Steps.Count; pc++)
			{
				Step step = batch.Steps[pc];
				bool failed = false;
				try
				{
					switch (step.Kind)
					{
						case StepKind.NoCount:
							connection.NoCount = step.On;
							break;
						case StepKind.Begin:
							if (connection.TranCount == 0) Execute(connection, "START TRANSACTION");
							connection.TranCount++;
							break;
						case StepKind.Commit:
							if (connection.TranCount == 0) throw new TSqlException("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
							if (--connection.TranCount == 0) Execute(connection, "COMMIT");
							break;
						case StepKind.Rollback:
							if (connection.TranCount == 0) throw new TSqlException("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
							connection.TranCount = 0;
							Execute(connection, "ROLLBACK");
							break;
						case StepKind.Return:
							pc = batch.Steps.Count;
							break;
						case StepKind.Label:
							continue; // a label is not a statement: @@ERROR stays
						case StepKind.GotoOnError:
							if (lastFailed) pc = step.Target;
							break;
						case StepKind.Sql:
							int rows = Query(connection, step.Statement, parameters, results, tableLimit, rowLimit);
							if (step.Statement.CountsRows && !connection.NoCount) counted = Math.Max(counted, 0) + rows;
							break;
					}
				}
				catch (Exception e) when (e is MySqlException || e is TSqlException)
				{
					if (AbortsBatch(e)) throw;
					firstError = firstError ?? e;
					failed = true;
				}
				lastFailed = failed;
			}
			if (firstError != null) throw firstError;
			affected = counted;
			return results;
		}

		static readonly int[] CompileErrors =
		{
			1052, // ER_NON_UNIQ_ERROR: ambiguous column
			1054, // ER_BAD_FIELD_ERROR: unknown column
			1064, // ER_PARSE_ERROR
			1109, // ER_UNKNOWN_TABLE
			1146, // ER_NO_SUCH_TABLE
			1305, // ER_SP_DOES_NOT_EXIST: unknown function or procedure
			1318, // ER_SP_WRONG_NO_OF_ARGS
			1582, // ER_WRONG_PARAMCOUNT_TO_NATIVE_FCT
			1630, // ER_FUNC_INEXISTENT_NAME_COLLISION
		};

		static bool AbortsBatch(Exception e)
		{
			return e is TSqlException || (e is MySqlException m && Array.IndexOf(CompileErrors, m.Number) >= 0);
		}

		/// <summary>The parameters that take part: all but ReturnValue; a null Value is not supplied.</summary>
		static List<SqlParameter> Supplied(SqlCommand command)
		{
			var supplied = new List<SqlParameter>();
			foreach (SqlParameter parameter in command.Parameters.Items)
			{
				if (parameter.Direction == ParameterDirection.ReturnValue) continue;
				if (parameter.Value == null)
				{
					if (command.CommandType == CommandType.StoredProcedure)
						throw new TSqlException("Procedure or function '" + command.CommandText + "' expects parameter '" + parameter.Name + "', which was not supplied.");
					throw new TSqlException("The parameterized query expects the parameter '" + parameter.Name + "', which was not supplied.");
				}
				supplied.Add(parameter);
			}
			return supplied;
		}

		static void Execute(SqlConnection connection, string sql)
		{
			using (var command = new MySqlCommand(sql, connection.Inner))
				command.ExecuteNonQuery();
		}

		/// <summary>Runs one statement; adds its results while fewer than tableLimit are kept. Returns the rows it touched.</summary>
		static int Query(SqlConnection connection, TSqlStatement statement, List<SqlParameter> parameters, List<DataTable> results, int tableLimit, int rowLimit)
		{
			using (var command = new MySqlCommand(statement.Sql, connection.Inner))
			{
				foreach (SqlParameter parameter in parameters)
					command.Parameters.Add(new MySqlParameter(parameter.Name, parameter.ProviderValue() ?? DBNull.Value));
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					do
					{
						if (reader.FieldCount > 0 && results.Count < tableLimit)
							results.Add(ReadTable(reader, statement.Probes, rowLimit));
					} while (reader.NextResult());
					return reader.RecordsAffected;
				}
			}
		}

		/// <summary>One result as a DataTable, with column names and types as SqlDataAdapter gives them.</summary>
		static DataTable ReadTable(MySqlDataReader reader, List<Probe> probes, int rowLimit)
		{
			int fields = reader.FieldCount;
			var probeOrdinals = new int[probes.Count];
			var kept = new List<int>();
			for (int i = 0; i < fields; i++)
			{
				string name = reader.GetName(i);
				if (name.StartsWith(TSqlRewriter.ProbeAlias, StringComparison.Ordinal))
					probeOrdinals[int.Parse(name.Substring(TSqlRewriter.ProbeAlias.Length), CultureInfo.InvariantCulture)] = i;
				else
					kept.Add(i);
			}
			var types = new Type[fields];
			for (int i = 0; i < fields; i++) types[i] = reader.GetFieldType(i);
			var retyped = new Type[fields];
			for (int k = 0; k < probes.Count; k++)
				retyped[probes[k].Column] = ProbedType(probes[k], types[probes[k].Column], types[probeOrdinals[k]]);

			var table = new DataTable();
			var names = ColumnNames(kept.Select(i => reader.GetName(i)).ToList());
			for (int c = 0; c < kept.Count; c++)
				table.Columns.Add(names[c], retyped[kept[c]] ?? types[kept[c]]);

			var values = new object[fields];
			var row = new object[kept.Count];
			for (int n = 0; n < rowLimit && reader.Read(); n++)
			{
				reader.GetValues(values);
				for (int k = 0; k < probes.Count; k++)
				{
					int column = probes[k].Column;
					if (retyped[column] != null) values[column] = ProbedValue(probes[k], values[column], values[probeOrdinals[k]], retyped[column]);
				}
				for (int c = 0; c < kept.Count; c++) row[c] = values[kept[c]];
				table.Rows.Add(row);
			}
			return table;
		}

		/// <summary>
		/// T-SQL's isnull takes the type of its first argument (isnull(intcol, '') is an int, 0 where
		/// intcol is NULL), where MariaDB's ifnull gives text; and T-SQL's avg of an integer is an
		/// integer, truncated. Returns the type the column should have, or null to keep it.
		/// </summary>
		static Type ProbedType(Probe probe, Type column, Type argument)
		{
			if (probe.Average)
			{
				if (column != typeof(decimal) || !IsInteger(argument)) return null;
				return argument == typeof(long) || argument == typeof(ulong) || argument == typeof(uint) ? typeof(long) : typeof(int);
			}
			return column == typeof(string) && (IsInteger(argument) || argument == typeof(decimal) || argument == typeof(double) || argument == typeof(float)) ? argument : null;
		}

		static object ProbedValue(Probe probe, object value, object argument, Type type)
		{
			if (probe.Average)
				return value is DBNull ? value : Convert.ChangeType(decimal.Truncate(Convert.ToDecimal(value, CultureInfo.InvariantCulture)), type, CultureInfo.InvariantCulture);
			if (!(argument is DBNull)) return argument;
			string literal = probe.Literal.Trim();
			if (literal.Length == 0) return Convert.ChangeType(0, type, CultureInfo.InvariantCulture);
			if (decimal.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number))
				return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
			throw new TSqlException("Conversion failed when converting the varchar value '" + probe.Literal + "' to data type " + type.Name + ".");
		}

		static bool IsInteger(Type type)
		{
			return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(sbyte)
				|| type == typeof(byte) || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort);
		}

		/// <summary>Unnamed columns become Column1, Column2, ...; a repeated name gets 1, 2, ... appended.</summary>
		static List<string> ColumnNames(List<string> names)
		{
			var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var result = new List<string>();
			foreach (string original in names)
			{
				string name = original == TSqlRewriter.UnnamedAlias ? "" : original;
				string stem = name.Length == 0 ? "Column" : name;
				if (name.Length == 0 || used.Contains(name))
				{
					int n = 1;
					while (used.Contains(stem + n)) n++;
					name = stem + n;
				}
				used.Add(name);
				result.Add(name);
			}
			return result;
		}
	}
}
