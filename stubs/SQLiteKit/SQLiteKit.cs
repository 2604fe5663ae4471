// Stand-in for the SQLite kit (SQLiteDB, SQLiteQuery): one connection opened with Microsoft.Data.Sqlite, statements run through its SQLite handle.
using System;
using Microsoft.Data.Sqlite;
using SQLitePCL;

public class SQLiteDB
{
	SqliteConnection connection;

	internal sqlite3 Handle { get { return connection.Handle; } }

	public void Open(string path)
	{
		connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		connection.Open();
	}

	public void Close()
	{
		if (connection != null)
			connection.Close();
		connection = null;
	}

	public bool HasConnection() { return connection != null; }

	public void BeginTransaction() { Exec("BEGIN"); }
	public void CommitTransaction() { Exec("COMMIT"); }
	public void RollbackTransaction() { Exec("ROLLBACK"); }

	void Exec(string sql)
	{
		SqliteException.ThrowExceptionForRC(raw.sqlite3_exec(Handle, sql), Handle);
	}
}

/// <summary>One statement: '?' parameters bound by position (from 1) with BindAt; each Step runs it
/// to its next row (true) or to its end (false); columns are read by name.</summary>
public class SQLiteQuery
{
	readonly SQLiteDB db;
	sqlite3_stmt stmt;
	public string[] columnNames;

	public SQLiteQuery(SQLiteDB db, string sql)
	{
		this.db = db;
		Check(raw.sqlite3_prepare_v2(db.Handle, sql, out stmt));
		columnNames = new string[raw.sqlite3_column_count(stmt)];
		for (int i = 0; i < columnNames.Length; i++)
			columnNames[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
	}

	void Check(int rc)
	{
		SqliteException.ThrowExceptionForRC(rc, db.Handle);
	}

	public void BindAt(int value, int index) { Check(raw.sqlite3_bind_int(stmt, index, value)); }
	public void BindAt(long value, int index) { Check(raw.sqlite3_bind_int64(stmt, index, value)); }
	public void BindAt(ulong value, int index) { Check(raw.sqlite3_bind_int64(stmt, index, (long)value)); }
	public void BindAt(string value, int index)
	{
		Check(value == null ? raw.sqlite3_bind_null(stmt, index) : raw.sqlite3_bind_text(stmt, index, value));
	}

	public bool Step()
	{
		int rc = raw.sqlite3_step(stmt);
		if (rc == raw.SQLITE_ROW)
			return true;
		if (rc != raw.SQLITE_DONE)
			Check(rc);
		return false;
	}

	int Column(string name)
	{
		int i = Array.IndexOf(columnNames, name);
		if (i < 0)
			throw new ArgumentException("no column " + name);
		return i;
	}

	public int GetInteger(string column) { return raw.sqlite3_column_int(stmt, Column(column)); }
	public long GetInteger64(string column) { return raw.sqlite3_column_int64(stmt, Column(column)); }
	public string GetString(string column) { return raw.sqlite3_column_text(stmt, Column(column)).utf8_to_string(); }

	public void Release()
	{
		if (stmt != null)
			stmt.Dispose();
		stmt = null;
	}
}
