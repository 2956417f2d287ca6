/*
 * Exposes an Amm item through the Arf interface, adding a write guard, a default schema for
 * unqualified names and control over schema fallback on reads. SetAttribute, SetAttributeValues,
 * RemoveAttribute, CopyFrom, AddAttribute, SetAttributeValue and SetMeta throw
 * ItemReadOnlyException unless the wrapper is writable, and the one-argument constructor leaves it
 * read-only. Reads pass searchSchemas, which starts as true, on to the item. IsRowMode reports
 * item.v(), which CopyFrom and SetAttributeValue use to choose between two ways of handling
 * values.
 */
using System;
using System.Collections;

namespace elremex
{
	/// <summary>
	/// Wraps the MelmeTro item implementation.
	/// </summary>
    
	internal sealed class RSBWrapper : Arf
	{
		public RSBWrapper(Amm item)
		{
			this.item = item;
		}

        public RSBWrapper(Amm item, bool writable)
        {
            this.item = item;
            this.writable = writable;
        }

		public void SetSearchSchemas(bool value)
		{
			this.searchSchemas = value;
		}

		public void SetAttribute(string name, string value)
		{
			if (this.writable == false)
				throw new ItemReadOnlyException();
			
			// An unqualified name gets the default schema, so title becomes rss:title after
			// SetSchema("rss"); RemoveAttribute and SetMeta do not add the schema.
			if (name.IndexOf(':') == -1 && this.schema != null)
				name = this.schema + ":" + name;

			this.item.tO(name, value);
		}

		public void SetAttributeValues(string name, Abt values)
		{
			if (this.writable == false)
				throw new ItemReadOnlyException();
			
			if (name.IndexOf(":") == -1 && this.schema != null)
				name = this.schema + ":" + name;
			
			this.item.L(name, values);
		}
		
		public void SetAttributeList(string name, System.Collections.ArrayList values)
		{
			// A null list returns before the write check in SetAttributeValues, so this never
			// throws for null.
			if (values == null)
				return;

			Abt iVal = null;

			if (values is Abt)
				iVal = (Abt)values;
			else
				iVal = new Abt(values);

			this.SetAttributeValues(name, iVal);
		}

		public void RemoveAttribute(string name)
		{
			if (this.writable == false)
				throw new ItemReadOnlyException();
			
			this.item.YA(name);
		}

		public void CopyFrom(Arf source)
		{
			RSBWrapper iVal = null;

			if (this.writable == false)
				throw new ItemReadOnlyException();
			
			if (source is RSBWrapper)
			{
				iVal = (RSBWrapper)source;
			}
			else
			{
				/* We cannot copy a foreign item into the current 
					 * implementation of an RSB item. Just throw the exception. */
				throw new CodedException("rsb:item", "The item specified to copy the values from is not an MelmeTro item.");
			}

			Amm other = iVal.GetItem();

			// Both items must be in the same row mode; the XOR is true when exactly one of them
			// is.
			if ((this.item.v() ^ other.v()) != false)
				throw new CodedException("rsb:item", "You can only copy from similar items.");

			if (other.v() == true)
			{
				// In row mode the table and the schemas are taken from the source, and the
				// source's child entries are added to this item's list; the identity check keeps a
				// list from being added to itself.
				this.item.s(other.T());

				this.item.a(other.b());
				Abt targetList = this.item.qB();
				Abt sourceList = other.qB();
				if (targetList != sourceList)
				{
					for (int k = 0; k < sourceList.k(); k ++)
					{
						Amm child = (Amm)sourceList.c(k);
						targetList.Add(child);
					}
				}
			}
			else
			{
				this.item.d(other.G());
				Abt targetList = this.item.qB();
				Abt sourceList = other.qB();
				if (targetList != sourceList)
				{
					for (int k = 0; k < sourceList.k(); k ++)
					{
						Amm child = (Amm)sourceList.c(k);
						targetList.Add(child);
					}
				}
			}
		}

		public int GetIndex(string name)
		{
			return this.item.h(name);
		}

		public String GetAttribute(String name)
		{
			return this.item.tI(name, this.searchSchemas);
		}

		public String GetAttributeValue(String name, int position)
		{
			// position is zero-based here, and the item is given position + 1.
			return this.item.Fl(name, this.searchSchemas, position + 1);
		}

		public String GetAttribute(int index)
		{
			return this.item.E(index);
		}

		public String GetAttributeValue(int index, int position)
		{
			return this.item.tI(index, position);
		}

		public int GetValueCount(String name)
		{
			return this.item.tJ(name, this.searchSchemas);
		}

		public int GetValueCount(int index)
		{
			return this.item.T(index);
		}

		public Amm GetItem()
		{
			return this.item;
		}

		public String GetAttributeInfo(String name)
		{
			return this.item.YB(name);
		}

		public bool IsWritable()
		{
			return this.writable;
		}

		public String[] GetAttributeNames()
		{
			return GetAttributeNames(null);
		}

		public String[] GetAttributeNames(String pattern)
		{
			Abt list = this.item.tV(pattern, this.searchSchemas);
			String[] names = new String[list.k()];

			for (int i = 0; i < list.k(); i++)
				names[i] = (String)list.c(i);
			
			return names;
		}

		public void AddAttribute(String name, String value)
		{
			if (this.writable == false)
				throw new ItemReadOnlyException();
			
			if (name.IndexOf(':') == -1 && this.schema != null)
				name = this.schema + ":" + name;

			this.item.tZ(name, value);
		}

		public void SetAttributeValue(String name, String value, int position)
		{
			if (this.writable == false)
				throw new ItemReadOnlyException();
			
			if (name.IndexOf(':') == -1 && this.schema != null)
				name = this.schema + ":" + name;

			// In row mode the position is ignored and the value is set under the plain name;
			// otherwise it goes to name#(position + 1).
			if (this.item.v() == true)
				this.item.tO(name, value);
			else
				this.item.tZ(name + "#" + (position+1), value);
		}

		public void SetSchema(String value)
		{
			// A null value is ignored, so a schema that has been set cannot be cleared here.
			if (value != null)
				this.schema = value;
		}

		public void SetMeta(String name, String value)
		{
			if (this.writable == false)
				throw new ItemReadOnlyException();
			
			this.item.WF(name, value);
		}

		public void SetWritable(bool value)
		{
			this.writable = value;
		}

		public override string ToString()
		{
			String xml = "<table>";

			String[] names = this.GetAttributeNames();

			for (int i = 0; i < names.Length; i++)
			{
				try
				{
					int count = this.GetValueCount(names[i]);

					for (int j = 0; j < count; j++)
					{
						String label = names[i];

						// The #n suffix is added only when the name has more than one value, and
						// names whose reading throws are left out of the table.
						if (count > 1)
							label += "#" + (j + 1);

						String value = this.GetAttributeValue(names[i], j);

						xml += "<tr>";
						xml += "<td>" + label + "</td>";
						xml += "<td>" + value + "</td>";
						xml += "</tr>";
					}
				}
				catch (System.Exception)
				{
				}
			}

			xml += "</table>";
			
			return xml;
		}

		public void SetRowMode(bool value)
		{
			this.item.Q(value);
		}

		public bool IsRowMode()
		{
			return this.item.v();
		}

		public System.Collections.Hashtable GetAttributeTable()
		{
			return (System.Collections.Hashtable)this.item.T();
		}

		public void SetAttributeTable(System.Collections.Hashtable table)
		{
			/* Need to call the other functions to make the object of the right type. */
			AyG converted = null;
			// An argument that is already an AyG is passed on as it is; any other table is wrapped
			// in a new AyG first.
			if (table is AyG)
				converted = (AyG)table;
			else
				converted = new AyG(table);

			this.item.s(converted);
		}

		public System.Collections.ArrayList GetSchemas()
		{
			return (System.Collections.ArrayList)this.item.b();
		}

		public void SetSchemas(System.Collections.ArrayList list)
		{
			/* Need to call the other functions to make the object of the right type. */
			Abt converted = null;
			if (list is Abt)
				converted = (Abt)list;
			else
				converted = new Abt(list);

			this.item.a(converted);
		}

		private bool writable = false;

		private bool searchSchemas = true;

		private Amm item;

		private string schema = null;
	}
}
