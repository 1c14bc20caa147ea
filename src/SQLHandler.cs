/*
 * Stores typed values as text in one key-value table. The constructor creates the table if it is
 * missing. Set converts the value to invariant text and upserts it, and Get reads it back and
 * converts it to the requested type, or returns the default when the key is absent. Every call
 * opens and closes its own connection, so instances share only the database file.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Game-wide values kept by key in the SystemData table of a SQLite file under Application.persistentDataPath.
/// </summary>
public class SQLHandler
{
    private readonly string connectionString = "Data Source=" + Path.Combine(Application.persistentDataPath, "game.db");

    public SQLHandler()
    {
        Execute("CREATE TABLE IF NOT EXISTS SystemData (Key TEXT PRIMARY KEY, Value TEXT)", null, null);
    }

    public T GetSystemData<T>(string key, T defaultValue)
    {
        // When no row has the key, ExecuteScalar returns null and the default is returned.
        object value = Execute("SELECT Value FROM SystemData WHERE Key = $key", key, null);
        // Invariant conversion turns the stored text "1" back into int 1. Text that cannot be read
        // as T makes ChangeType throw.
        return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    public void SetSystemData<T>(string key, T value)
    {
        // INSERT OR REPLACE overwrites an existing key, so Set("x", 1) followed by Set("x", 2)
        // leaves "2".
        Execute("INSERT OR REPLACE INTO SystemData (Key, Value) VALUES ($key, $value)", key, Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    private object Execute(string sql, string key, string value)
    {
        using (var connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            // Both parameters are always bound, with null sent as DBNull, so one helper serves
            // statements that use none, one or both of them.
            command.Parameters.AddWithValue("$key", (object)key ?? DBNull.Value);
            command.Parameters.AddWithValue("$value", (object)value ?? DBNull.Value);
            return command.ExecuteScalar();
        }
    }
}
