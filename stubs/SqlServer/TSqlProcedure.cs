// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. This file runs commands
// with CommandType.StoredProcedure.
//
// The stored-procedure convention. A T-SQL procedure hands back its RETURN value through the
// ReturnValue parameter; a MariaDB procedure cannot RETURN a value, so the procedures behind the
// DAL's StoredProcedure commands are written for MariaDB as:
//
//     CREATE PROCEDURE name(IN p1 ..., IN p2 ..., OUT result INT) ... SET result = 1; ... END
//
//   - The IN parameters come in the order in which the caller adds its parameters to the
//     command (positional: MariaDB does not bind by name). For the SynoDex DAL that is
//       userinterface.checkfunctionatserver / CheckFunctionAtServerDelete:  (value)
//       ExecAfterSave's procedure:                                          (id, isadd)
//       billconstruct.checkprocedure:                                       (billid, userid)
//   - One last OUT parameter takes the place of the RETURN value when the command has a
//     ReturnValue parameter (all of the DAL's do: @return). The stand-in runs
//         CALL name(@p1, @p2, @return); SELECT @return
//     with @return a session variable named like the ReturnValue parameter, and sets that
//     parameter's Value to the result, as an int when it is a whole number (SQL Server's RETURN
//     gives an int; NULL, no value set, gives 0 as a T-SQL procedure without RETURN does).
//   - A name written as dbo.name or [dbo].[name] is called as name in the current database.
// The procedures themselves are database content, shipped with the metadata that names them.

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MySqlConnector;

namespace System.Data.SqlClient
{
	internal static partial class TSqlRunner
	{
		public static List<DataTable> RunProcedure(SqlCommand command, int tableLimit, int rowLimit, out int affected)
		{
			List<Token> name = TSqlLexer.Tokenize(command.CommandText);
			if (name.Count >= 2 && name[0].IsName && name[0].Name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && name[1].IsSymbol("."))
				name.RemoveRange(0, 2);
			for (int i = 0; i < name.Count; i++)
			{
				bool part = i % 2 == 0 ? name[i].IsName : name[i].IsSymbol(".");
				if (!part) throw new TSqlException("Could not find stored procedure '" + command.CommandText + "'.");
				if (name[i].IsName) name[i] = Token.Quoted(name[i].Name, false);
			}

			List<SqlParameter> inputs = Supplied(command);
			SqlParameter returnValue = command.Parameters.Items.FirstOrDefault(p => p.Direction == ParameterDirection.ReturnValue);
			var arguments = inputs.Select(p => p.Name).ToList();
			if (returnValue != null) arguments.Add(returnValue.Name);
			string call = "CALL " + TSqlLexer.Emit(name) + "(" + string.Join(", ", arguments) + ")";

			var results = new List<DataTable>();
			SqlConnection connection = command.Connection;
			if (returnValue != null) Execute(connection, "SET " + returnValue.Name + " = NULL");
			affected = Query(connection, new TSqlStatement { Sql = call }, inputs, results, tableLimit, rowLimit);
			if (returnValue != null)
			{
				using (var select = new MySqlCommand("SELECT " + returnValue.Name, connection.Inner))
					returnValue.Value = ReturnCode(select.ExecuteScalar());
			}
			return results;
		}

		static object ReturnCode(object value)
		{
			if (value == null || value is DBNull) return 0;
			if (value is byte[] bytes) value = System.Text.Encoding.UTF8.GetString(bytes);
			if (decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out decimal number)
				&& number >= int.MinValue && number <= int.MaxValue)
				return (int)number;
			return value;
		}
	}
}
