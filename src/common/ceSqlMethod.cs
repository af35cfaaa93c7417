using System;
using System.Data;
using Npgsql;

namespace ra.ce.common.ceSqlMethod
{
	/// <summary>
	/// One database connection, its open transaction and its last error, on PostgreSQL.
	/// sqlFinance, sqlMaster and sqlWorkRef each close it over themselves, so each keeps its own state.
	/// </summary>
	public class SqlMethod<TConnection>
	{
		public static string SqlServerName = "";
		public static string SqlDatabaseName = "";
		public static string SqlUserName = "";
		public static string SqlUserPass = "";

		private static NpgsqlConnection conn;
		private static NpgsqlTransaction trans;
		private static string errMsg = "";

		public static string GetErrorMsg { get { return errMsg; } }

		public static NpgsqlTransaction GetTransaction { get { return trans; } }

		private static bool Fail(Exception ex)
		{
			errMsg = ex.Message;
			return false;
		}

		private static NpgsqlCommand Command(string sql)
		{
			return new NpgsqlCommand(sql, conn, trans);
		}

		public static bool OpenSqlConnection()
		{
			try
			{
				// "host,port" names the port, as a SQL Server name does.
				string[] server = SqlServerName.Split(',');
				NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
				builder.Host = server[0];
				if (server.Length > 1) builder.Port = int.Parse(server[1]);
				builder.Database = SqlDatabaseName;
				builder.Username = SqlUserName;
				builder.Password = SqlUserPass;

				if (conn != null) conn.Close();
				trans = null;
				conn = new NpgsqlConnection(builder.ConnectionString);
				conn.Open();
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		public static bool OpenTable(string table, string sql, ref DataSet ds)
		{
			NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
			return OpenTable(table, sql, ref ds, ref adapter);
		}

		public static bool OpenTable(string table, string sql, ref DataSet ds, ref NpgsqlDataAdapter adapter)
		{
			try
			{
				adapter.SelectCommand = Command(sql);
				if (ds.Tables.Contains(table)) ds.Tables[table].Clear();
				adapter.Fill(ds, table);
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		public static bool OpenTableAppend(string table, string sql, ref DataSet ds)
		{
			try
			{
				new NpgsqlDataAdapter(Command(sql)).Fill(ds, table);
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		// A stored procedure here is a function that returns rows.
		public static bool OpenTableWithSP_Params(string database, string spName, string table, ref DataSet ds)
		{
			return OpenTable(table, "Select * From " + spName + "()", ref ds);
		}

		public static bool ExecuteNonQuery(string sql)
		{
			try
			{
				Command(sql).ExecuteNonQuery();
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		public static bool ExecuteScalar(string sql, ref double value)
		{
			try
			{
				value = ConvertUtil.ConvertObjToDouble(Command(sql).ExecuteScalar());
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		public static bool ExecuteScalarNumRec(string sql, ref int count)
		{
			try
			{
				count = ConvertUtil.ConvertObjToInt(Command(sql).ExecuteScalar());
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		// True when the count query finds no record: the key is free.
		public static bool ChkPrimary(string sql)
		{
			int count = 0;
			return ExecuteScalarNumRec(sql, ref count) && count == 0;
		}

		public static bool RecordExist(string sql, ref bool exist)
		{
			try
			{
				using (NpgsqlDataReader reader = Command(sql).ExecuteReader())
					exist = reader.Read();
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		public static bool UpdateTable(string table, ref NpgsqlDataAdapter adapter, ref DataSet ds)
		{
			try
			{
				adapter.Update(ds, table);
				return true;
			}
			catch (Exception ex) { return Fail(ex); }
		}

		public static void BeginTrans()
		{
			trans = conn.BeginTransaction();
		}

		public static void CommitTrans()
		{
			trans.Commit();
			trans = null;
		}

		public static void RollbackTrans()
		{
			trans.Rollback();
			trans = null;
		}
	}

	/// <summary>The finance database: transactions and the branch's masters.</summary>
	public class sqlFinance : SqlMethod<sqlFinance> { }

	/// <summary>The finance master database: currencies, credit terms, financial years.</summary>
	public class sqlMaster : SqlMethod<sqlMaster> { }

	/// <summary>The work master database: traders.</summary>
	public class sqlWorkRef : SqlMethod<sqlWorkRef> { }
}
