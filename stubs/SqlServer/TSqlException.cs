// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. This is the error the
// stand-in raises where SQL Server itself would have reported one (a missing parameter or
// variable, an unknown label, a failed conversion). Errors MariaDB reports come through as
// MySqlConnector's MySqlException; both are DbExceptions. No caller catches either by type.

using System.Data.Common;

namespace System.Data.SqlClient
{
	internal sealed class TSqlException : DbException
	{
		public TSqlException(string message) : base(message) { }
	}
}
