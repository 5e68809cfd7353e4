// Stand-in for System.Data.OleDb with Microsoft's Jet OLE DB provider, which do not exist here.
// It holds only the members that DatabaseConverter calls and hands the work on to SQLite through
// Mono.Data.Sqlite: the "Data Source" of the connection string names the .mdb file, which is an
// SQLite database (empty.mdb is an empty file, i.e. an empty database). Access DDL that SQLite
// refuses is translated before it runs.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection Connection;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder();
			oleDb.ConnectionString = connectionString;
			SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
			sqlite.DataSource = (string)oleDb["Data Source"];
			Connection = new SqliteConnection(sqlite.ConnectionString);
		}

		public void Open()
		{
			Connection.Open();
		}

		public void Close()
		{
			Connection.Close();
		}
	}

	public class OleDbCommand
	{
		private SqliteCommand command;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			command = new SqliteCommand(Translate(commandText), connection.Connection);
		}

		public int ExecuteNonQuery()
		{
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// SQLite has no AUTOINCREMENT(seed, step) type. The counter becomes SQLite's own INTEGER
		/// PRIMARY KEY AUTOINCREMENT, which takes the place of an inline PRIMARY KEY on the same
		/// column; where another column is the key, it stays a plain INTEGER that nothing fills.
		/// </summary>
		private static string Translate(string sql)
		{
			if (sql.IndexOf("AUTOINCREMENT(1,1) PRIMARY KEY ") >= 0)
			{
				return sql.Replace("AUTOINCREMENT(1,1) PRIMARY KEY ", "INTEGER PRIMARY KEY AUTOINCREMENT");
			}
			if (sql.IndexOf(" PRIMARY KEY ") >= 0)
			{
				return sql.Replace("AUTOINCREMENT(1,1)", "INTEGER");
			}
			return sql.Replace("AUTOINCREMENT(1,1)", "INTEGER PRIMARY KEY AUTOINCREMENT");
		}
	}

	public class OleDbDataAdapter
	{
		internal SqliteDataAdapter Adapter;

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			Adapter = new SqliteDataAdapter(selectCommandText, selectConnection.Connection);
		}

		public DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType, string srcTable)
		{
			return Adapter.FillSchema(dataSet, schemaType, srcTable);
		}

		public int Fill(DataSet dataSet, string srcTable)
		{
			return Adapter.Fill(dataSet, srcTable);
		}

		public int Update(DataSet dataSet, string srcTable)
		{
			return Adapter.Update(dataSet, srcTable);
		}
	}

	public class OleDbCommandBuilder
	{
		private SqliteCommandBuilder builder;

		public OleDbCommandBuilder(OleDbDataAdapter adapter)
		{
			builder = new SqliteCommandBuilder(adapter.Adapter);
		}

		public string QuotePrefix
		{
			get { return builder.QuotePrefix; }
			set { builder.QuotePrefix = value; }
		}

		public string QuoteSuffix
		{
			get { return builder.QuoteSuffix; }
			set { builder.QuoteSuffix = value; }
		}
	}
}
