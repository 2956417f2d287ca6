using System;
using System.Collections.Generic;
using System.Collections;

namespace welleFen
{
	/// <summary>
	/// This class is used to aggregate name-value pairs together to form items in the MelmeTro framework.
	/// For example, to process a table, rows in that table can be converted into items by using one instance of this class per row.
	/// Each attribute name maps to a list of values.
	/// </summary>
	sealed internal class CpV
	{
		/// <summary>
		/// A map where the key is the name and the value is a list of values.
		/// </summary>
		private Cmw items = new Cmw();

		/// <summary>
		/// The list of prefixes tried when a name without a prefix is looked up.
		/// </summary>
		private Cid displayElements = null;

		/// <summary>
		/// Determines if the item's attribute names should be case-sensitive.
		/// </summary>
		private bool isCaseSensitive = false;

		/// <summary>
		/// Constructs a new table with the given case-sensitivity.
		/// </summary>
		/// <param name="cS">if true, all lookups are done case-sensitively; otherwise all operations are case-insensitive.</param>
		public CpV(bool cS)
		{
			this.isCaseSensitive = cS;
		}

		/// <summary>
		/// Constructs a new table that has the same values as the existing table.
		/// </summary>
		/// <param name="src">the table whose values will be replicated into the new object.</param>
		public static CpV CreateCopy(CpV src)
		{
			if (src == null)
			{
				return null;
			}
			CpV dest = new CpV(src.IsCaseSensitive());
			Cis ks = CUN.AF(src.items);
			while (ks.Vk())
			{
				string key = (String) ks.pz();
				Cid col2 = new Cid((ICollection)(Cid)src.items.j(key));
				dest.SetValues(key, col2);
			}
			return dest;
		}

		/// <summary>
		/// Copies all values from the given table into this table.
		/// </summary>
		/// <param name="src">the table whose values will be copied.</param>
		public void CopyFrom(CpV src)
		{
			if (src == null)
			{
				return;
			}
			Cis ks = CUN.AF(src.items);
			while (ks.Vk())
			{
				string key = (String) ks.pz();
				Cid vs = new Cid((ICollection)(Cid)src.items.j(key));
				if (src.IsCaseSensitive()==this.IsCaseSensitive())
				{
					SetValues(key, vs);
					continue;
				}
				for (int i = 0 ; i < vs.b() ; i++)
					SetValue(key + "#" + (i+1), (String) vs.D(i), true);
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
		/// Gets the internal map being used by this object.
		/// </summary>
		/// <returns>
		/// a map with all the internally held key-value pairs.
		/// </returns>
		public Cmw GetHashtable()
		{
			return items;
		}

		/// <summary>
		/// Sets a new map as the internal map for this object.
		/// </summary>
		/// <param name="items">the map to use as the internal map.</param>
		public void SetHashtable(Cmw items)
		{
			this.items = items;
		}

		/// <summary>
		/// Gets the list of prefixes used when looking up names without a prefix.
		/// </summary>
		/// <returns>
		/// the list of prefixes; created empty if none was set.
		/// </returns>
		public Cid GetDisplayElements()
		{
			if (displayElements==null) displayElements = new Cid();
			return displayElements;
		}

		/// <summary>
		/// Sets a new list of prefixes used when looking up names without a prefix.
		/// </summary>
		/// <param name="displayElements">the list of prefixes.</param>
		public void SetDisplayElements(Cid displayElements)
		{
			this.displayElements = displayElements;
		}

		/// <summary>
		/// Goes through all the attributes of this object and, for each one matching the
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

				if ((isMatch)&&(isAllTag))
				{
					Cid alValues = (Cid)items.j(line);
					if ((filter.g)&&(filter.Q == -1))
					{
						for (int i=0;i<alValues.b();++i)
							dest.b(line + "#" + (i+1), "");
					} else
					{
						dest.b(line, "");
					}
				}
			}
		}

		/// <summary>
		/// Returns the values associated with a given tag in this object.  If the tag has no
		/// prefix and is not found directly, each prefix in the prefix list is tried.  If there
		/// are no values, then this returns null.
		/// </summary>
		/// <param name="tag">the tag whose values are to be returned.</param>
		/// <returns>
		/// a list of string values associated with the tag being processed or null if there are
		/// no values associated with the tag provided.
		/// </returns>

		public Cid GetValues(String tag)
		{
			// get the direct tag...
			Cid col = (Cid)items.j(tag);

			// if we didn't find it, and there's an alias, try to see...
			if ((col == null)&&(displayElements!=null))
				if (tag.IndexOf(':') == -1)
				for (int i=0;i<displayElements.b();i++)
				{
					col = (Cid)items.j(((String)displayElements.D(i)) + ":" + tag);
					if (col != null) break;
				}

			return col;

		}

		/// <summary>
		/// Adds new key/value pairs to this object after validating the key against the
		/// attribute definitions.  For multi-valued attributes a null value truncates the
		/// list of values; otherwise the value is added or placed at its position.
		/// </summary>
		/// <param name="key">the tag whose values must be replaced or added.</param>
		/// <param name="value">the new value to add or null if the values should be removed.</param>
		/// <param name="bNoValidation">if true, invalid keys return false instead of throwing.</param>
		/// <returns>true if the value was processed; otherwise false.</returns>
		public bool SetValue(String key, String value, bool bNoValidation)
		{
			CUB attr = CUN.o(key, isCaseSensitive);
			if (attr == null)
			{
				if (!bNoValidation)
					throw new CRt("rsb:item","Invalid attribute name: '" + key + "'.");
				return false;

			}
			if (attr.v)
			{
				if (!bNoValidation)
					throw new CRt("rsb:item","Attribute '" + key + "' is a meta attribute used to find the number of values available. It cannot be set.");
				return false;
			}

			if (attr.w==null)
				key = attr.t;
			else
				key = attr.w + ":" + attr.t;


			if (attr.g)
			{
				Cid list = (Cid)items.j(key);
				if (list == null)
				{
					if (value!=null)
						list = new Cid();
					else
						return false;
				}

				if (value!=null)
				{
					if (attr.Q == -1)
						list.Add(value);
					else
					{
						if (attr.Q > 16384)
						{
							if (!bNoValidation)
								throw new CRt("rsb:item","An attribute cannot hold more than 16384 values.");
							return false;
						}
						for (int i=list.b();i<attr.Q;i++)
							list.g("", list.b());
						list.q(value, attr.Q-1);
					}
					items.b(key, list);
				} else
				{
					if ((list.b() >= attr.Q) && (attr.Q > 0))
					{
						list.H(attr.Q-1);
						if (list.b() == 0)
							items.F(key);
					}
				}
			}
			// single value type handling...
			else
			{
				SetValue(key, value);

			}
			return true;
		}

		/// <summary>
		/// Adds new key/value pairs to the map for this object.  If the
		/// value is null, the key is deleted.  If the tag exists already, then
		/// the value is replaced with the new value given.
		/// </summary>
		/// <param name="key">the tag whose values must be replaced or added.</param>
		/// <param name="value">the new value to replace or null if the key should be deleted.</param>
		public void SetValue(String key, String value)
		{
			if (value!=null)
			{
				Cid addValue = new Cid();
				addValue.g(value, 0);
				items.b(key, addValue);
			} else
				items.F(key);
		}

		/// <summary>
		/// Replaces the list of values of a given key.  If the list is null, the key is deleted.
		/// </summary>
		/// <param name="key">the tag whose values must be replaced.</param>
		/// <param name="values">the new list of values or null if the key should be deleted.</param>
		public void SetValues(String key, Cid values)
		{
			if (values != null)
				items.b(key, values);
			else
				items.F(key);
		}

		/// <summary>
		/// Validates the key against the attribute definitions and appends the value to
		/// the list of values for this key.  Null values are ignored.
		/// </summary>
		/// <param name="key">the key whose list of values is extended.</param>
		/// <param name="value">the value to append to the list of values for this key.</param>
		public void AddValue(String key, String value)
		{
			if (value!=null)
			{
				CUB attr = CUN.o(key, isCaseSensitive);
				if (attr == null)
					throw new CRt("rsb:item","Invalid attribute name: '" + key + "'.");
				if (attr.v || attr.g)
					throw new CRt("rsb:item","Attribute '" + key + "' is a meta attribute used to find the number of values available. It cannot be set.");

				if (attr.w==null)
					key = attr.t;
				else
					key = attr.w + ":" + attr.t;

				Cid cols = (Cid)items.j(key);
				if (cols == null)
					cols = new Cid();
				cols.Add((object)value);
				items.b(key, cols);
			}
		}

		/// <summary>
		/// Appends the value to the list of values for this key without validation.
		/// Null values are ignored.
		/// </summary>
		/// <param name="key">the key whose list of values is extended.</param>
		/// <param name="value">the value to append to the list of values for this key.</param>
		public void AppendValue(String key, String value)
		{
			if (value!=null)
			{
				Cid cols = (Cid)items.j(key);
				if (cols == null)
					cols = new Cid();
				cols.Add((object)value);
				items.b(key, cols);
			}
		}

		/// <summary>
		/// Removes a list of keys from this object.  If the list is null, all the keys
		/// are removed.
		/// </summary>
		/// <param name="src">
		/// the list of keys to remove.
		/// </param>
		public void RemoveKey(Cid src)
		{
			int i;

			if (src == null)
			{
				items = new Cmw();
			} else
			{
				for (i = 0; i < src.b(); ++i)
				{
					items.F(src.D(i));
				}
			}

		}

		/// <summary>
		/// Creates a plain text string that shows each key with its values.
		/// </summary>
		/// <returns>
		/// a string that is a literal representation of this table object.
		/// </returns>
		public override string ToString()
		{
			CmV bf = new CmV();
			Cis op = CUN.AF(items);
			while (op.Vk())
			{
				String k = (String) op.pz();
				bf.Jk(k).Jk("=");
				Cid cs = GetValues(k);

				for (int i = 0 ; i < cs.b() ; i++)
				{
					String c = (String)cs.n(i);
					bf.Jk(c);
					if (i!=cs.b()-1)
						bf.Jk(", ");
				}
				bf.Jk(" \r\n");

			}

			return bf.ToString();
		}
	}
		
}
