/*
 * Holds descriptive fields for one data type and orders instances by Major, then Minor, then Name,
 * so sorting groups them by number pair. Compare exposes the same ordering as a static method that
 * can be passed where a comparison delegate is expected.
 */
using System;

namespace QueryRewriting
{
	internal class DataTypeInfo : IComparable<DataTypeInfo>
	{
		public string Name;
		public string Alias;
		public string Description;
		public string Catalog;
		public string Schema;
		public string Category;
		public string Label;
		public string Format;
		public string Prefix;
		public string Suffix;
		public bool IsEnabled;
		public int Major;
		public int Minor;

		public DataTypeInfo(string name, string alias, string description, string catalog, string schema, string category, string label, string prefix, string suffix, string format, bool isEnabled, int major, int minor)
		{
			Name = name;
			this.Alias = alias;
			this.Description = description;
			this.Catalog = catalog;
			this.Schema = schema;
			this.Category = category;
			this.Label = label;
			this.IsEnabled = isEnabled;
			this.Major = major;
			this.Minor = minor;
			this.Prefix = prefix;
			this.Suffix = suffix;
			this.Format = format;
		}

		/// <summary>
		/// Returns the difference of Major, or of Minor if Major ties, and falls back to string
		/// comparison of Name. Example: 2.1 sorts before 2.3 whatever the names are.
		/// </summary>
		public int CompareTo(DataTypeInfo other)
		{
			var result = Major - other.Major;
			if (result == 0) {
				result = this.Minor - other.Minor;
				if (result == 0)
					return this.Name.CompareTo(other.Name);
			}
			return result;
		}

		public static int Compare(DataTypeInfo left, DataTypeInfo right)
		{
			return left.CompareTo(right);
		}
	}
}
