// Stands in for System.Data.OleDb with the Jet provider (not on Mono): the members the program calls,
// run on SQLite through Mono.Data.Sqlite; the Jet connection string's Data Source names the database file.
using System;
using System.Collections;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection : IDisposable
	{
		internal SqliteConnection sqlite;

		public OleDbConnection(string connectionString)
		{
			string file = "";
			foreach(string part in connectionString.Split(';'))
			{
				string[] pair = part.Split(new char[] {'='}, 2);
				if(pair.Length == 2 && pair[0].Trim().ToLower() == "data source")
					file = pair[1].Trim().Replace('\\', '/');
			}
			this.sqlite = new SqliteConnection("Data Source=" + file + ";Version=3;FailIfMissing=True");
		}

		public ConnectionState State
		{
			get { return this.sqlite.State; }
		}

		public void Open()
		{
			this.sqlite.Open();
		}

		public void Close()
		{
			this.sqlite.Close();
		}

		public void Dispose()
		{
			this.sqlite.Dispose();
		}
	}

	public class OleDbParameterCollection
	{
		internal ArrayList values = new ArrayList();

		// OleDb binds ? placeholders by position; the name is not used.
		public void AddWithValue(string parameterName, object value)
		{
			this.values.Add(value);
		}
	}

	public class OleDbCommand : IDisposable
	{
		private string commandText;
		private OleDbConnection connection;
		private OleDbParameterCollection parameters = new OleDbParameterCollection();

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			this.commandText = cmdText;
			this.connection = connection;
		}

		public OleDbParameterCollection Parameters
		{
			get { return this.parameters; }
		}

		private SqliteCommand Build()
		{
			SqliteCommand cmd = new SqliteCommand(this.commandText, this.connection.sqlite);
			foreach(object value in this.parameters.values)
				cmd.Parameters.Add(new SqliteParameter { Value = value ?? DBNull.Value });
			return cmd;
		}

		public int ExecuteNonQuery()
		{
			using(SqliteCommand cmd = this.Build())
				return cmd.ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			using(SqliteCommand cmd = this.Build())
				return cmd.ExecuteScalar();
		}

		public OleDbDataReader ExecuteReader()
		{
			return new OleDbDataReader(this.Build());
		}

		public void Dispose()
		{
		}
	}

	public class OleDbDataReader : IDisposable
	{
		private SqliteCommand cmd;
		private SqliteDataReader reader;

		internal OleDbDataReader(SqliteCommand cmd)
		{
			this.cmd = cmd;
			this.reader = cmd.ExecuteReader();
		}

		public object this[int i]
		{
			get { return this.reader[i]; }
		}

		public bool Read()
		{
			return this.reader.Read();
		}

		public void Close()
		{
			this.reader.Close();
			this.cmd.Dispose();
		}

		public void Dispose()
		{
			this.Close();
		}
	}
}
