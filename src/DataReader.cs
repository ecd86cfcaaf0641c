using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Debuger = SGF.Debuger;

/// <summary>
/// Reads the game's data tables. Each table is a tab-separated text file named after it in the
/// Data folder beside the game: a header line naming each column's field, then a row a line.
/// A column named "a.b" fills field b of the row's field a. Lines starting with # are skipped.
/// A missing table reads as empty.
/// </summary>
public static class DataReader
{
	public const string FileExtension = ".tsv";

	public static string DataFolder
	{
		get { return Path.Combine(AppContext.BaseDirectory, "Data"); }
	}

	/// <summary>
	/// Every row of the table, in file order.
	/// </summary>
	public static List<T> LoadImportData<T>(string tableName) where T : new()
	{
		List<T> rows = new List<T>();
		string path = Path.Combine(DataFolder, tableName + FileExtension);
		if (!File.Exists(path))
		{
			Debuger.LogWarning("Data table not found: " + path);
			return rows;
		}

		string[] header = null;
		int lineNumber = 0;
		foreach (string line in File.ReadAllLines(path))
		{
			lineNumber++;
			if (line.Trim().Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			string[] cells = line.Split('\t');
			if (header == null)
			{
				header = cells;
				continue;
			}
			T row = new T();
			for (int i = 0; i < header.Length && i < cells.Length; i++)
			{
				try
				{
					SetField(row, header[i].Trim(), cells[i].Trim());
				}
				catch (Exception e)
				{
					Debuger.LogError(string.Format("{0}{1} line {2}, column {3}: {4}", tableName, FileExtension, lineNumber, header[i], e.Message));
				}
			}
			rows.Add(row);
		}
		return rows;
	}

	/// <summary>
	/// The table's rows by the value of their key field; a later row with the same key replaces
	/// an earlier one.
	/// </summary>
	public static Dictionary<TKey, T> LoadTable<TKey, T>(string tableName, string keyField) where T : new()
	{
		Dictionary<TKey, T> table = new Dictionary<TKey, T>();
		foreach (T row in LoadImportData<T>(tableName))
		{
			table[KeyOf<TKey, T>(row, keyField)] = row;
		}
		return table;
	}

	/// <summary>
	/// The table's rows grouped by the value of their key field, in file order.
	/// </summary>
	public static Dictionary<TKey, List<T>> LoadTableList<TKey, T>(string tableName, string keyField) where T : new()
	{
		Dictionary<TKey, List<T>> table = new Dictionary<TKey, List<T>>();
		foreach (T row in LoadImportData<T>(tableName))
		{
			TKey key = KeyOf<TKey, T>(row, keyField);
			List<T> group;
			if (!table.TryGetValue(key, out group))
			{
				group = new List<T>();
				table[key] = group;
			}
			group.Add(row);
		}
		return table;
	}

	/// <summary>
	/// The row with that key, or the default when there is none.
	/// </summary>
	public static T GetTableRow<TKey, T>(Dictionary<TKey, T> table, TKey key)
	{
		T row;
		if (table == null || key == null || !table.TryGetValue(key, out row))
		{
			return default(T);
		}
		return row;
	}

	/// <summary>
	/// The rows with that key, or an empty list when there are none.
	/// </summary>
	public static List<T> GetTableList<TKey, T>(Dictionary<TKey, List<T>> table, TKey key)
	{
		List<T> rows;
		if (table == null || key == null || !table.TryGetValue(key, out rows))
		{
			return new List<T>();
		}
		return rows;
	}

	private static TKey KeyOf<TKey, T>(T row, string keyField)
	{
		FieldInfo field = FieldOf(typeof(T), keyField);
		return (TKey)Convert.ChangeType(field.GetValue(row), typeof(TKey), CultureInfo.InvariantCulture);
	}

	private static FieldInfo FieldOf(Type type, string name)
	{
		FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (field == null)
		{
			throw new MissingFieldException(type.Name, name);
		}
		return field;
	}

	private static void SetField(object target, string column, string text)
	{
		int dot = column.IndexOf('.');
		if (dot >= 0)
		{
			FieldInfo outer = FieldOf(target.GetType(), column.Substring(0, dot));
			object inner = outer.GetValue(target) ?? Activator.CreateInstance(outer.FieldType);
			SetField(inner, column.Substring(dot + 1), text);
			outer.SetValue(target, inner);
			return;
		}
		FieldInfo field = FieldOf(target.GetType(), column);
		field.SetValue(target, Parse(field.FieldType, text));
	}

	private static object Parse(Type type, string text)
	{
		if (type == typeof(string))
		{
			return text;
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, text, true);
		}
		if (type == typeof(bool) && (text == "0" || text == "1"))
		{
			return text == "1";
		}
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}
}
