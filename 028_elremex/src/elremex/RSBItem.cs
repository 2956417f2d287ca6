/*
 * Holds an item's attributes as a table from name to a list of string values, with an optional
 * list of schemas used to resolve unqualified names. SetAttribute and AddAttribute check each name
 * with Auc.P, refuse meta attributes and store values under the normalized schema:name or bare
 * form, while PutAttribute and AppendAttribute take the name as given. Indexed names (attr.g)
 * address one position of a list. Copies between items that differ in case sensitivity go through
 * these indexed names.
 */
using System;

namespace elremex
{
	/// <summary>
	/// The implementation of the RSB item. An item holds a table of named
	/// attributes, and each attribute can hold one or more values.
	/// </summary>
	internal sealed class RSBItem
	{
		/// <summary>
		/// Each value list is wrapped in a new Abt built from the source list, so the copy does not
		/// share list objects with the source.
		/// </summary>
		public static RSBItem Clone(RSBItem source)
		{
			if (source == null)
				return null;

			RSBItem copy = new RSBItem(source.IsCaseSensitive());

			AyA keys = Auc.Cu(source.attributes);
			while (keys.qD()) 
			{
				string name = (string)keys.qH();

				Abt iVal = new Abt((Abt)source.attributes.i(name));

				copy.PutAttribute(name, iVal);
			}

			return copy;
		}

		public void CopyFrom(RSBItem source)
		{
			if (source == null)
				return;

			AyA keys = Auc.Cu(source.attributes);
			while (keys.qD()) 
			{
				string name = (string)keys.qH();

				Abt iVal = new Abt((Abt)source.attributes.i(name));

				// When both items have the same case sensitivity, the list is stored under its
				// name as it is. Otherwise each value is re-entered quietly through SetAttribute
				// as name#1, name#2 and so on, so names this item's rules reject are dropped.
				if (source.IsCaseSensitive() == this.IsCaseSensitive())
				{
					PutAttribute(name, iVal);
				}
				else
				{
					for (int k = 0; k < iVal.k(); k++)
						SetAttribute(name + "#" + (k + 1), (string)iVal.c(k), true);
				}
			}
		}

		public bool IsCaseSensitive()
		{
			return this.caseSensitive;
		}

		public void SetCaseSensitive(bool value)
		{
			// Switching to case-sensitive is allowed at any time; switching to case-insensitive is
			// refused once attributes.s() is positive.
			if (value == false && attributes.s() > 0)
				throw new CodedException("RSBItem", "An item that already has attributes " +
					"cannot be changed from case-sensitive to case-insensitive.");
			
			caseSensitive = value;
		}

		private AyG attributes = new AyG();
		private Abt schemas = null;

		private bool caseSensitive = false;

		public RSBItem(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;
		}

		public AyG GetAttributes()
		{
			return attributes;
		}

		public void SetAttributes(AyG value)
		{
			this.attributes = value;
		}

		public Abt GetSchemas()
		{
			if (this.schemas == null)
				this.schemas = new Abt();

			return this.schemas;
		}

		public void SetSchemas(Abt value)
		{
			this.schemas = value;
		}

		public void FindMatchingAttributes(Aux pattern, AyG matches, bool unused)
		{
			AyA keys = Auc.Cu(this.attributes);
			while (keys.qD())
			{
				int colon = 0;
				bool schemaMatch = false;
				bool nameMatch = false;

				string key = (string)keys.qH();

				string schema = "";
				string name = "";
				colon = key.IndexOf(':');

				// A colon that comes after an '@' is not a schema separator: "rss:title" splits
				// into schema rss and name title, while "a@b:c" has no schema and its name is the
				// whole key.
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

				// A pattern with a schema is matched by ALP.f against the key's schema. A pattern
				// without one matches only unqualified keys, apart from the "*" name case under
				// Amt.L(5). A null pattern name matches nothing.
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
					Abt iVal = (Abt)this.attributes.i(key);
					// An indexed pattern with no fixed position reports one match per value,
					// numbered from 1, so a key with three values yields key#1, key#2 and key#3.
					if (pattern.g && pattern.e == -1)
					{
						for (int l = 0; l < iVal.k(); l++)
							matches.n(key + "#" + (l + 1), "");
					}
					else
					{
						matches.n(key, "");
					}
				}
			}
		}

		public Abt GetAttributeValues(string name)
		{
			Abt iVal = (Abt)this.attributes.i(name);

			// Unqualified names fall back to each schema in list order, and the first schema:name
			// found wins; qualified names, and items whose schemas were never set, get no
			// fallback.
			if (iVal == null && this.schemas != null)
			{
				if (name.IndexOf(':') == -1)
				{
					for (int s = 0; s < this.schemas.k(); s++)
					{
						string schema = (string)this.schemas.c(s);
						iVal = (Abt)this.attributes.i(schema + ":" + name);

						if (iVal != null)
							break;
					}
				}
			}

			return iVal;
		}

		public bool SetAttribute(string name, string value, bool quiet)
		{
			Aux attr = Auc.P(name, this.caseSensitive);

			if (attr == null)
			{
				if (quiet)
					return false;
				else
					throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");
			}

			if (attr.m)
			{
				if (quiet)
					return false;
				else
					throw new CodedException("rsb:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
			}

			/* The schema by default can return the columns list as either
						 * SchemaName:ColumnName or ColumnName. We need to make sure
						 * that we normalize this so that there are no duplicates
						 * created. */
			if (attr.T == null)
				name = attr.B;
			else
				name = attr.T + ":" + attr.B;

			// For indexed names attr.e is the 1-based position, or -1 to add the value after the
			// existing ones.
			if (attr.g)
			{
				// This attribute can contain an indexed collection of values.
				Abt iVal = (Abt)this.attributes.i(name);

				if (iVal == null)
				{
					if (value != null)
						iVal = new Abt();
					else
						return false;
				}

				if (value != null)
				{
					if (attr.e == -1)
					{
						iVal.Add(value);
					}
					else
					{
						if (attr.e > 16384)
						{
							if (quiet)
								return false;
							else
								throw new CodedException("rsb:item", "An attribute cannot hold more than 16384 values.");
						}

						// Short lists are padded with "" up to attr.e entries before position
						// attr.e - 1 receives the value: with an empty list and attr.e = 3 the
						// loop runs for k = 0, 1 and 2, and the value goes to position 2.
						for (int k = iVal.k(); k < attr.e; k++)
							iVal.n("", iVal.k());
						iVal.s(value, attr.e - 1);
					}
					this.attributes.n(name, iVal);
				}
				else
				{
					// A null value acts on the list only when attr.e is positive and the list
					// already reaches that position; if the list is then empty, the name also goes
					// through attributes.d.
					if (iVal.k() >= attr.e && attr.e > 0)
					{
						iVal.P(attr.e - 1);
						if (iVal.k() == 0)
							this.attributes.d(name);
					}
				}
			}
			else
			{
				PutAttribute(name, value);
			}

			return true;
		}

		public void PutAttribute(string name, string value)
		{
			if (value != null)
			{
				Abt iVal = new Abt();
				iVal.n(value, 0);
				this.attributes.n(name, iVal);
			}
			else
			{
				this.attributes.d(name);
			}
		}

		public void PutAttribute(string name, Abt values)
		{
			if (values != null)
				this.attributes.n(name, values);
			else
				this.attributes.d(name);
		}

		/// <summary>
		/// Unlike SetAttribute, this always adds the value after the existing ones and throws for
		/// indexed names as well as meta names; a null value returns before any check.
		/// </summary>
		public void AddAttribute(string name, string value)
		{
			if (value == null)
				return;

			Aux attr = Auc.P(name, this.caseSensitive);
			if (attr == null)
				throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");

			if (attr.m || attr.g)
				throw new CodedException("rsb:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");

			/* The schema by default can return the columns list as either
						 * SchemaName:ColumnName or ColumnName. We need to make sure
						 * that we normalize this so that there are no duplicates
						 * created. */
			if (attr.T == null)
				name = attr.B;
			else
				name = attr.T + ":" + attr.B;

			Abt iVal = (Abt)this.attributes.i(name);

			if (iVal == null)
				iVal = new Abt();
			iVal.Add(value);
			this.attributes.n(name, iVal);
		}

		/// <summary>
		/// The name is used as given, with no Auc.P check or normalization, so this can store names
		/// that SetAttribute would reject or rename.
		/// </summary>
		public void AppendAttribute(string name, string value)
		{
			if (value == null)
				return;

			Abt iVal = (Abt)this.attributes.i(name);

			if (iVal == null)
				iVal = new Abt();
			iVal.Add(value);
			this.attributes.n(name, iVal);
		}

		public void RemoveAttributes(Abt names)
		{
			// A null list clears everything by putting a new empty table in place.
			if (names == null)
			{
				attributes = new AyG();
				return;
			}

			for (int k = 0; k < names.k(); k++)
			{
				attributes.d(names.c(k));
			}
		}

		public override string ToString()
		{
			AyP text = new AyP();

			AyA keys = Auc.Cu(this.attributes);
			while (keys.qD())
			{
				string name = (string)keys.qH();

				text.rC(name).rC("=");

				// Values are looked up through GetAttributeValues; each name goes on its own line
				// with its values joined by ", ".
				Abt values = GetAttributeValues(name);
				Abt list = values;

				for (int k = 0; k < list.k(); k++)
				{
					string value = (string)list.T(k);
					text.rC(value);

					if (k != list.k() - 1)
					{
						text.rC(", ");
					}
				}

				text.rC(" \r\n");
			}

			return text.ToString();
    	}
	}
}
