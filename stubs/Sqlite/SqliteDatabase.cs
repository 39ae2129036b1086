// Stand-in for the SQLite plug-in's wrapper (SqliteDatabase): runs the game's SQL as it is through
// Microsoft.Data.Sqlite on a database file under Application.persistentDataPath.
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SqliteDatabase
{
	readonly string connectionString;

	/// <summary>Opens (creating when missing) the database file of that name in the player's folder.</summary>
	public SqliteDatabase(string dbName)
	{
		string path = Path.Combine(Application.persistentDataPath, dbName);
		connectionString = new SqliteConnectionStringBuilder { DataSource = path }.ToString();
	}

	/// <summary>Loads the native SQLite library once, before any database is opened.</summary>
	public static void Setup()
	{
		SQLitePCL.Batteries_V2.Init();
	}

	/// <summary>Runs a statement that returns no rows.</summary>
	public void ExecuteNonQuery(string query)
	{
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = query;
				command.ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// Runs a query and returns its rows, each value by its stored type as the plug-in gives it:
	/// an integer as int (the low 32 bits, as sqlite3_column_int reads it), a real as double,
	/// text as string, a blob as byte[], NULL as null.
	/// </summary>
	public DataTable ExecuteQuery(string query)
	{
		DataTable table = new DataTable();
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = query;
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						DataRow row = new DataRow();
						for (int i = 0; i < reader.FieldCount; i++)
							row[reader.GetName(i)] = ReadValue(reader, i);
						table.Rows.Add(row);
					}
				}
			}
		}
		return table;
	}

	static object ReadValue(SqliteDataReader reader, int column)
	{
		if (reader.IsDBNull(column))
			return null;
		object value = reader.GetValue(column);
		if (value is long)
			return unchecked((int)(long)value);
		return value;
	}
}
