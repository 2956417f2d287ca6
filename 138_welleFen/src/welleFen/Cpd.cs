using System;

namespace welleFen
{
	/// <summary>
	/// This class is used to aggregate name-value pairs together to form items in the MelmeTro framework.
	/// For example, to process a table, rows in that table can be converted into items by using one instance of this class per row.
	/// Each name maps to a column index; the values are kept in a list by column index.
	/// </summary>
	sealed internal class Cpd
	{
		/// <summary>
		/// A map where the key is the name and the value is the column index.
		/// </summary>
		private Cmw items = new Cmw();

		/// <summary>
		/// The column values, by column index.
		/// </summary>
		private Cid displayElements = new Cid();

		/// <summary>
		/// Indices of columns that were added with a null value.
		/// </summary>
		internal Cit<int> readOnlyCols = new Cit<int>();

		/// <summary>
		/// The list of prefixes tried when a name without a prefix is looked up.
		/// </summary>
		private Cid pkIndices = new Cid();

		/// <summary>
		/// Determines if the item's attribute names should be case-sensitive.
		/// </summary>
		private bool isCaseSensitive = false;

		/// <summary>
		/// Constructs a new item with the given case-sensitivity.
		/// </summary>
		/// <param name="cS">if true, all lookups are done case-sensitively; otherwise all operations are case-insensitive.</param>
		public Cpd(bool cS)
		{
			this.isCaseSensitive = cS;
		}

		/// <summary>
		/// Constructs a new item that has the same values as the existing item.
		/// </summary>
		/// <param name="src">the item whose values will be replicated into the new object.</param>
		public static Cpd CreateCopy(Cpd src)
		{
			Cpd dest;
			if (src == null)
			{
				return null;
			}
			dest = new Cpd(src.IsCaseSensitive());
			Cmw map = dest.GetIndexMap();
			Cis ks = CUN.AF(src.items);
			while (ks.Vk())
			{
				String key = (String) ks.pz();
				int vals = (int)src.items.j(key);
				map.b(key, (object)vals);
			}

			Cid cols = dest.GetDisplayElements();
			cols.W(src.displayElements.b());

			for (int r = 0; r < src.displayElements.b(); ++r) {
				cols.q(src.displayElements.D(r), r);
			}

			return dest;
		}

		/// <summary>
		/// Copies all values from the given Item into this item.
		/// </summary>
		/// <param name="src">the copied item should be copied into this item, overwriting any values formerly in this item.</param>
		public void CopyFrom(Cpd src)
		{
			int prevIndex;
			object colValue;

			if (src == null)
			{
				return;
			}

			Cis ks = CUN.AF(src.items);
			while (ks.Vk())
			{
				String key = (String) ks.pz();
				prevIndex = (int)src.items.j(key);
				colValue = src.displayElements.D(prevIndex);

				SetValue(key, colValue);
			}
		}

		/// <summary>
		/// Determines if the table is case-sensitive or not.
		/// </summary>
		/// <returns>true if this table is case-sensitive; otherwise false.</returns>
		public bool IsCaseSensitive()
		{
			return this.isCaseSensitive;
		}

		/// <summary>
		/// Determines if the table is case-sensitive or not.
		/// </summary>
		/// <param name="caseSen">true if this table should be case-sensitive; otherwise false.</param>
		/// <exception cref="CRt">Thrown if there are already one or more items in this table and the table is changed to case-insensitive.</exception>
		public void SetIsCaseSensitive(bool caseSen)
		{
			if (!caseSen && (items.P() > 0)) throw new CRt("RSBItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			this.isCaseSensitive = caseSen;
		}

		/// <summary>
		/// Gets the internal indexmap being used by this object of type Item.
		/// </summary>
		/// <returns>
		/// a map with all the internally held key-index pairs.
		/// </returns>
		public Cmw GetIndexMap()
		{
			return items;
		}

		/// <summary>
		/// Sets a new indexmap as the internal map for this object.
		/// </summary>
		/// <param name="items">the indexmap to use as the internal map.</param>
		public void SetIndexMap(Cmw items)
		{
			this.items = items;
		}

		public int GetIndexForKey(String col)
		{
			if (items.ContainsKey((object)col))
			   return (int)items.j(col);
			return -1;
		}

		/// <summary>
		/// Gets the list of elements being used by this object of type Item.
		/// </summary>
		/// <returns>
		/// the list of elements in this item.
		/// </returns>
		public Cid GetDisplayElements()
		{
			return displayElements;
		}

		public void SetDisplayElement(Object val, int valIndex) {

			if (valIndex < 0 || valIndex > 4096) {
				return;
			}

			// if we don't have any space available to add this column value, increase the list size.
			if (displayElements.b() < valIndex + 1) {
				displayElements.W(valIndex + 1);
			}

			displayElements.q(val, valIndex);
		}

		public Object GetDisplayElement(String key) {
			int valIndex = GetColumnIndex(key);
			Object val = GetDisplayElement(valIndex);

			return val;
		}

		public Object GetDisplayElement(int valIndex)
		{
			if (valIndex < 0 || valIndex + 1 > displayElements.b())
			{
				return null;
			}
			else
			{
				return displayElements.n(valIndex);
			}
		}

		public String GetDisplayElement(int valIndex, int i)
		{
			Object val;
			String ret = null;

			if (valIndex < 0 || valIndex + 1 > displayElements.b())
			{
				return null;
			}

			val = displayElements.n(valIndex);

			if (val is String && i == 0)
			{
				ret = (String)val;
			}
			else if (val is Cid )
			{
				if (((Cid)val).b() > i)
				{
					ret = (String)((Cid)val).n(i);
				}
			}

			return ret;
		}

		public Cid GetDisplayElements(String key)
		{
			Cid ret = null;
			Object val = GetDisplayElement(key);

			if (val is String)
			{
				ret = new Cid();
				ret.Add(val);
			}
			else if (val is Cid)
			{
				ret = (Cid)val;
			}

			return ret;
		}

		/// <summary>
		/// Sets a new list of column values for this object.
		/// </summary>
		/// <param name="displayElements">the list of column values by column index.</param>
		public void SetDisplayElements(Cid displayElements)
		{
			this.displayElements = displayElements;
		}

		/// <summary>
		/// Gets the list of prefixes used when looking up names without a prefix.
		/// </summary>
		/// <returns>
		/// the list of prefixes.
		/// </returns>
		public Cid GetPkIndices()
		{
			return pkIndices;
		}

		/// <summary>
		/// Sets the list of prefixes used when looking up names without a prefix.
		/// </summary>
		/// <param name="pkIndices">the list of prefixes.</param>
		public void SetPkIndices(Cid pkIndices)
		{
			this.pkIndices = pkIndices;
		}

		/// <summary>
		/// Goes through all the names of this item and, for each single-valued name matching the
		/// given attribute definition, sets an empty value for it in the destination map.
		/// </summary>
		/// <param name="filter">the attribute definition the names are matched against.</param>
		/// <param name="dest">the map into which the empty values are set.</param>
		/// <param name="flag">not used.</param>
		public void SetValues(CUB filter, Cmw dest, bool flag)
		{
			Cis op = CUN.AF(items);
			while (op.Vk())
			{
				int p = 0;
				bool isMatch = false, isAllTag = false;
				String line = (String)op.pz();
				String at = "";
				String ak = "";
				p = line.IndexOf(':');
				if (p!=-1)
				{
					int m = line.IndexOf('@');
					if ((m>=0)&&(p>m))
						p = -1;
				}
				if (p!=-1)
				{
					at = Cma.C(line, 0, p);
					ak = Cma.o(line, p+1);
				} else
				{
					ak = line;
				}

				if (filter.w != null)
				{
					if (CEV.T(at, filter.w))
						isMatch = true;
				} else
				{
					if (at.Equals(""))
						isMatch = true;
					if (Cyd.L(5) && (filter.t.Equals("*")))
						isMatch = true;
				}

				if (filter.t != null)
				{
					if (filter.v)
					{
						if (CEV.T(ak, filter.t))
							isAllTag = true;
					} else
					{
						if (filter.t.Equals(ak))
							isAllTag = true;
					}
				}

				if ((isMatch)&&(isAllTag)&&(!filter.g))
				{
					dest.b(line, "");
				}
			}
		}

		/// <summary>
		/// Finds the column index of a name.  If the name has no prefix and is not found
		/// directly, each prefix in the prefix list is tried.
		/// </summary>
		/// <param name="key">the name to look up.</param>
		/// <returns>the column index, or -1 if the name is not found.</returns>
		public int GetColumnIndex(String key)
		{
			object index = items.j(key);
			if ((index == null) && (key.IndexOf(':') == -1))
			{
				for (int i = 0; i < pkIndices.b(); i++)
				{
					index = items.j((String)pkIndices.D(i) + ":" + key);
					if (index != null) break;
				}
			}
			if (index == null)
				return -1;
			return (int)index;
		}

		/// <summary>
		/// Sets the value of a key, replacing any value formerly held.
		/// </summary>
		/// <param name="key">the tag whose value must be replaced or added.</param>
		/// <param name="value">the new value.</param>
		/// <param name="bSkipValidation">not used.</param>
		/// <returns>always true.</returns>
		public bool SetValue(String key, String value, bool bSkipValidation)
		{
			SetValue(key, value);
			return true;
		}

		/// <summary>
		/// Adds a value to a key.  A new key gets a new column.  If the key already has a value,
		/// the values are kept together in a list.
		/// </summary>
		/// <param name="key">the tag whose values are extended.</param>
		/// <param name="value">the value to add.</param>
		public void AppendValue(String key, String value)
		{
			int indexOfCol = GetColumnIndex(key);
			if (indexOfCol == -1) {
				// we need to add a new column
				indexOfCol = items.P();
				items.b(key, (object)indexOfCol);
				SetDisplayElement(value, indexOfCol);

				if (value == null) {
					readOnlyCols.Add(indexOfCol);
				}
			} else {
				Object existingValue = null;

				if (displayElements.b() > indexOfCol) {
					existingValue = displayElements.n(indexOfCol);
				}

				// either set the value at that index, or create a new array, or add the value to the array..
				if (existingValue == null) {
					int pos = readOnlyCols.IndexOf(indexOfCol);
					if (pos >= 0) {
						Cid list = new Cid();
						list.Add(null);
						list.Add(value);
						SetDisplayElement(list, indexOfCol);
						readOnlyCols.y(pos);
					} else {
						SetDisplayElement(value, indexOfCol);
						if (value == null) {
							readOnlyCols.Add(indexOfCol);
						}
					}
				}

				else
				{
					if (existingValue is String)
					{
						Cid list = new Cid();
						list.Add(existingValue);
						list.Add(value);
						SetDisplayElement(list, indexOfCol);
					}
					else if (existingValue is Cid)
					{
						((Cid)existingValue).Add(value);
					}

				}
			}
		}

		/// <summary>
		/// Sets the value of a key, replacing any value formerly held.
		/// </summary>
		/// <param name="key">the tag whose value must be replaced or added.</param>
		/// <param name="value">the new value.</param>
		public void SetValue(String key, String value)
		{
			SetValue(key, (object)value);
		}

		/// <summary>
		/// Sets the value of a key, adding a new column if the key is not known yet.
		/// </summary>
		/// <param name="key">the tag whose value must be replaced or added.</param>
		/// <param name="value">the new value.</param>
		public void SetValue(String key, Object value)
		{
			int indexOfCol;
			
			indexOfCol = GetColumnIndex(key);
			if (indexOfCol == -1) {
				// we need to add a new column
				indexOfCol = items.P();
				items.b(key, (object)indexOfCol);
			}

			SetDisplayElement(value, indexOfCol);
		}

		/// <summary>
		/// Removes a list of keys and their values from this item.  If the list is null,
		/// all the values are cleared.
		/// </summary>
		/// <param name="src">
		/// the list of keys to remove.
		/// </param>
		public void RemoveKey(Cid src)
		{
			int indexOfCol;

			if (src == null)
			{
				displayElements = new Cid();
			}
			else
			{
				for (int i = 0; i < src.b(); ++i)
				{
					String key = (String)src.D(i);
					indexOfCol = GetColumnIndex(key);
					if (indexOfCol != -1) {

						items.F(key);

						if (displayElements.b() > indexOfCol) {
							displayElements.q(null, indexOfCol);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a plain text string that shows each column index with its value.
		/// </summary>
		/// <returns>
		/// a string that is a literal representation of this table object.
		/// </returns>
		public override string ToString()
		{
			CmV bf = new CmV();

			for (int i = 0; i < displayElements.b(); ++i)
			{
				String c = (String)displayElements.D(i);
				bf.Jk("[").Jk((object)i).Jk("]").Jk("=");
				bf.Jk(c);
				bf.Jk("\r\n");
			}

			return bf.ToString();
		}
	}
}
