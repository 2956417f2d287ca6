/*
 * Wraps a NamedCollection of ColumnInfo items with lookups by position or by key, each passing the
 * call on to one ColumnInfo accessor. Name matching, ordering and item naming all use the item's
 * x() value, so a change there affects all three. SearchIndex does the search behind
 * FindMatchIndex, FindMatch and HasMatch, which turn its -1 into null or false.
 */
using System;

namespace QueryEngine
{
	internal class DescriptorCollection : NamedCollection<ColumnInfo>
	{
		public DescriptorCollection(ColumnInfo[] items) : base(items)
		{
		}

		public DescriptorCollection() : base(new ColumnInfo[0])
		{
		}

		public ColumnInfo GetDescriptor(int index)
		{
			ColumnInfo descriptor = base.GetItem(index);
			return descriptor;
		}

		/// <summary>
		/// Only looks up the item stored under name through GetItemByKey; the collection is left
		/// unchanged.
		/// </summary>
		public ColumnInfo AddItem(string name)
		{
			ColumnInfo descriptor = GetItemByKey(name);
			return descriptor;
		}

		public int GetSizeAt(int index)
		{
			int result = base.GetItem(index).w();
			return result;
		}

		public string GetItem(int index)
		{
			string result = base.GetItem(index).l();
			return result;
		}

		public string GetKeyAt(int index)
		{
			string result = base.GetItem(index).h();
			return result;
		}

		public string GetCaptionAt(int index)
		{
			string result = base.GetItem(index).k();
			return result;
		}

		public string GetDescriptionAt(int index)
		{
			string result = base.GetItem(index).x();
			return result;
		}

		public string GetDefaultAt(int index)
		{
			string result = base.GetItem(index).r();
			return result;
		}

		public int GetFlagsAt(int index)
		{
			int result = base.GetItem(index).o();
			return result;
		}

		public int GetSizeByName(string name)
		{
			int result = GetItemByKey(name).o();
			return result;
		}

		public string GetTagAt(int index)
		{
			string result = base.GetItem(index).C();
			return result;
		}

		public bool IsRequiredAt(int index)
		{
			bool result = base.GetItem(index).B();
			return result;
		}

		public bool IsReadOnlyAt(int index)
		{
			bool result = base.GetItem(index).T();
			return result;
		}

		public bool IsNullableAt(int index)
		{
			bool result = base.GetItem(index).Z();
			return result;
		}

		public bool IsPrimaryByName(string name)
		{
			bool result = GetItemByKey(name).Sw();
			return result;
		}

		public bool IsKeyAt(int index)
		{
			bool result = base.GetItem(index).SU();
			return result;
		}

		public bool IsKeyByName(string name)
		{
			bool result = GetItemByKey(name).SU();
			return result;
		}

		public bool HasMatch(string name, string altName)
		{
			bool found = FindMatch(name, altName) != null;
			return found;
		}

		public ColumnInfo FindMatch(string name, string altName)
		{
			int index = FindMatchIndex(name, altName);
			// An index of -1 gives null without any lookup, and a MetadataException from the
			// lookup also gives null.
			try
			{
				return index > -1 ? base.GetItem(index) : null;
			}
			catch (MetadataException)
			{
				return null;
			}
		}

		public int FindMatchIndex(string name, string altName)
		{
			int index = SearchIndex(null, name, altName);
			return index;
		}

		public int SearchIndex(string scope, string name, string altName)
		{
			try
			{
				// altName replaces name when the Hs check fails on it and n does not match it to
				// name. In that case an item matches when n pairs altName with the item's r()
				// value; otherwise name is paired with the item's x() value.
				bool useAltName = !MetadataHelper.Hs(altName) && !StringUtil2.n(altName, name);
				for (int i = 0; i < CountItems(); i++)
				{
					ColumnInfo item = base.GetItem(i);
					// A scope that passes the Hs check turns this filter off; otherwise items
					// whose j() value n does not match to scope are skipped.
					if (!MetadataHelper.Hs(scope) && !StringUtil2.n(scope, item.j()))
					{
						continue;
					}
					if (useAltName)
					{
						if (StringUtil2.n(altName, item.r()))
						{
							return i;
						}
					}
					else if (name != null && StringUtil2.n(name, item.x()))
					{
						return i;
					}
				}
			}
			catch (System.Exception)
			{
			}
			// No match, or any exception during the scan, gives -1.
			return -1;
		}

		public ColumnInfo[] GetAllDescriptors()
		{
			ColumnInfo[] descriptors = base.Items.f();
			return descriptors;
		}

		public override string GetColumnNameByIndex(int index, string format)
		{
			string result = base.GetItem(index).T(format);
			return result;
		}

		public override string GetColumnNameByName(string name, string format)
		{
			string result = GetItemByKey(name).T(format);
			return result;
		}

		public override string[] GetColumnNamesByIndex(int index, string format)
		{
			string[] result = base.GetItem(index).Sx();
			return result;
		}

		public override string[] GetColumnNamesByName(string name)
		{
			string[] result = GetItemByKey(name).Sx();
			return result;
		}

		public override int CompareItems(ColumnInfo left, ColumnInfo right)
		{
			// A null on either side compares as equal (0); otherwise items are ordered by their
			// x() values.
			if (left == null || right == null)
			{
				return 0;
			}
			return left.x().CompareTo(right.x());
		}

		protected internal override string GetItemName(ColumnInfo item)
		{
			string name = item.x();
			return name;
		}
	}
}
