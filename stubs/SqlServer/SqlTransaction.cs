// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. The SynoDex DAL names this
// type (SqlHelper's transaction-joining constructor and the SqlCommand constructor) but never
// calls a member of it, and nothing in this stand-in begins one: T-SQL batches run their own
// BEGIN / COMMIT / ROLLBACK TRANSACTION.

namespace System.Data.SqlClient
{
	public sealed class SqlTransaction
	{
		SqlTransaction() { }
	}
}
