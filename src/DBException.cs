/*
 * An exception that prints its message and releases the query when constructed.
 */
using UnityEngine;
using System;

class DBException:Exception
{
	public DBException(SQLiteQuery query,string msg):base(msg)
	{
		Console.print(msg);
		query.Release();
	}
}
