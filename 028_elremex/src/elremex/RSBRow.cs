/*
 * Holds a row as a map from column name to position, plus a list of values at those positions,
 * where each value is a string, a list of strings or null. A new name gets the next position from
 * the column count. SetData replaces a value, and AddValue turns repeated values into a list.
 * nullIndexes marks positions whose only value so far was an added null, so that the next AddValue
 * keeps that null as the first list entry. Name lookups fall back to schema-qualified names when
 * the name has no colon.
 */
using System;

namespace elremex
{
	/// <summary>
	/// The implementation of the RSB Row. 
	/// </summary>
	internal sealed class RSBRow
	{
		public static RSBRow Clone(RSBRow source)
		{
			if (source == null)
				return null;

			RSBRow copy = new RSBRow(source.IsCaseSensitive());

			// The column map is copied entry by entry with the same positions, and each value goes
			// to the same index, so positions match the source exactly.
			AyG copyColumns = copy.GetColumnIndexes();
			AyA keys = Auc.Cu(source.columns);
			while (keys.qD())
			{
				string name = (string)keys.qH();
				int index = (int)source.columns.i(name);

				copyColumns.n(name, (object)index);
			}

			Abt copyValues = copy.GetValues();
			copyValues.k(source.values.k());
			for (int k = 0; k < source.values.k(); k++)
				copyValues.s(source.values.c(k), k);

			return copy;
		}

		public void CopyFrom(RSBRow source)
		{
			if (source == null)
				return;

			AyA keys = Auc.Cu(source.columns);
			while (keys.qD())
			{
				string name = (string)keys.qH();
				int index = (int)source.columns.i(name);

				object data = source.values.c(index);

				// This goes through SetData by name, so columns new to this row get this row's
				// next free positions, which can differ from the source's.
				SetData(name, data);
			}
		}

		private AyG columns = new AyG();
		private Abt values = new Abt();
		private Abt schemas = new Abt();

		private bool caseSensitive = false;

		internal Abf<int> nullIndexes = new Abf<int>();

		public RSBRow(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;
		}

		public bool IsCaseSensitive()
		{
			return caseSensitive;
		}

		public void SetCaseSensitive(bool value)
		{
			if (value == false && columns.s() > 0)
				throw new CodedException("RSBItem", "An item that already has attributes " +
					"cannot be changed from case-sensitive to case-insensitive.");
			
			caseSensitive = value;
		}

		public AyG GetColumnIndexes()
		{
			return columns;
		}

		public void SetColumnIndexes(AyG value)
		{
			this.columns = value;
		}

		public int GetColumnIndex(string name)
		{
			if (this.columns.ContainsKey(name))
				return (int)columns.i(name);
			return -1;
		}

		public Abt GetValues()
		{
			return this.values;
		}

		public void SetDataAt(object data, int index)
		{
			// Indexes outside 0..4096 are ignored without error; when the value count is smaller
			// than index + 1 it is set to index + 1 before the write.
			if (index < 0 || index > 4096)
				return;
			if (this.values.k() < index + 1)
				this.values.k(index + 1);

			this.values.s(data, index);
		}

		public object GetData(string name)
		{
			int index = FindColumnIndex(name);

			object data = this.GetData(index);

			return data;
		}

		public object GetData(int index)
		{
			if (index < 0 || index + 1 > this.values.k())
				return null;
			return this.values.T(index);
		}

		public string GetValue(int index, int position)
		{
			String value = null;

			// Position 0 of a plain string gives that string. A list gives its entry at that
			// position, or null when the position is past its end, and any other value gives null.
			if (index < 0 || index + 1 > this.values.k())
				return null;

			object data = this.values.T(index);

			if (data is String && position == 0)
			{
				value = (String)data;
			}
			else if (data is Abt)
			{
				if (((Abt)data).k() > position)
				{
					value = (String)((Abt)data).T(position);
				}
			}

			return value;
		}

		public Abt GetDataList(string name)
		{
			Abt iVal = null;
			object data = this.GetData(name);
			// A plain string comes back in a new one-element list, but a stored list is returned
			// itself, so changes to it change the row.
			if (data is String)
			{
				iVal = new Abt();
				iVal.Add(data);
			}
			else if (data is Abt)
			{
				iVal = (Abt)data;
			}

			return iVal;
		}

		public void SetValues(Abt value)
		{
			this.values = value;
		}

		public Abt GetSchemas()
		{
			return this.schemas;
		}

		public void SetSchemas(Abt value)
		{
			this.schemas = value;
		}

		public void FindMatchingColumns(Aux pattern, AyG matches, bool unused)
		{
			// loop thru each attribute and throw the matching names in the key list
			AyA keys = Auc.Cu(this.columns);
			while (keys.qD())
			{
				int colon = 0;
				bool schemaMatch = false;
				bool nameMatch = false;
				string key = (string)keys.qH();

				string schema = "";
				string name = "";
				colon = key.IndexOf(':');

				if (colon != -1)
				{
					int at = key.IndexOf('@');
					if (at >= 0 && colon > at)
						colon = -1;
				}

				if (colon != -1)
				{
					schema = Ays.o(key, 0, colon);
					name = Ays.E(key, colon + 1);
				}
				else
				{
					name = key;
				}

				if (pattern.T != null)
				{
					if (ALP.f(schema, pattern.T))
						schemaMatch = true;
				}
				else
				{
					if (schema.Equals(""))
						schemaMatch = true;

					if (Amt.L(5) && pattern.B.Equals("*"))
						schemaMatch = true;
				}

				if (pattern.B != null)
				{
					if (pattern.m)
					{
						if (ALP.f(name, pattern.B))
							nameMatch = true;
					}
					else
					{
						if (pattern.B.Equals(name))
							nameMatch = true;
					}
				}

				if (schemaMatch && nameMatch)
				{
					// Indexed patterns never match columns; only plain names are reported.
					if (pattern.g == false)
					{
						matches.n(key, "");
					}
				}
			}
		}

		public int FindColumnIndex(string name)
		{
			object index = this.columns.i(name);

			if (index == null)
			{
				// if there was no colname defined - check the scheman and try that
				if (name.IndexOf(':') == -1)
				{
					for (int k = 0; k < this.schemas.k(); k ++)
					{
						string schema = (string)this.schemas.c(k);
						index = this.columns.i(schema + ":" + name);

						if (index != null)
							break;
					}
				}
			}

			return (index != null) ? (int)index : -1;
		}

		/// <summary>
		/// quiet is not used and the result is always true; the value simply replaces the column's
		/// data.
		/// </summary>
		public bool SetAttribute(string name, string value, bool quiet)
		{
			this.SetValue(name, value);
			return true;
		}

		public void AddValue(string name, string value)
		{
			int index = FindColumnIndex(name);
			// A new name gets a position equal to the current column count, so the third column
			// gets 2.
			if (index == -1)
			{
				index = this.columns.s();
				this.columns.n(name, index);

				SetDataAt(value, index);

				if (value == null)
					this.nullIndexes.Add(index);
			}
			else
			{
				object data = null;
				if (this.values.k() > index)
					data = this.values.T(index);

				// nullIndexes tells an added null apart from an empty slot: AddValue(x, null)
				// followed by AddValue(x, "a") leaves [null, "a"], while a slot that is empty for
				// any other reason just takes the value.
				if (data == null)
				{
					int j = nullIndexes.IndexOf(index);
					if (j >= 0)
					{
						Abt iVal = new Abt();
						iVal.Add(null);
						iVal.Add(value);

						this.SetDataAt(iVal, index);
						this.nullIndexes.R(j);
					}
					else
					{
						this.SetDataAt(value, index);

						if (value == null)
							this.nullIndexes.Add(index);
					}
				}
				else if (data is String)
				{
					Abt iVal = new Abt();
					iVal.Add(data);
					iVal.Add(value);

					this.SetDataAt(iVal, index);
				}
				else if (data is Abt)
				{
					((Abt)data).Add(value);
				}
			}
		}

		public void SetValue(string name, string value)
		{
			SetData(name, value);
		}

		public void SetData(string name, object data)
		{
			int index = FindColumnIndex(name);
			if (index == -1)
			{
				index = this.columns.s();
				this.columns.n(name, index);
			}

			this.SetDataAt(data, index);

		}

		public void RemoveColumns(Abt names)
		{
			// A null list resets the values but keeps the column map. A named column loses its map
			// entry and its slot is set to null, with no shifting of later positions.
			if (names == null)
			{
				values = new Abt();
				return;
			}

			for (int k = 0; k < names.k(); k++)
			{
				String name = (String)names.c(k);

				int index = FindColumnIndex(name);

				if (index != -1)
				{
					columns.d(name);

					if (values.k() > index)
						values.s(null, index);
				}
			}
		}

		public override string ToString()
		{
			AyP text = new AyP();

			for (int k = 0; k < values.k(); k++)
			{
				string value = (String)values.c(k);

				text.rC("[").rC(k).rC("]").rC("=");

				text.rC(value);

				text.rC("\r\n");
			}

			return text.ToString();
		}
	}
}
