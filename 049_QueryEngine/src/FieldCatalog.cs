/*
 * Describes a set of fields, each with a name, value list, SQL, source, label, and enabled and
 * visible flags, under a title and description. Every per-field getter takes an index and returns
 * null or false, instead of throwing, when the index falls outside 0 to Count - 1. Display text
 * comes from splitting camel-case names into words.
 */
using System.Collections.Generic;
namespace QueryEngine;
internal class FieldCatalog
{
	private struct FieldEntry
	{
		public string Name;

		public string Values;

		public string Sql;

		public string Source;

		public string Label;

		public bool IsEnabled;

		public bool IsVisible;
	}

	private string title;

	private string description;

	private List<FieldEntry> entries;

	/// <summary>
	/// Puts a space before each uppercase letter, then trims: "OrderDate" gives "Order Date", and
	/// "ID" gives "I D". Null or empty input returns null.
	/// </summary>
	public static string SplitCamelCase(string value)
	{
		string result;
		if (!string.IsNullOrEmpty(value))
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			string text = value;
			foreach (char c in text)
			{
				if (char.IsUpper(c))
				{
					stringBuilder.Append(" ");
				}
				stringBuilder.Append(c);
			}
			result = stringBuilder.ToString().Trim(' ');
		}
		else
		{
			result = null;
		}
		return result;
	}

	public string Title()
	{
		return title;
	}

	public string Description()
	{
		return description;
	}

	public int Count()
	{
		return entries.Count;
	}

	public string GetName(int index)
	{
		string result;
		if (index >= 0 && index < entries.Count)
		{
			result = entries[index].Name;
		}
		else
		{
			result = null;
		}
		return result;
	}

	public string GetDisplayName(int index)
	{
		string result;
		if (index >= 0 && index < entries.Count)
		{
			result = SplitCamelCase(entries[index].Name);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Splits the comma list and trims spaces from each item, so "a, b ,c" gives a, b and c. Null
	/// Values gives null, and an empty string gives one empty item.
	/// </summary>
	public string[] GetSplitValues(int index)
	{
		string[] result = null;
		if (index >= 0 && index < entries.Count)
		{
			string values = entries[index].Values;
			if (values != null)
			{
				string[] array = values.Split(',');
				List<string> list = new List<string>();
				string[] array2 = array;
				foreach (string text in array2)
				{
					list.Add(text.Trim(' '));
				}
				result = list.ToArray();
			}
		}
		return result;
	}

	public string GetSql(int index)
	{
		string result;
		if (index >= 0 && index < entries.Count)
		{
			result = entries[index].Sql;
		}
		else
		{
			result = null;
		}
		return result;
	}

	public string GetSource(int index)
	{
		string result;
		if (index >= 0 && index < entries.Count)
		{
			result = entries[index].Source;
		}
		else
		{
			result = null;
		}
		return result;
	}

	public bool IsEnabled(int index)
	{
		bool result;
		if (index >= 0 && index < entries.Count)
		{
			result = entries[index].IsEnabled;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public bool IsVisible(int index)
	{
		bool result;
		if (index >= 0 && index < entries.Count)
		{
			result = entries[index].IsVisible;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public string GetLabel(int index)
	{
		string result;
		if (index >= 0 && index < entries.Count)
		{
			result = entries[index].Label;
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// A null title yields null here through SplitCamelCase.
	/// </summary>
	public override string ToString()
	{
		return SplitCamelCase(title);
	}
}
