using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Common;

namespace SynoDex.DAL
{
	/// <summary>
	///		This Data Accessing Component is a Help within Database
	/// </summary>
	public class SqlHelper
	{
		/// <summary>
		///		Tell the function in this class whether is in a Transaction
		/// </summary>
		public bool InTrans = false;
		/// <summary>
		/// Both are set only by the constructor that joins a caller's transaction, and they stay
		/// owned by that caller. In every other mode each call opens and closes its own connection.
		/// </summary>
		protected SqlConnection connection;
		protected SqlTransaction trans;
		protected string connectString;
		/// <summary>
		///  Config is a class that By this class You Can access Database 
		/// Or Diffrent Database
		/// </summary>
		protected Common.Config SystemConfig = null;
		/// <summary>
		/// Tell you Whether it Come to a Error when using  TranSQL
		/// </summary>
		protected string TranError = ""
			+ " if @@error<>0 goto err "
			;
		/// <summary>
		/// You can begin a transaction By call add a TranBegin before a SQL command
		/// </summary>
		protected string TranBegin = " Begin transaction ";
		/// <summary>
		/// You must have a end of a transaction
		/// </summary>
		protected string TranEnd = ""
			+ " commit transaction  return  err: rollback transaction   return ";

		/// <summary>
		/// Default Constructor Function that will initialize the ConnectString
		/// </summary>
		protected SqlHelper()
		{
            connectString = ConfigurationManager.AppSettings["ConnectString"];
        }
        /// <param name="config">A Param that will use to String</param>
        protected SqlHelper(Common.Config config)
		{
			SystemConfig = config;
			connectString = ConfigurationManager.AppSettings["ConnectString"];
		}
		protected SqlHelper(string strConn)
		{
			connectString = strConn;
		}
		protected SqlHelper(ref System.Data.SqlClient.SqlConnection connection, ref System.Data.SqlClient.SqlTransaction trans)
		{
			this.connection = connection;
			this.trans = trans;
			// Setting InTrans makes CloseConnection and every query method leave the shared
			// connection open for the caller.
			connectString = connection.ConnectionString;
			InTrans = true;
		}
		protected System.Data.SqlClient.SqlConnection Connection
		{
			get{ return connection;}
			set{ connection = value;}
		}
		protected System.Data.SqlClient.SqlTransaction Trans
		{
			get { return trans;}
			set { trans = value;}
		}

		/// <summary>
		/// The caller gets an already opened connection and must close it.
		/// </summary>
		protected SqlConnection getConnnection() 
		{
			SqlConnection connection = new SqlConnection(connectString);
			connection.Open();
			return connection;
		}

		protected void OpenConnection(ref SqlConnection m_conn)
		{
			// Only a Closed connection is opened; any other state is left unchanged.
			if(m_conn != null && m_conn.State == ConnectionState.Closed)
				m_conn.Open();
		}

		protected void CloseConnection(ref SqlConnection m_conn)
		{
			if(CheckInTrans()) return;
			if(m_conn != null && m_conn.State == ConnectionState.Open)
				m_conn.Close();
		}

		protected bool CheckInTrans()
		{
			return InTrans;
		}

		/// <summary>
		/// Query with a sql_commadn, and return a dataset result
		/// </summary>
		/// <param name="strSql">A SQL command String</param>
		/// <param name="paras">These Command need to use some SQL param</param>
		protected DataSet DsQuery(string strSql, params System.Data.SqlClient.SqlParameter[] paras)
		{
			System.Data.SqlClient.SqlCommand cmd;
			System.Data.SqlClient.SqlConnection connection = null;
			if(CheckInTrans())
			{
				// A command on a connection with a pending transaction must be given that
				// transaction, or SqlClient refuses to run it.
				cmd = new System.Data.SqlClient.SqlCommand(strSql, this.connection, trans);
			}
			else
			{
				connection = new System.Data.SqlClient.SqlConnection(connectString);
				cmd = new System.Data.SqlClient.SqlCommand(strSql, connection);
			}
			
			try
			{
				if(paras != null)
				{
					foreach(System.Data.SqlClient.SqlParameter para in paras)
					{
                        // A SqlParameter can belong to only one command at a time, so the same
                        // instance cannot be passed to a second call while still attached here.
                        cmd.Parameters.Add(para);
					}
				}
				System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(cmd);
				System.Data.DataSet ds = new DataSet();
				// Fill opens a closed connection itself and closes it again afterwards.
				adapter.Fill(ds);
				return ds;
			}
			finally
			{
				if(connection != null && connection.State == ConnectionState.Open) connection.Close();
			}

		}


		protected DataTable DtQuery(string strSql, params System.Data.SqlClient.SqlParameter[] paras)
		{
			// The SQL must return at least one result set, or Tables[0] throws.
			return DsQuery(strSql, paras).Tables[0];
		}

		protected DataRow DrQuery(string strSql, params System.Data.SqlClient.SqlParameter[] paras)
		{
			DataTable dt = DsQuery(strSql, paras).Tables[0];
			if(dt.Rows.Count == 0) return null;
			return dt.Rows[0];
		}

		/// <summary>
		/// Those method use to return a single data
		/// </summary>
		public object ScalarQuery(string strSql, params System.Data.SqlClient.SqlParameter [] paras)
		{
			System.Data.SqlClient.SqlCommand cmd;
			System.Data.SqlClient.SqlConnection connection = null;
			object result;
			try
			{
				if(CheckInTrans())
				{
					cmd = new System.Data.SqlClient.SqlCommand(strSql, this.connection, trans);
				}
				else
				{
					connection = new System.Data.SqlClient.SqlConnection(connectString);
					cmd = new System.Data.SqlClient.SqlCommand(strSql, connection);
					connection.Open();
				}
				if(paras != null)
				{
					foreach(System.Data.SqlClient.SqlParameter para in paras)
					{
                        cmd.Parameters.Add(para);
					}
				}
				// Returns null when there are no rows and DBNull when the first column is NULL.
				result = cmd.ExecuteScalar();
			}
			finally
			{
				if(connection != null && connection.State == ConnectionState.Open) connection.Close();
				
			}
			return result;


		}

		/// <summary>
		/// check a filed exist or not in the Database
		/// </summary>
		protected bool CheckExistsField(string tableName, string columnName)
		{
			// Only user tables (type 'u') are searched. count(*) always yields one row, so
			// ToString below never sees null. A null name becomes DBNull, matches nothing and
			// gives false.
			string sql = " select count(*) from sysobjects a,syscolumns b " 
				+ " where a.type = 'u' and a.name = @tableName and " 
				+ " a.id = b.id and b.name = @columnName";
			if(this.ScalarQuery(sql,
				new System.Data.SqlClient.SqlParameter("@tableName", (object)tableName ?? DBNull.Value),
				new System.Data.SqlClient.SqlParameter("@columnName", (object)columnName ?? DBNull.Value)).ToString() != "0")
			{
				return true;
			}
			return  false;
		}



		/// <summary>
		/// Execute Nonquery without a store procecudre
		/// </summary>
		/// <param name="strSql">a Sql command</param>
		protected int ExecNonQuery(string strSql, params System.Data.SqlClient.SqlParameter[] paras)
		{
			System.Data.SqlClient.SqlCommand cmd;
			System.Data.SqlClient.SqlConnection connection = null;
			try
			{
				if(CheckInTrans())
				{
					cmd = new System.Data.SqlClient.SqlCommand(strSql, this.connection, trans);
				}
				else
				{
					connection = new System.Data.SqlClient.SqlConnection(connectString);
					cmd = new System.Data.SqlClient.SqlCommand(strSql, connection);
					connection.Open();
				}
				if(paras != null)
				{
					foreach(System.Data.SqlClient.SqlParameter para in paras)
					{
                        cmd.Parameters.Add(para);
					}
				}
				// Returns the rows affected, or -1 when the batch reports none, for example under
				// SET NOCOUNT ON.
				int result = cmd.ExecuteNonQuery();

				return result ;
			}
			catch(Exception exp)
			{
				throw exp;
			}
			finally
			{
				if(connection != null && connection.State == ConnectionState.Open) connection.Close();
			}
		}
		/// <summary>
		/// Execute Nonquery withs a store procecudre
		/// </summary>
		protected int ExecNonStoreProcedureQuery(string strSql, params System.Data.SqlClient.SqlParameter[] paras)
		{
			System.Data.SqlClient.SqlCommand cmd;
			System.Data.SqlClient.SqlConnection connection = null;
			try
			{
				if(CheckInTrans())
				{
					cmd = new System.Data.SqlClient.SqlCommand(strSql, this.connection, trans);
				}
				else
				{
					connection = new System.Data.SqlClient.SqlConnection(connectString);
					cmd = new System.Data.SqlClient.SqlCommand(strSql, connection);
					connection.Open();
				}
				cmd.CommandType = CommandType.StoredProcedure;
				if(paras != null)
				{
					foreach(System.Data.SqlClient.SqlParameter para in paras)
					{
                        cmd.Parameters.Add(para);
					}
				}
				int result = cmd.ExecuteNonQuery();

				return result ;
			}
			catch(Exception exp)
			{
				throw exp;
			}
			finally
			{
				if(connection != null && connection.State == ConnectionState.Open) connection.Close();
			}
		}

	}
}
