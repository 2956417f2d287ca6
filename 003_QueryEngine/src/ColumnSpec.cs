/*
 * Describes one column by ordinal, label, kind, sizing numbers, flags, nullability, default,
 * comment and an attribute map. All of these are set once in the constructor and read through
 * getters. Attribute keys are upper-cased when stored, and FindAttribute upper-cases its argument
 * too, so lookups ignore case. CopyAttributes and GetAttributeValues walk the same map through the
 * ConnectionStringEntries that y() returns.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal sealed class ColumnSpec
	{
		public readonly int Ordinal;

		public readonly string Label;

		public readonly string Kind;

		public readonly string Detail;

		public readonly string Unit;

		public readonly string Note;

		public readonly int Precision;

		public readonly int Scale;

		public readonly int Offset;

		public readonly int Size;

		public readonly int Flags;

		public readonly bool Nullable;

		public readonly string Default;

		public readonly string Comment;

		public readonly ColumnOptions Attributes;

		public ColumnSpec(int ordinal, string label, string kind, string detail, string unit, string note, int precision, int scale, int offset, int size, int flags, bool nullable, string defaultValue, string comment, ColumnOptions attributes)
		{
			this.Ordinal = ordinal;
			this.Label = label;
			this.Kind = kind;
			this.Detail = detail;
			this.Unit = unit;
			this.Note = note;
			this.Precision = precision;
			this.Scale = scale;
			this.Offset = offset;
			this.Size = size;
			this.Flags = flags;
			this.Nullable = nullable;
			this.Default = defaultValue;
			this.Comment = comment;
			// The attribute map is a new ColumnOptions filled here, so entries added to the
			// caller's map later are not seen. A null argument leaves it empty, and keys such as
			// "unit" and "Unit" collapse onto "UNIT".
			this.Attributes = new ColumnOptions();
			bool flag = attributes != null;
			if (flag)
			{
				for (ConnectionStringEntries i = attributes.y(); i.cS(); )
				{
					string key = (string)i.cY();
					this.Attributes.r(key.ToUpper(), attributes.a(key));
				}
			}
		}

		public int GetOrdinal()
		{
			int result = this.Ordinal;
			return result;
		}

		public string GetLabel()
		{
			string text = this.Label;
			return text;
		}

		public string GetKind()
		{
			string text = this.Kind;
			return text;
		}

		public string GetDetail()
		{
			string text = this.Detail;
			return text;
		}

		public string GetUnit()
		{
			string text = this.Unit;
			return text;
		}

		public string GetNote()
		{
			string text = this.Note;
			return text;
		}

		public int GetPrecision()
		{
			int result = this.Precision;
			return result;
		}

		public int GetScale()
		{
			int result = this.Scale;
			return result;
		}

		public int GetOffset()
		{
			int result = this.Offset;
			return result;
		}

		public int GetSize()
		{
			int result = this.Size;
			return result;
		}

		public int GetFlags()
		{
			int result = this.Flags;
			return result;
		}

		public bool IsNullable()
		{
			bool result = this.Nullable;
			return result;
		}

		public string GetDefault()
		{
			string text = this.Default;
			return text;
		}

		public string GetComment()
		{
			string text = this.Comment;
			return text;
		}

		/// <summary>
		/// Builds a separate ColumnOptions from the stored entries. The keys are already upper
		/// case, so the ToUpper here leaves them as stored.
		/// </summary>
		public ColumnOptions CopyAttributes()
		{
			ColumnOptions copy = new ColumnOptions();
			for (ConnectionStringEntries i = this.Attributes.y(); i.cS(); )
			{
				string key = (string)i.cY();
				copy.r(key.ToUpper(), this.Attributes.a(key));
			}
			return copy;
		}

		/// <summary>
		/// Returns the value stored under the upper-cased name, so "precision" finds an entry that
		/// was given as "Precision". A null name or a missing key gives null, and a stored value
		/// that is not a string makes the cast throw InvalidCastException.
		/// </summary>
		public string FindAttribute(string name)
		{
			string result;
			bool flag = this.Attributes != null && name != null;
			if (flag)
			{
				string text = name.ToUpper();
				bool flag2 = this.Attributes.ContainsKey(text);
				if (flag2)
				{
					result = (string)this.Attributes.a(text);
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Collects each item that cY() yields, the same items the other loops use as keys, into a
		/// ResultList. It returns what that list's M(typeof(string)) gives as a string array, and
		/// with no attributes the list stays empty.
		/// </summary>
		public string[] GetAttributeValues()
		{
			ResultList<string> list = new ResultList<string>();
			bool flag = this.Attributes != null;
			if (flag)
			{
				for (ConnectionStringEntries i = this.Attributes.y(); i.cS(); )
				{
					list.Add((string)i.cY());
				}
			}
			return list.M(typeof(string));
		}
	}
}
